/*
 * Keeps each stat as a PlayerPrefs int under "stat." plus the stat's name, so daily deaths live at
 * "stat.deathDaily"; CountDeath reads the value through GetStat, 0 when unset, and stores it one
 * higher.
 */
using UnityEngine;

/// <summary>
/// The player's stats, kept in PlayerPrefs.
/// </summary>
public class StatManager : MonoBehaviour
{
    public enum StatType { deathDaily }

    public struct Stat
    {
        public int value;

        public int ToInt()
        {
            return value;
        }
    }

    public static StatManager Inst;

    void Awake()
    {
        Inst = this;
    }

    public Stat GetStat(StatType type)
    {
        return new Stat { value = PlayerPrefs.GetInt("stat." + type) };
    }

    public void CountDeath()
    {
        PlayerPrefs.SetInt("stat." + StatType.deathDaily, GetStat(StatType.deathDaily).ToInt() + 1);
    }
}
