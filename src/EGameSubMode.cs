/// <summary>
/// Sub modes of a battle, used as the index into the commander actions.
/// </summary>
public enum EGameSubMode
{
    Classic = 0
}
