/*
 * Drives the ship placement screen: the randomize, ready slider, cancel, help and pause controls
 * and the ship panels. Awake locks the controls and fills the instructions text. Start resets both
 * players' confirmations, subscribes to placement events and unlocks the controls after three
 * seconds. Confirming sets the local player's HasConfirmedShips and sends a Ready message. When
 * either flag changes and both players are ready, the battle starts: outside campaigns the doors
 * close, PlacementGridManager.OnReadyReceived is set and OnGridReady is dispatched.
 * OnReadyReceived keeps that start from repeating, and skip-placement sets it too.
 */
using System.Collections;
using System.Collections.Generic;
using ToolkitEvent;
using UnityEngine;
using UnityEngine.UI;
using ToolkitUI.ScreenManagement;
using TMPro;
using I2.Loc;
using ToolkitAudio;
using GarraRel.UI;

public class InGamePlaceShipsView : MonoBehaviour
{
    /// <summary>
    /// Four localization keys joined by '/'; Awake splits them and writes each translation with a
    /// leading dash and two trailing newlines.
    /// </summary>
    const string instructionsKeys = "Menu_FleetDeployment_Instruction01/Menu_FleetDeployment_Instruction02/Menu_FleetDeployment_Instruction03/Menu_FleetDeployment_Instruction04";

    [SerializeField] Button Randomizebutton;
    [SerializeField] Button PauseButton;
    [SerializeField] Button HelpButton;
    [SerializeField] SmartSlider ReadySlider;
    [SerializeField] TimerView TimerView;
    [SerializeField] CanvasGroup PanelCanvasGroup;

    [SerializeField] TextMeshProUGUI instructions;

    [SerializeField] private Animator cancelBtnAnimator;
    [SerializeField] private Button cancelBtn;
    
    [SerializeField] private EndTurnTransitionPanel endTurnTransitionPanel;
    
    /// <summary>
    /// Set from OnShipDrag; while it is true, grid updates leave the ready slider alone.
    /// </summary>
    bool isDragging;

    /// <summary>
    /// True only while the slider is held after a press made while it was interactable; it keeps
    /// randomize locked when a drag ends during the press.
    /// </summary>
    bool readySliderPressed;
    
    public void Initialize() { }

    void Awake()
    {
        Randomizebutton.interactable = false;

        PanelCanvasGroup.interactable = false;

        // With fewer than 5 ships reported on the grid the slider starts locked; Start recomputes
        // it after its delay unless it exits early.
        if (MonoSingleton<PlacementGridManager>.Instance.ShipsOnGrid < 5)
        {
            ReadySlider.interactable = false;
        }

        ReadySlider.OnDraggedToCompletion += ReadySlider_OnDraggedToCompletion;
        ReadySlider.onPointerDown += ReadySlider_onPointerDown;
        ReadySlider.onPointerUp += ReadySlider_onPointerUp;

        string[] instructionsLocKeys = instructionsKeys.Split('/');

        string finalString = string.Empty;
        for (int i = 0; i < instructionsLocKeys.Length; ++i)
        {
            finalString += "-" + LocalizationManager.GetTermTranslation(instructionsLocKeys[i]) + "\n\n";
        }

        instructions.text = finalString;
    }

    void ReadySlider_onPointerUp(SmartSlider obj)
    {
        if (ReadySlider.interactable)
        {
            readySliderPressed = false;
            Randomizebutton.interactable = true;
            
            MonoSingleton<PlacementGridManager>.Instance.SetAllPanelsInteractability(true);
        }

        HelpButton.interactable = true;
        PauseButton.interactable = true;
    }

    /// <summary>
    /// Holding the slider locks randomize and the ship panels only if the slider can be used; help
    /// and pause lock on every press and unlock on every release.
    /// </summary>
    void ReadySlider_onPointerDown(SmartSlider obj)
    {
        if (ReadySlider.interactable)
        {
            readySliderPressed = true;
            Randomizebutton.interactable = false;
            
            MonoSingleton<PlacementGridManager>.Instance.SetAllPanelsInteractability(false);
        }

        HelpButton.interactable = false;
        PauseButton.interactable = false;
    }

    void ReadySlider_OnDraggedToCompletion(SmartSlider obj)
    {
        OnReady();
    }

