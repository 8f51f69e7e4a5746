/*
 * Forwards the white and red counts to their own single-resource panels.
 */
using UnityEngine;
using TMPro;

public class PlayerResourcesPanel : MonoBehaviour {

    [SerializeField]
    private PlayerResourcePanel m_WhiteResourcePanel;
    [SerializeField]
    private PlayerResourcePanel m_RedResourcePanel;

    public void UpdateRessources(int white, int red) {
        m_WhiteResourcePanel.UpdateValue(white);
        m_RedResourcePanel.UpdateValue(red);
    }
}
