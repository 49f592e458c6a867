/// <summary>
/// Game-wide events; the car's WeaponController listens to CarWeaponSwitch while it is enabled.
/// </summary>
public static class EventsManager
{
    public static event System.Action CarWeaponSwitch;

    // The game calls this when the car's weapon has changed.
    public static void OnCarWeaponSwitch()
    {
        CarWeaponSwitch?.Invoke();
    }
}
