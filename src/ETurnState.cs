/// <summary>
/// Phase of the battle, sent as one byte.
/// </summary>
public enum ETurnState
{
    GameInitializing = 0,
    PlaceShip = 1,
    CampaignPlaceShip = 2,
    ReadyToFire = 3,
    MissedAttack = 4,
    CampaignBattle = 5
}
