using System;

/// <summary>
/// ScreenLayerMap entry. m_BlockInput makes the screens of lower layers non-interactable while
/// this layer holds a screen; without m_MultipleScreens, showing a screen first hides the
/// layer's top screen.
/// </summary>
[Serializable]
public class ScreenLayerData
{
    public bool m_BlockInput;
    public bool m_MultipleScreens;
}
