/*
 * Pause menu that picks its quit label and visible buttons from the network state when opened,
 * then blocks input for 1.5 real-time seconds through Blocker and the InputDelay coroutine. While
 * InputDelayer is non-null, OnResume does nothing. OnButtonClicked cancels the delay and turns the
 * blocker back on before sending the menu selection. When offline with hot spot active and fewer
 * than two players, the hot spot info is shown and then hidden when PlayerCount reaches 2, through
 * a handler removed in OnDestroy.
 */
using System.Collections;
using I2.Loc;
using TMPro;
using ToolkitAudio;
using ToolkitUI.ScreenManagement;
using UnityEngine;

public class PausePopup : PopupScreen
{
    public override GamePopup PopupType { get; } = GamePopup.Pause;

    public TextMeshProUGUI QuitTmp;

    public GameObject[] P1OnlyBtn;
    public GameObject HotSpotInfo;

    [SerializeField]
    private GameObject Blocker;

    private Coroutine InputDelayer;

    private void Awake()
    {
        // The blocker is already active from Awake, so input is blocked before OnInit starts the
        // delay.
        Blocker.SetActive(true);
    }

    protected override void OnInit(object aParameter)
    {
        base.OnInit(aParameter);

        ENetworkGameState networkState = MonoSingleton<GameManager>.Instance.Battle.NetworkState.Value;
        if (networkState == ENetworkGameState.OfflineSinglePlayer)
        {
            QuitTmp.text = LocalizationManager.GetTermTranslation("GameScreen_Menu_Pause_QuitToMainMenu");
            
            // Offline, the player-1-only buttons appear only with a single player or for player id
            // 0; online they are always shown.
            if ((int)MonoSingleton<GameManager>.Instance.PlayerCount == 1 || MonoSingleton<GameManager>.Instance.PlayerId == 0)
            {
                foreach (GameObject item in P1OnlyBtn)
                {
                    item.SetActive(true);
                }
            }

            if ((int)MonoSingleton<GameManager>.Instance.PlayerCount != 2 && MonoSingleton<GameManager>.Instance.IsHotSpotActivated)
            {
                HotSpotInfo.SetActive(true);

                // The handler is added only in this branch, while OnDestroy always removes it.
                MonoSingleton<GameManager>.Instance.PlayerCount.OnValueChanged += PlayerCountOnValueChanged;
            }

        }
        else
        {
            HotSpotInfo.SetActive(false);
            QuitTmp.text = LocalizationManager.GetTermTranslation("GameScreen_Menu_Pause_Surrender");

            foreach (GameObject item in P1OnlyBtn)
            {
                item.SetActive(true);
            }
        }

        InputDelayer = StartCoroutine(InputDelay());
    }

    protected override bool OnApplicationBack()
    {
        OnResume();
        return true;
    }
    
    private void OnDestroy()
    {
        MonoSingleton<GameManager>.Instance.PlayerCount.OnValueChanged -= PlayerCountOnValueChanged;
    }
    
    private void PlayerCountOnValueChanged(ObservablePropertyChangedEventArgs<int> property)
    {
        if (property.Value == 2)
        {
            HotSpotInfo.SetActive(false);
        }
    }

    public void OnResume()
    {
        // Resume is ignored until InputDelay finishes or a button click cancels it.
        if (InputDelayer != null) return;
            
        MonoSingleton<ScreenManager>.Instance.HideInstant(EScreen.PausePopup);

        // Send Navigation message
        PlayLinkMessageMenuSelection message = new PlayLinkMessageMenuSelection { Popup = PopupType, MenuIndex = 0 };
        // This sends the same menu index 0 selection that OnButtonClicked(0) would, but plays the
        // cancel sound instead.
        MonoSingleton<PlayLinkManager>.Instance.SendPlayLinkMessage(PlayLinkMessageType.MenuSelected, message);

        MonoSingleton<SoundManager>.Instance.Play("General_UI_Sfx_Cancel");
    }

    public override void OnButtonClicked(int menuIndex)
    {
        if (InputDelayer != null)
        {
            StopCoroutine(InputDelayer);
            InputDelayer = null;
        }

        // The blocker stays on after a click; nothing in this class turns it off again.
        Blocker.SetActive(true);
        base.OnButtonClicked(menuIndex);
    }

    private IEnumerator InputDelay()
    {
        Blocker.SetActive(true);
        yield return new WaitForSecondsRealtime(1.5f);

        // Clearing InputDelayer is what allows OnResume to proceed.
        InputDelayer = null;
        Blocker.SetActive(false);
    }
}
