/// <summary>
/// Events sent through the event manager.
/// </summary>
public enum EGlobalEvent
{
    // Save game
    OnSaveGameLoad,
    /// <summary>
    /// Members have no explicit values, so each is numbered by its place from 0: OnSaveGameLoad is
    /// 0 and this one is 1.
    /// </summary>
    OnSaveGameSave,
    OnSaveGameReset,

    // Menus
    OnEditProfile,
    OnOnlineMenu,
    OnMissionPanel,
    OnCredits,
    OnTextMessageReceived,
    OnRewardInfoReceived,
    OnStatisticsReceived,
    OnLeaderboardUpdate,
    OnMenuLockState,
    OnOnlineStatusUpdate,
    OnToastReceived,
    OnShowLookAtTVPopup,
    OnHideLookAtTVPopup,

    // Ship placement
    OnGridReady,
    /// <summary>
    /// The numbering runs on across the groups, so the ship placement group starts at OnGridReady
    /// with 16, and this member is 17.
    /// </summary>
    OnGridUpdated,
    OnSkipPlacement,
    OnShipDrag,
    OnShipRemoved,
    OnPlacementShipDisabled,
    OnPlayLinkUpdateShipPosition,
    OnCampaignEnemyShipPlaced,
    OnCampaignPlacementGridState,
    OnCampaignUnavailableShips,

    // Battle
    OnBattleStart,
    OnTurnBegin,
    OnRandomizingTurn,
    OnTurnRandomizationStatusChange,
    OnTimerUpdate,
    OnRessourceUpdate,
    OnEndTurnStatus,
    OnMustEndTurn,
    OnShipSunk,
    OnActionPanelSelected,
    OnNoActionSelected,
    OnShipActionChanged,
    OnForceSelectCommanderRedAction,
    OnMandatoryTargets,
    OnClassicCellSelected,
    OnCellToggleChange,
    OnTargetOverlayPlaced,
    OnTargetOverlayChange,
    /// <summary>
    /// The last member is 44, and inserting a member anywhere above renumbers every member after
    /// it.
    /// </summary>
    OnTargetValidChange
}
