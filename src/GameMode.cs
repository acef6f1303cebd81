/// <summary>
/// Three game states, numbered from zero in the order they are declared.
/// </summary>
public enum GameMode : int
{
    GameModeinit = 0,
    GameModeInitStart = 1,
    GameModeStart = 2,
}
