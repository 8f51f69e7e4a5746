/// <summary>
/// Quick messages a player sends to the other one during a battle. The ids come from the message
/// panel buttons and run from 0; the message map gives each its localization key.
/// </summary>
public enum EInGameMessage
{
}
