/*
 * Shared base for the menu screens. It reports the screen's identity to PlayLink whenever a button
 * or panel is chosen, and maps back to an Action2 input. OnButtonClicked also plays the confirm
 * sound, whereas OnPanelClicked sends silently. The two panel hooks are empty, for subclasses to
 * override.
 */
using ToolkitAudio;
using ToolkitUI.ScreenManagement;

public abstract class MenuScreen : BaseScreen
{
    public abstract GameScreen ScreenType { get; }
    /// <summary>
    /// Returns the enum's default value on screens that do not override it.
    /// </summary>
    public virtual GameGenericScreen GenericScreenType { get; }

    public virtual void OnButtonClicked(int menuIndex)
    {
        PlayLinkManager.Instance.SendPlayLinkMessage(PlayLinkMessageType.MenuSelection, new PlayLinkMessageMenuSelection
        {
            ScreenType = this.ScreenType,
            GenericScreenType = this.GenericScreenType,
            MenuIndex = menuIndex
        });
        SoundManager.Instance.Play("General_UI_Sfx_Select_Valid");
    }

    /// <summary>
    /// Same message as OnButtonClicked plus a panel name so the receiver can tell which sub-panel
    /// the index belongs to.
    /// </summary>
    protected void OnPanelClicked(string panelTypeName, int menuIndex)
    {
        PlayLinkManager.Instance.SendPlayLinkMessage(PlayLinkMessageType.MenuSelection, new PlayLinkMessageMenuSelection
        {
            ScreenType = this.ScreenType,
            GenericScreenType = this.GenericScreenType,
            PanelTypeName = panelTypeName,
            MenuIndex = menuIndex
        });
    }

    /// <summary>
    /// The back action is always reported as handled after forwarding it as a back button click.
    /// </summary>
    protected override bool OnApplicationBack()
    {
        OnBackButtonClicked();
        return true;
    }

    public virtual void OnBackButtonClicked()
    {
        PlayLinkManager.Instance.SendPlayLinkMessage(PlayLinkMessageType.Input, new PlayLinkMessageInput
        {
            InputType = InControl.InputControlType.Action2
        } );
        SoundManager.Instance.Play("General_UI_Sfx_Cancel");
    }

    public virtual void OnPanelDeselected()
    {

    }

    public virtual void OnPanelSelected(string panelTypeName)
    {
        
    }
}
