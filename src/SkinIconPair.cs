/*
 * Serializable set of images for one skin: a fleet-selection texture, a selection icon, grid and
 * panel sprites for each of five ship types, and a mine grid sprite.
 */
using System;
using UnityEngine;

[Serializable]
public class SkinIconPair
{
    public Texture2D FleetSelectionTexture;
    public Sprite SelectionIcon;
    public Sprite CarrierGridImage;
    public Sprite CarrierPanelImage;
    public Sprite BattleshipGridImage;
    public Sprite BattleshipPanelImage;
    public Sprite DestroyerGridImage;
    public Sprite DestroyerPanelImage;
    public Sprite SubmarineGridImage;
    public Sprite SubmarinePanelImage;
    public Sprite PatrolBoatGridImage;
    public Sprite PatrolBoatPanelImage;
    public Sprite MineGridImage;
}
