/*
 * Turn-start popup that shows whose turn it is, styled by the local player's side, along with the
 * resource gain. OnInit picks the player from PlayerTurn. For local id 0 it uses the blue
 * background and mirrors the avatar; otherwise it uses the red background and name material. It
 * then fills the name and avatar and shows the energy panel only in ClashAtSea outside ship
 * placement. In campaign or ClashAtSea, the parameter must be a boxed int, which is shown as "+n"
 * on both resource texts.
 */
using I2.Loc;
using TMPro;
using ToolkitAudio;
using ToolkitUI.ScreenManagement;
using UnityEngine;
using UnityEngine.UI;

//----------------------------
//
//		Your turn Popup
//
//---------------------------- 

public class YourTurnPopup : PopupScreen
{
    public override GamePopup PopupType { get; } = GamePopup.TurnBegin;

    [SerializeField]
    private TextMeshProUGUI m_PlayerNameText;

    [SerializeField]
    private RawImage m_PlayerAvatarImage;

    [SerializeField]
    private GameObject m_EnergyPanelGameObject;

    [SerializeField]
    private TextMeshProUGUI m_WhiteRessourcesText;

    [SerializeField]
    private TextMeshProUGUI m_RedRessourcesText;

    [SerializeField]
    private GameObject[] PlayerImages;

    [SerializeField]
    private Image avatarBackground;

    [SerializeField]
    private Sprite blueAvatarBackground;

    [SerializeField]
    private Sprite redAvatarBackground;

    [SerializeField]
    private Material redPlayerNameMaterial;

    protected override void OnInit(object aParameter)
    {
        base.OnInit(aParameter);

        GameManager gameManager = MonoSingleton<GameManager>.Instance;

        // First Section
        Player player = gameManager.Battle.PlayerTurn.Value == EPlayerTurn.Player1 ? gameManager.Players[0] : gameManager.Players[1];
        if(GameManager.Instance.LocalPlayer.Id == 0)
        {
            avatarBackground.sprite = blueAvatarBackground;
            // The else branch does not reset the rotation, so an avatar mirrored here stays
            // mirrored.
            FlipPlayerAvatar();
        }
        else
        {
            m_PlayerNameText.fontMaterial = redPlayerNameMaterial;
            avatarBackground.sprite = redAvatarBackground;
        }

        // Online, the turn player who is this device's player is shown by OnlineID; in every other
        // case Name is used.
        m_PlayerNameText.text = MonoSingleton<GameManager>.Instance.Battle.NetworkState != ENetworkGameState.OfflineSinglePlayer && player.Id == gameManager.PlayerId ? player.OnlineID : player.Name;

        Color c = m_PlayerAvatarImage.color;
        // Alpha is forced to 1 so the avatar is fully opaque whatever alpha its color had before.
        c.a = 1f;
        m_PlayerAvatarImage.color = c;

        m_PlayerAvatarImage.texture = player.Avatar.Value;

        for (int i = 0; i < PlayerImages.Length; i++)
        {
            PlayerImages[i].SetActive(true);
        }

        // Second Section
        m_EnergyPanelGameObject.SetActive(gameManager.Battle.TurnState.Value != ETurnState.PlaceShip &&

            MonoSingleton<GameManager>.Instance.Battle.GameMode == EGameMode.ClashAtSea &&
            gameManager.Battle.TurnState.Value != ETurnState.CampaignPlaceShip);

        // Only for campaign / normal
        if (MonoSingleton<GameManager>.Instance.Battle.BattleType == EBattle.Campaign ||
            MonoSingleton<GameManager>.Instance.Battle.GameMode == EGameMode.ClashAtSea)
        {
            // Unboxing requires an int, so any other parameter type throws; for example, 3 shows
            // "+3" on both texts.
            int turnCount = (int)aParameter;
            m_WhiteRessourcesText.text = "+" + turnCount;
            m_RedRessourcesText.text = "+" + turnCount;
        }


        MonoSingleton<SoundManager>.Instance.Play("Title_Sfx_Start");
    }

    private void FlipPlayerAvatar()
    {
        Vector3 rotation = m_PlayerAvatarImage.transform.eulerAngles;
        rotation.y = 180f;
        m_PlayerAvatarImage.transform.eulerAngles = rotation;
    }
}
