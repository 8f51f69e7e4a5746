using ToolkitEvent;
using ToolkitInput;
using ToolkitUI.ScreenManagement;
using UnityEngine;

/// <summary>
/// Syncing screen between platform and server
/// </summary>
[AddComponentMenu(" Modding / UI / Syncing Screen")]
public class SyncingScreen : BaseScreen
{
    /// <summary>
    /// Handle application back event.
    /// </summary>
    protected override bool OnApplicationBack()
    {
        // Returning true handles the back event with no action, so back does nothing while
        // syncing.
        return true;
    }
}
