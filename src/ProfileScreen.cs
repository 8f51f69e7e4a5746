/*
 * Profile menu screen, identified as the generic Profile screen type.
 */
using UnityEngine;

public class ProfileScreen : MenuScreen
{
    public override GameScreen ScreenType { get; } = GameScreen.Generic;
    public override GameGenericScreen GenericScreenType { get; } = GameGenericScreen.Profile;
}
