/*
 * Controller prompt popup whose OnApplicationBack returns true without taking any other action.
 */
using UnityEngine;

public class UseYourControllerPopup : PopupScreen
{
    public GameObject BackBtnPanel;

    public override GamePopup PopupType { get { return GamePopup.UseYourController; } }


    protected override bool OnApplicationBack()
    {
        return true;
    }
}
