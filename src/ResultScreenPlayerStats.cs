/*
 * Fills one player's panel on the result screen: name, avatar, winner marker, and five stat slots
 * with their labels. ResultScreen drives it. Once ForceEditPlayerName runs, the
 * playerNameForceEdited flag stops SetPlayer from changing the name. Both text arrays need at
 * least five entries, since slots 0 to 4 are written directly.
 */
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ResultScreenPlayerStats : MonoBehaviour
{
    public const string MISS_QUANTITY_LOC_KEY = "VictoryScreen_NumMisses";
    public const string ACCURACY_LOC_KEY = "VictoryScreen_Accuracy";
    public const string DETECT_QUANTITY_LOC_KEY = "VictoryScreen_NumReveals";
    public const string HIT_QUANTITY_LOC_KEY = "VictoryScreen_NumHits";
    public const string SHIPS_DESTROYED_LOC_KEY = "VictoryScreen_ShipsSunk";
    private const string IRRELEVANT_STAT = "Menu_StatsScreen_Irrelevant";

    [SerializeField] private GameObject m_WinnerGameObject;

    [SerializeField] private TextMeshProUGUI m_NameText;
    [SerializeField] private RawImage m_AvatarImage;
    [SerializeField] private TextMeshProUGUI[] m_StatsNameText;
    [SerializeField] private TextMeshProUGUI[] m_StatsText;

    private bool playerNameForceEdited;
    public ResultScreenPlayerStats()
    {
    }

    public void SetPlayer(Player player)
    {
        if (player == null)
        {
            return;
        }

        // In a network game, the panel whose player Id equals GameManager.PlayerId shows OnlineID.
        // Every other case shows Name.
        if (!playerNameForceEdited)
        {
            m_NameText.text = GameManager.Instance.Battle.NetworkState != ENetworkGameState.None && player.Id == GameManager.Instance.PlayerId ? player.OnlineID : player.Name;
        }

        // Avatar is cast to Texture2D, and the image alpha is raised to 1 so the texture shows.
        // With no avatar, the image keeps its current color.
        if (player.Avatar != null)
        {
            m_AvatarImage.texture = (Texture2D)player.Avatar;
            Color c = m_AvatarImage.color;
            c.a = 1.0f;
            m_AvatarImage.color = c;
        }
    }

    public void ForceEditPlayerName(string name)
    {
        m_NameText.text = name;
        playerNameForceEdited = true;
    }

    /// <summary>
    /// In the usual cases only label slots 3 and 4 change: classic shows misses and accuracy, and
    /// other modes show reveals and misses. The surrender set, reached only when isClassic is
    /// false, also relabels slots 0 and 2 and uses the misses and accuracy pair.
    /// </summary>
    public void SetStatsName(bool isClassic, bool surrender = false)
    {
        if (isClassic)
        {
            m_StatsNameText[3].text = I2.Loc.LocalizationManager.GetTranslation(MISS_QUANTITY_LOC_KEY);
            m_StatsNameText[4].text = I2.Loc.LocalizationManager.GetTranslation(ACCURACY_LOC_KEY);
        }
        else
        {
            if (surrender)
            {
                m_StatsNameText[0].text = I2.Loc.LocalizationManager.GetTranslation(SHIPS_DESTROYED_LOC_KEY);
                m_StatsNameText[2].text = I2.Loc.LocalizationManager.GetTranslation(HIT_QUANTITY_LOC_KEY);
                m_StatsNameText[3].text = I2.Loc.LocalizationManager.GetTranslation(MISS_QUANTITY_LOC_KEY);
                m_StatsNameText[4].text = I2.Loc.LocalizationManager.GetTranslation(ACCURACY_LOC_KEY);
            }
            else
            {
                m_StatsNameText[3].text = I2.Loc.LocalizationManager.GetTranslation(DETECT_QUANTITY_LOC_KEY);
                m_StatsNameText[4].text = I2.Loc.LocalizationManager.GetTranslation(MISS_QUANTITY_LOC_KEY);
            }
        }
    }

    public void SetStats(PlayLinkMessageResultStats message, bool isClassic, bool justNeedWin = false)
    {
        m_WinnerGameObject.SetActive(message.HasWon);

        // With justNeedWin, only the winner marker changes and the numbers keep whatever they
        // held.
        if (justNeedWin)
        {
            return;
        }
        m_StatsText[0].text = message.ShipsDestroyed.ToString();
        m_StatsText[1].text = message.RemainingShips.ToString();
        m_StatsText[2].text = message.HitQuantity.ToString();

        if (isClassic)
        {
            m_StatsText[3].text = message.MissQuantity.ToString();
            // Accuracy is a fraction scaled to a percent with two decimals in the current culture.
            // For example, 0.4567 shows "45.67%", or "45,67%" where a comma is the decimal mark,
            // and -1 shows the irrelevant-stat term.
            m_StatsText[4].text = message.Accuracy != -1f ? (message.Accuracy * 100).ToString("0.00", CultureInfo.CurrentCulture) + "%" : I2.Loc.LocalizationManager.GetTermTranslation(IRRELEVANT_STAT);
        }
        else
        {
            m_StatsText[3].text = message.RevealQuantity.ToString();
            m_StatsText[4].text = message.MissQuantity.ToString();
        }
    }

    public void SetEmptyStats(bool isClassic)
    {
        m_StatsText[0].text = 0.ToString();
        m_StatsText[1].text = 0.ToString();
        m_StatsText[2].text = 0.ToString();

        if (isClassic)
        {
            m_StatsText[3].text = 0.ToString();
            m_StatsText[4].text = "0%";
        }
        else
        {
            m_StatsText[3].text = 0.ToString();
            m_StatsText[4].text = 0.ToString();
        }
    }
}
