using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Tracks up to MaxToggleCount registered toggles and reports grid coordinates of each added or
/// removed toggle. MaxToggleCount starts at 0, so nothing registers until it is set.
/// </summary>
public class MultipleToggleGroup : MonoBehaviour
{
    //For checking when one of the toggles change
    public Action<Vector2, bool> onToggleChange;

    //Maximum amount of toggles that can be registered
    private int maxToggleCount;

    //List to save the added toggles
    private List<Toggle> toggles = new List<Toggle>();

    //Returns the toggles added to the list
    public List<Toggle> Toggles { get { return toggles; } }

    //Properties to get and set for the max ammount of how many toggles that will be part of the MultpleToggleGroup
    public int MaxToggleCount
    {
        get => maxToggleCount;
        set => maxToggleCount = value;
    }

    public int Count => toggles.Count;

    //Registers can be called from anything, but will only return a bool
    public bool RegisterToggle(Toggle toggle)
    {
        //If the amount of toggles is below the maximum
        if (toggles.Count < maxToggleCount)
        {
            //Add the input toggle to the list
            toggles.Add(toggle);

            //Get the reference to the grid cell component
            GridCellViewBase cellView = toggle.GetComponentInParent<GridCellViewBase>();

            //If onToggleChange is not null
            if (onToggleChange != null)
            {
                //Invoke the onToggleChange with the grid cell view coordinates and the toggle state
                onToggleChange(new Vector2(cellView.X, cellView.Y), toggle.isOn);
            }

            //Return true because the toggle was successfully added to the toggles list
            return true;
        }
        //Return false because the toggle was not added to the toggles list
        return false;
    }

    //Unregister can be called from anywhere, but will only return a bool
    public bool UnregisterToggle(Toggle toggle, bool dontDispatch = false)
    {
        //Turn off the toggle
        toggle.isOn = false;

        //Try to remove it from the list
        if (toggles.Remove(toggle))
        {
            //Get the reference to the grid cell component
            GridCellViewBase cellView = toggle.GetComponentInParent<GridCellViewBase>();

            //If the dontDispatch bool is false
            if (!dontDispatch)
            {
                //If onToggleChange is not null
                if (onToggleChange != null)
                {
                    //Invoke the onToggleChange with the grid cell view coordinates and the toggle state
                    onToggleChange(new Vector2(cellView.X, cellView.Y), toggle.isOn);
                }
            }
            //Return true because the toggle was successfully removed from the list
            return true;
        }
        //Return false because the toggle was not removed from the toggles list
        return false;
    }

    /// <summary>
    /// Clears silently: no onToggleChange calls. Iterates backwards because each unregister removes
    /// from the list.
    /// </summary>
    public void ResetAllToggles()
    {
        //If the amount of toggles is more than zero
        if (this.Count > 0)
        {
            //Start at the last one in the list and use countdown
            for (int i = (this.Count - 1); i >= 0; i--)
            {
                //Unregister the toggles
                this.UnregisterToggle(this.toggles[i], true);
            }
        }
    }
}
