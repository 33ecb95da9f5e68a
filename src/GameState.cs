/// <summary>
/// The game's two states, 普通 (normal) and 暂停 (paused).
/// </summary>
public enum GameState
{
    普通,
    暂停
}
