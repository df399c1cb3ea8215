/// <summary>
/// The game's level, player and endless events; the game's code raises them through the methods below.
/// </summary>
public static class EventManager
{
    public enum LevelEvent { Start, Reset, Complete, Quit, Unload }
    public enum PlayerEvent { start, deathAnimComplete }
    public enum EndlessEventStatus { Setup, Complete, Quit }
    /// <summary>
    /// Endless is the only type, so the status carries the meaning.
    /// </summary>
    public enum EndlessEventType { Endless }

    public delegate void LevelStatusChange(LevelEvent newEvent);
    public delegate void PlayerStatusChange(PlayerEvent newEvent);
    public delegate void EndlessStatusChange(EndlessEventType type, EndlessEventStatus status);

    /// <summary>
    /// Static events: a subscriber stays attached across scenes until it removes itself, and each
    /// raise calls the handlers synchronously in subscription order.
    /// </summary>
    public static event LevelStatusChange OnLevelStatusChanged;
    public static event PlayerStatusChange OnPlayerStatusChanged;
    public static event EndlessStatusChange OnEndlessStatusChanged;

    public static void SetLevelStatus(LevelEvent newEvent)
    {
        // With no subscriber the event is null and the raise does nothing.
        if (OnLevelStatusChanged != null) { OnLevelStatusChanged(newEvent); }
    }

    public static void SetPlayerStatus(PlayerEvent newEvent)
    {
        if (OnPlayerStatusChanged != null) { OnPlayerStatusChanged(newEvent); }
    }

    public static void SetEndlessStatus(EndlessEventType type, EndlessEventStatus status)
    {
        if (OnEndlessStatusChanged != null) { OnEndlessStatusChanged(type, status); }
    }
}
