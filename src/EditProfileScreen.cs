using ToolkitAudio;
using TMPro;
using ToolkitEvent;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using ToolkitUI.ScreenManagement;
using System;

/// <summary>
/// Representation of the EditProfile state in Unity 
/// </summary>
[AddComponentMenu(" Modding / UI / Edit Profile / Edit Profile Screen")]
public class EditProfileScreen : MenuScreen
{
    /// <summary>
    /// The Player name
    /// </summary>
    public TextMeshProUGUI PlayerName;

    #region Private Variables
    TMP_InputField nameInputField;

    [SerializeField]
    private ToggleGroup SelectedAvatar;

    [SerializeField]
    private Toggle[] AvatarToggles;

    [SerializeField]
    private Button ConfirmBtn;

    [SerializeField]
    private Button CancelBtn;

    /// <summary>
    /// Current state of the profile creation
    /// </summary>
    private EditProfileState CurrentState;

    /// <summary>
    /// The current callback to call on Update Profile
    /// </summary>
    Action<int, string, bool> EditProfileUpdateCallback;
    #endregion

    /// <summary>
    /// Screen Type for the MenuScreen.
    /// </summary>
    public override GameScreen ScreenType { get; } = GameScreen.EditProfile;

    private void Awake()
    {
        // The name field is found on the PlayerName object, which must also carry a
        // TMP_InputField.
        nameInputField = PlayerName.GetComponent<TMP_InputField>();
        for (int i = 0; i < AvatarToggles.Length; i++)
        {
            // Each toggle plays the select sound when it turns on.
            AvatarToggles[i].onValueChanged.AddListener(OnAvatarToggleValueChange);
        }
    }

    private void OnEnable()
    {
        // Cancel is enabled only for Player2. SetState can enable it later for the update flow.
        CancelBtn.interactable = GameManager.Instance.PlayerTurnId == EPlayerTurn.Player2;

        // A profile that has not been set starts with an empty name, which keeps Confirm disabled.
        nameInputField.text = GameManager.Instance.PlayerProfileSet ? GameManager.Instance.LocalPlayer.Name : string.Empty;
        SelectAvatarToggleByIndex(GameManager.Instance.LocalPlayer.AvatarIndex);

        // The handler is removed in OnDisable, so refreshes happen only while the screen is
        // visible.
        GameManager.OnPlayerInfoReceived += GameManager_OnPlayerInfoReceived;
    }

    private void OnDisable()
    {
        GameManager.OnPlayerInfoReceived -= GameManager_OnPlayerInfoReceived;
    }

    /// <summary>
    /// Callback on player name and avatar received so we can refresh profil data
    /// </summary>
    /// <param name="obj"></param>
    private void GameManager_OnPlayerInfoReceived(int obj)
    {
        // This applies the same rule as OnEnable, so data that arrives late overwrites the fields.
        nameInputField.text = GameManager.Instance.PlayerProfileSet ? GameManager.Instance.LocalPlayer.Name : string.Empty;
        SelectAvatarToggleByIndex(GameManager.Instance.LocalPlayer.AvatarIndex);
    }

    void Update()
    {
        // This runs every frame, so a name that is empty or only whitespace can never be
        // confirmed.
        if (string.IsNullOrEmpty(nameInputField.text) || string.IsNullOrWhiteSpace(nameInputField.text))
            ConfirmBtn.interactable = false;
        else
            ConfirmBtn.interactable = true;
    }

    /// <summary>
    /// Set the new state
    /// </summary>
    /// <param name="state"></param>
    private void SetState(EditProfileState state)
    {
        CurrentState = state;
        if (state == EditProfileState.UpdatePlayerInfo)
        {
            // Cancel is always available while updating an existing profile, whichever player is
            // editing.
            CancelBtn.interactable = true;
        }
    }

    /// <summary>
    /// Start to create a new profile
    /// </summary>
    public void StartEditProfileFlow()
    {
        SetState(EditProfileState.CreateProfile);
    }

    /// <summary>
    /// Start to Edit profile from the HUD menu
    /// </summary>
    public void StartEditProfileUpdateFlow(Action<int, string, bool> callback)
    {
        EditProfileUpdateCallback = callback;
        SetState(EditProfileState.UpdatePlayerInfo);
    }

    /// <summary>
    /// Called when user cancel edit profile
    /// </summary>
    public void OnEditProfileCancel()
    {
        MonoSingleton<SoundManager>.Instance.Play("General_UI_Sfx_Cancel");
        // A cancel while creating a profile still ends the flow, using the selected avatar and a
        // default Player2 name key.
        if (CurrentState != EditProfileState.UpdatePlayerInfo)
        {
            GameManager.Instance.OnProfileSettingEnd(GetEditProfileActiveToggleIndex(), "Menu_SelectFleet_Player2", true);
        }
        else
        {
            // The update flow returns -1 and null to its callback to mean that nothing changed.
            MonoSingleton<EventManager>.Instance.Dispatch(EGlobalEvent.OnEditProfile, false);
            if (EditProfileUpdateCallback != null)
            {
                EditProfileUpdateCallback(-1, null, false);
            }
        }
    }

    /// <summary>
    /// Called when the user ok edit profile
    /// </summary>
    public void OnEditProfileOk()
    {
        MonoSingleton<SoundManager>.Instance.Play("General_UI_Sfx_Select_Valid");
        GameManager.Instance.OnProfileSettingEnd(GetEditProfileActiveToggleIndex(), nameInputField.text, true);
        MonoSingleton<EventManager>.Instance.Dispatch(EGlobalEvent.OnEditProfile, false);
    }

    /// <summary>
    /// Get the index of the avatar from Ui
    /// </summary>
    /// <returns></returns>
    private int GetEditProfileActiveToggleIndex()
    {
        // If no toggle is on, avatar 0 is used and an error is logged.
        if (!SelectedAvatar.AnyTogglesOn())
        {
            Debug.LogError("[TitleScreen] No avatar selected, Should not happen");
            return 0;
        }
        int index = 0;
        // The index counts children of the group's transform, so the order of children must match
        // the avatar indices.
        foreach (Transform child in SelectedAvatar.transform)
        {
            if (child.GetComponent<Toggle>().isOn)
                return index;
            ++index;
        }
        return 0;
    }

    /// <summary>
    /// Select the avatar toggle corresponding to the index from the server
    /// </summary>
    /// <param name="index">The index of the selected avatar from the server</param>
    private void SelectAvatarToggleByIndex(int index)
    {
        // The active toggles are copied to a list before any of them is turned off.
        List<Toggle> activeToggles = SelectedAvatar.ActiveToggles().ToList();

        for (int i = 0; i < activeToggles.Count; i++)
        {
            activeToggles[i].isOn = false;
        }

        // The server index is used directly on AvatarToggles, so it must be within the array
        // bounds.
        AvatarToggles[index].isOn = true;
    }

    /// <summary>
    /// Handle application back event.
    /// </summary>
    protected override bool OnApplicationBack()
    {
        // Back is handled only when Cancel could be pressed. Otherwise the event passes on.
        if (CancelBtn.interactable)
        {
            OnEditProfileCancel();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Change audio when the avatar change
    /// </summary>
    /// <param name="isOn"></param>
    public void OnAvatarToggleValueChange(bool isOn)
    {
        if (isOn)
           MonoSingleton<SoundManager>.Instance.Play("General_UI_Sfx_Select_Valid");
    }

    /// <summary>
    /// Change audio when the name textbox is click
    /// </summary>
    public void OnNameTextBoxClicked()
    {
        MonoSingleton<SoundManager>.Instance.Play("General_UI_Sfx_Select_Valid");
    }
}
