/// <summary>
/// Opponent of the battle, sent as one byte.
/// </summary>
public enum EVsMode
{
    VsPlayer = 0,
    Cpu = 1
}
