/// <summary>
/// Whether the profile screen creates the first profile or edits the existing one.
/// </summary>
public enum EditProfileState
{
    CreateProfile,
    UpdatePlayerInfo
}