    IEnumerator Start ()
    {
        // Both flags are reset before subscribing, so these resets do not reach
        // HasConfirmedShips_OnValueChanged.
        GameManager.Instance.LocalPlayer.HasConfirmedShips.Value = false;
        GameManager.Instance.OtherPlayer.HasConfirmedShips.Value = false;
        GameManager.Instance.LocalPlayer.HasConfirmedShips.OnValueChanged += HasConfirmedShips_OnValueChanged;
        GameManager.Instance.OtherPlayer.HasConfirmedShips.OnValueChanged += HasConfirmedShips_OnValueChanged;
        MonoSingleton<EventManager>.Instance.AddListener<bool> (EGlobalEvent.OnShipDrag, OnShipDragReceived);
        MonoSingleton<EventManager>.Instance.AddListener (EGlobalEvent.OnGridUpdated, OnGridUpdated);
        MonoSingleton<EventManager>.Instance.AddListener (EGlobalEvent.OnSkipPlacement, OnSkipPlacementReceived);
        MonoSingleton<EventManager>.Instance.AddListener (EGlobalEvent.OnRandomizingTurn, CloseDoorsForRandomization);

        // The timer appears only in networked games.
        TimerView.gameObject.SetActive(GameManager.Instance.Battle.NetworkState.Value != ENetworkGameState.None);
        
        yield return new WaitForSeconds(3);
        
        // Tutorial campaign missions other than index 2 stop here, leaving the controls as Awake
        // set them.
        if (GameManager.Instance.Battle.BattleType == EBattle.Campaign && GameManager.Instance.IsTutorial && GameManager.Instance.MissionIndex != 2)
            yield break;
        
        Randomizebutton.interactable = true;
        // The slider unlocks only when PlacementGridManager reports every ship placed and valid.
        ReadySlider.interactable = MonoSingleton<PlacementGridManager>.Instance.AllShipsPlacedAndValid();
        PanelCanvasGroup.blocksRaycasts = true;
        PanelCanvasGroup.interactable = true;
        
        SetShipPanelsInteractability (true);
    }

    void HasConfirmedShips_OnValueChanged(ObservablePropertyChangedEventArgs<bool> property)
    {
        // Runs for either player's flag change; the OnReadyReceived check stops the start from
        // running twice when both flags fire or OnReady has already run it.
        if (MonoSingleton<PlacementGridManager>.Instance.BothPlayersReady() && !MonoSingleton<PlacementGridManager>.Instance.OnReadyReceived)
        {
            // Cancel is locked once the battle starts, so a confirmation can no longer be
            // withdrawn.
            cancelBtn.interactable = false;
            
            PanelCanvasGroup.blocksRaycasts = false;
            PanelCanvasGroup.interactable = false;

            if (GameManager.Instance.Battle.BattleType != EBattle.Campaign)
            {
                CloseDoorsForRandomization();
            }
            
            MonoSingleton<PlacementGridManager>.Instance.OnReadyReceived = true;
            MonoSingleton<EventManager>.Instance.DispatchAsync(EGlobalEvent.OnGridReady);
        }
    }

    void OnDestroy ()
    {
        // Destroys the placement manager's object along with this view.
        Destroy(MonoSingleton<PlacementGridManager>.Instance.gameObject);
        MonoSingleton<EventManager>.Instance.RemoveListener<bool> (EGlobalEvent.OnShipDrag, OnShipDragReceived);
        MonoSingleton<EventManager>.Instance.RemoveListener (EGlobalEvent.OnGridUpdated, OnGridUpdated);
        MonoSingleton<EventManager>.Instance.RemoveListener (EGlobalEvent.OnSkipPlacement, OnSkipPlacementReceived);
        MonoSingleton<EventManager>.Instance.RemoveListener (EGlobalEvent.OnRandomizingTurn, CloseDoorsForRandomization);
        ReadySlider.OnDraggedToCompletion -= ReadySlider_OnDraggedToCompletion;
        GameManager.Instance.LocalPlayer.HasConfirmedShips.OnValueChanged -= HasConfirmedShips_OnValueChanged;
        GameManager.Instance.OtherPlayer.HasConfirmedShips.OnValueChanged -= HasConfirmedShips_OnValueChanged;
    }

    public void OnRandomizeSelected ()
    {
        // The randomize request travels as a ship-position message whose type is Randomize, with
        // fixed direction and coordinates.
        MonoSingleton<PlayLinkManager>.Instance.SendPlayLinkMessage(PlayLinkMessageType.SHIP_POS_DIR, new PlayLinkMessageShipPosition()
        {
            PlayerId = GameManager.Instance.PlayerId,
            Type = EShipType.Randomize,
            Direction = EDirection.LEFT,
            X = 0,
            Y = 0
        });
        MonoSingleton<SoundManager>.Instance.Play("General_UI_Sfx_Select_Valid");
    }

