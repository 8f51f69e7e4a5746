/*
 * On Start, maps the current localization language to a region, shows the screen manager's logo
 * for that region and hides the register image. This runs only once, so a later change of language
 * does not update the logo.
 */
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
        ERegion region = ERegion.Default;
        switch (LocalizationManager.CurrentLanguage)
        {
            case "English":

                // English is split by the IsSCEE flag: United Kingdom when the flag is set, United
                // States when it is not.
                region = MonoSingleton<GameManager>.Instance.IsSCEE ? ERegion.UnitedKingdom : ERegion.UnitedStates;

                break;
            case "French":
                region = ERegion.France;
                break;
            case "Spanish":
                region = ERegion.Spain;
                break;
            case "Italian":
                region = ERegion.Italy;
                break;
            case "German":
                region = ERegion.Germany;
                break;
            case "Russian":
                region = ERegion.Russia;
                break;
            case "Dutch":
                region = ERegion.Netherlands;
                break;
            default:
                // Languages not listed fall back to United States, so the Default value set above
                // is replaced on every path.
                region = ERegion.UnitedStates;
                break;
        }

        LogoInfo logoInfo = MonoSingleton<ScreenManager>.Instance.GetLogoInfoByRegion(region);
        m_LogoImage.sprite = logoInfo.m_Logo;
        m_RegisterImage.SetActive(false);
    }
}
