public class DifficultyPopup : PopupScreen
{
    /// <summary>
    /// Only identifies the popup type; behaviour comes from PopupScreen.
    /// </summary>
    public override GamePopup PopupType { get { return GamePopup.Difficulty; } }
}
