/// <summary>
/// Kind of battle, sent as one byte. Versus is 0, so a fresh battle is not a campaign one.
/// </summary>
public enum EBattle
{
    Versus = 0,
    Campaign = 1
}
