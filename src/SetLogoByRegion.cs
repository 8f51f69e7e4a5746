using I2.Loc;
using ToolkitUI.ScreenManagement;
using UnityEngine;
using UnityEngine.UI;

public class SetLogoByRegion : MonoBehaviour
{
    public Image m_LogoImage;
    public GameObject m_RegisterImage;
    
    void Start()
    {
        SetLogo();
    }

    void SetLogo()
    {
        // Maps the current I2 language name to a logo region. Case labels must match the language
        // names exactly.
        ERegion CurrentRegion = ERegion.Default;
        switch (LocalizationManager.CurrentLanguage)
        {
            case "English":

                // English is split into two regions by the GameManager flag.
                CurrentRegion = MonoSingleton<GameManager>.Instance.IsSCEE ? ERegion.UnitedKingdom : ERegion.UnitedStates;

                break;
            case "French":
                CurrentRegion = ERegion.France;
                break;
            case "Spanish":
                CurrentRegion = ERegion.Spain;
                break;
            case "Italian":
                CurrentRegion = ERegion.Italy;
                break;
            case "German":
                CurrentRegion = ERegion.Germany;
                break;
            case "Russian":
                CurrentRegion = ERegion.Russia;
                break;
            case "Dutch":
                CurrentRegion = ERegion.Netherlands;
                break;
            // Any language not listed falls back to the UnitedStates logo.
            default:
                CurrentRegion = ERegion.UnitedStates;
                break;
        }

        LogoInfo _LogoData = MonoSingleton<ScreenManager>.Instance.GetLogoInfoByRegion(CurrentRegion);
        m_LogoImage.sprite = _LogoData.m_Logo;
        // The register image is always hidden, whatever the region.
        m_RegisterImage.SetActive(false);
    }
}
