/// <summary>
/// Screen layers from bottom to top. The values run from 0 without gaps, in stacking order.
/// </summary>
public enum EScreenLayers
{
    Screen = 0,
    Hud = 1,
    Popup = 2,
    ModalPopup = 3
}
