using UnityEngine;

/// <summary>
/// Converts experience to a fractional level using Levels as ascending cumulative XP thresholds.
/// </summary>
public class XPToLevelConverter : MonoBehaviour
{
    public int[] Levels;
    private static int[] _levels;

    public void Init()
    {
        _levels = Levels;
    }

    public static float GetLevelFromXP(int xp)
    {
        int prevLevelXP = 0;
        for (int i = 0; i < _levels.Length; i++)
        {
            if (xp < _levels[i])
            {
                // For example, with Levels {100, 300} and xp 200 this returns 1 + 100/200 + 1 =
                // 2.5. XP at or beyond the last threshold returns the top level, Levels.Length + 1.
                return i + ((float)(xp - prevLevelXP)) / (_levels[i] - prevLevelXP) + 1;
            }
            prevLevelXP = _levels[i];
        }
        return _levels.Length + 1;
    }
}
