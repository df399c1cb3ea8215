using System;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public static GameManager Inst;

    void Awake()
    {
        Inst = this;
    }

    /// <summary>
    /// The time left until the next daily reset, at midnight UTC.
    /// </summary>
    public TimeSpan TimeUntilReset()
    {
        DateTime now = DateTime.UtcNow;
        return now.Date.AddDays(1) - now;
    }
}
