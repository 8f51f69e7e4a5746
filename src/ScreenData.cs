using System;
using ToolkitUI.ScreenManagement;

/// <summary>
/// ScreenMap entry: the screen prefab instantiated on show, and the layer it is shown in.
/// </summary>
[Serializable]
public class ScreenData
{
    public BaseScreen m_Screen;
    public EScreenLayers m_DefaultLayer;
}
