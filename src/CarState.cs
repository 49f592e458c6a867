/// <summary>
/// The states that CarFSM drives through; Detector switches a car between STOP and PATROL.
/// </summary>
public enum CarState
{
    IDLE,
    STOP,
    PATROL,
    ALERT,
    DESTROY
}
