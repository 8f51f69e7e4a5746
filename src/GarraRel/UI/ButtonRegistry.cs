/*
 * Keeps a set of registered buttons plus a map from id to button, so buttons can be looked up by
 * id or listed. Registering puts a button into both collections, and unregistering by button or by
 * id removes it from each.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GarraRel.UI
{
    public class ButtonRegistry<TKey>
    {
        private const string TAG = "ButtonRegistry";

        private readonly HashSet<Button> mButtonList = new HashSet<Button>();
        private readonly Dictionary< TKey, Button> mButtonMap = new Dictionary<TKey, Button>();

        public void Register(Button aButton, TKey aButtonId)
        {
            // A button already in the set is ignored, even under a new id; an id already in the
            // map is overwritten with the new button.
            if (mButtonList.Add(aButton))
            {
                if (mButtonMap.ContainsKey(aButtonId))
                {
                    mButtonMap[aButtonId] = aButton;
                }
                else
                {
                    mButtonMap.Add(aButtonId, aButton);
                }
            }
        }
        public void Register(BaseSmartButton<TKey> aButton)
        {
            Register(aButton, aButton.ButtonId);
        }

        public void Unregister(Button aButton)
        {
            // checks for existence of the button
            if (mButtonList.Remove(aButton))
            {
                var buttonId = default(TKey);
                // The map is scanned linearly to find the key that holds this button.
                foreach (var buttonItemPair in mButtonMap)
                {
                    if (buttonItemPair.Value == aButton)
                    {
                        buttonId = buttonItemPair.Key;
                        break;
                    }
                }

                // Here the default key stands for no key found.
                if (!object.Equals(buttonId, default(TKey)))
                {
                    mButtonMap.Remove( buttonId);
                }
            }
        }

        public void Unregister(TKey aButtonId)
        {
            Button button;
            // An id that is not in the map is ignored.
            if (mButtonMap.TryGetValue( aButtonId, out button))
            {
                mButtonList.Remove(button);
                mButtonMap.Remove( aButtonId);

            }
        }

        public void Unregister(BaseSmartButton<TKey> aButton)
        {
           // Uses the button's current ButtonId as the key to remove.
           Unregister(aButton.ButtonId);
        }

        public T GetButton<T>(TKey aButtonId) where T : Button
        {
            Button requestedButton;
            if (mButtonMap.TryGetValue(aButtonId, out requestedButton))
            {
                // Returns null both when the id is unknown and when the button is not of type T.
                return requestedButton as T;
            }
            return null;
        }

        public Button[] GetButtons()
        {
            // Returns a copy of the set, so callers may change the registry while iterating; the
            // order follows the HashSet, not registration.
            Button[] buttons = new Button[mButtonList.Count];
            mButtonList.CopyTo(buttons);

            return buttons;
        }
    }
}
