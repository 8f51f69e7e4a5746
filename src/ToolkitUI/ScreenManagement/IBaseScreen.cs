/*
 * Describes a screen that can be shown, hidden and made interactable, and that reports its id,
 * history setting and parameters; it also answers hide, back and application-back requests with a
 * bool.
 */
using GarraRel.Utility.Interfaces;

namespace ToolkitUI.ScreenManagement
{
    public interface IBaseScreen : IActivatable
    {
        EScreen ScreenId { get; }

        EScreenHistory History { get; }

        object Parameters { get; }

        bool IsInitialized { get; }

        bool IsInteractable { get; }

        void Show();

        void Hide();

        void SetInteractable(bool aInteractable);

        bool HideRequested();

        bool BackRequested();

        bool ApplicationBackRequested();
    }
}
