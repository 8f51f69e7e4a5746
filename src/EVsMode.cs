/// <summary>
/// Opponent of the battle, sent as one byte. VsComputer is another name for Cpu.
/// </summary>
public enum EVsMode
{
    VsPlayer = 0,
    Cpu = 1,

    VsComputer = Cpu
}
