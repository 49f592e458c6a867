using UnityEngine;

/// <summary>
/// Keeps the level's count of enemies killed.
/// </summary>
public class LevelHandler : MonoBehaviour
{
    public int enemyKillCount;

    public void UpdateEnemyKillCount()
    {
        enemyKillCount++;
    }
}