    public void OnReady ()
    {
        MonoSingleton<SoundManager>.Instance.Play("Battle_Cube_Sfx_ViewToggle");
        
        MonoSingleton<PlacementGridManager>.Instance.SetShipsOnGridInteractability(false);
        
        GameManager.Instance.LocalPlayer.HasConfirmedShips.Value = true;
        MonoSingleton<PlayLinkManager>.Instance.SendPlayLinkMessage (PlayLinkMessageType.SHIP_POS_DIR, new PlayLinkMessageShipPosition()
        {
            PlayerId = GameManager.Instance.PlayerId,
            Type = EShipType.Ready,
            Direction = EDirection.LEFT,
            X = 0,
            Y = 0
        });

        // Setting the local flag above may already have started the battle through
        // HasConfirmedShips_OnValueChanged, when the opponent was ready first.
        bool disableCancelButton = MonoSingleton<PlacementGridManager>.Instance.OnReadyReceived;
        // Offline games against the CPU count as both ready as soon as the local player confirms;
        // otherwise the start runs here only if both are ready and it has not already run.
        if ((GameManager.Instance.Battle.VsMode.Value == EVsMode.Cpu && GameManager.Instance.Battle.NetworkState.Value == ENetworkGameState.None) || (MonoSingleton<PlacementGridManager>.Instance.BothPlayersReady() && !MonoSingleton<PlacementGridManager>.Instance.OnReadyReceived))
        {
            disableCancelButton = true;
            
            if (GameManager.Instance.Battle.BattleType != EBattle.Campaign)
            {
                CloseDoorsForRandomization();
            }
            
            // Both ready received locally
            MonoSingleton<PlacementGridManager>.Instance.OnReadyReceived = true;
            MonoSingleton<EventManager>.Instance.DispatchAsync(EGlobalEvent.OnGridReady);
        }

        cancelBtnAnimator.SetBool("Ready", true);
        PanelCanvasGroup.blocksRaycasts = false;
        PanelCanvasGroup.interactable = false;
        ReadySlider.interactable = false;
        Randomizebutton.interactable = false;
        // Cancel stays usable only while the start is still pending, e.g. in a networked game
        // where the other player has not yet confirmed.
        cancelBtn.interactable = !disableCancelButton;

        SetShipPanelsInteractability(false);
    }
    
    public void OnCancel ()
    {
        MonoSingleton<SoundManager>.Instance.Play("General_UI_Sfx_Cancel");
        
        MonoSingleton<PlacementGridManager>.Instance.SetShipsOnGridInteractability(true);

        GameManager.Instance.LocalPlayer.HasConfirmedShips.Value = false;
        MonoSingleton<PlayLinkManager>.Instance.SendPlayLinkMessage (PlayLinkMessageType.SHIP_POS_DIR, new PlayLinkMessageShipPosition()
        {
            PlayerId = GameManager.Instance.PlayerId,
            Type = EShipType.Cancel
        });

        cancelBtnAnimator.SetBool("Ready", false);

        Randomizebutton.interactable = true;

        SetShipPanelsInteractability (true);

        PanelCanvasGroup.blocksRaycasts = true;
        PanelCanvasGroup.interactable = true;
        Randomizebutton.interactable = true;
        cancelBtn.interactable = false;
        // Recomputed from the current placement, as in Start.
        ReadySlider.interactable = MonoSingleton<PlacementGridManager>.Instance.AllShipsPlacedAndValid();
    }

    void OnGridUpdated ()
    {
        // Updates during a drag are ignored because OnShipDragReceived recomputes the slider when
        // the drag ends.
        if (!isDragging)
            ReadySlider.interactable = MonoSingleton<PlacementGridManager>.Instance.AllShipsPlacedAndValid();
    }

    void OnShipDragReceived (bool aIsDragging)
    {
        isDragging = aIsDragging;

        if( aIsDragging )
        {
            Randomizebutton.interactable = false;
            ReadySlider.interactable = false;
        }
        else
        {
            // Randomize stays locked if the drop happens while the ready slider is still held.
            if (!readySliderPressed)
            {
                Randomizebutton.interactable = true;
            }
            
            ReadySlider.interactable = MonoSingleton<PlacementGridManager>.Instance.AllShipsPlacedAndValid();
        }
    }

    void OnSkipPlacementReceived ()
    {
        // Starts the battle without a ready exchange, and setting OnReadyReceived stops a later
        // confirmation change from dispatching OnGridReady again.
        MonoSingleton<EventManager>.Instance.DispatchAsync(EGlobalEvent.OnGridReady);
        PanelCanvasGroup.blocksRaycasts = false;
        PanelCanvasGroup.interactable = false;
        MonoSingleton<PlacementGridManager>.Instance.OnReadyReceived = true;
    }

    public void SetShipPanelsInteractability (bool interactable)
    {
        // GetComponentsInChildren without arguments skips inactive children, so hidden panels keep
        // their previous setting.
        ShipPanel[] panels = GetComponentsInChildren<ShipPanel>();

        foreach( ShipPanel sp in panels )
        {
            sp.AllowInterraction(interactable);
        }
    }
    
    private void CloseDoorsForRandomization()
    {
        endTurnTransitionPanel.CloseDoors();
        // Also runs on the OnRandomizingTurn event, not only when both players are ready.
        GameManager.Instance.RandomizingTurn = true;
    }
}
