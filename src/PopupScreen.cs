/*
 * Base class for popups. It plays a start sound on init and turns button presses into PlayLink
 * messages: a MenuSelected message tagged with the subclass's PopupType and the clicked index, or
 * an Action2 input for back. Subclasses only need to supply PopupType.
 */
using ToolkitAudio;
using ToolkitUI.ScreenManagement;

public abstract class PopupScreen : BaseScreen
{
    public abstract GamePopup PopupType { get; }

    protected override void OnInit(object aParameter)
    {
        // The sound plays before the base screen initialization runs.
        MonoSingleton<SoundManager>.Instance.Play("Battle_UI_Sfx_TurnStart_Player_01");

        base.OnInit(aParameter);
    }

    public virtual void OnButtonClicked(int menuIndex)
    {
        // Send Navigation message
        PlayLinkMessageMenuSelection message = new PlayLinkMessageMenuSelection { Popup = PopupType, MenuIndex = menuIndex };
        MonoSingleton<PlayLinkManager>.Instance.SendPlayLinkMessage(PlayLinkMessageType.MenuSelected, message);

        MonoSingleton<SoundManager>.Instance.Play("General_UI_Sfx_Select_Valid");
    }

    public void OnBackButtonClicked()
    {
        // Send Navigation message
        PlayLinkMessageInput message = new PlayLinkMessageInput { InputType = InControl.InputControlType.Action2 };
        // Back is sent as an Action2 input rather than as a menu selection.
        MonoSingleton<PlayLinkManager>.Instance.SendPlayLinkMessage(PlayLinkMessageType.Input, message);

        MonoSingleton<SoundManager>.Instance.Play("General_UI_Sfx_Cancel");
    }
}
