/*
 * Draws a draggable IMGUI debug window with a close button at the top right and optional named
 * buttons to its left, then the caller's GUI. Draw must be called from OnGUI each frame. The Rect
 * it returns carries any drag and has to be passed back on the next call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GarraRel.Utility.Unity.Debugging
{
    public static class DebugWindow
    {
        private static int s_InternalId;
        public static int GetNewId()
        {
            // Ids start at 0 and increase by one per call, giving each window its own GUI.Window
            // id.
            return s_InternalId++;
        }

        public static Rect Draw(int aId, Rect aWindowRect, Action aOnGUI, GUIContent aDebugTitle, Action<bool> aDisplayWindowFunc, Dictionary<string, Action> aWindowButtons = null)
        {
            return GUI.Window(aId, aWindowRect, DebugWindowFunction(aWindowRect, aOnGUI, aDisplayWindowFunc, aWindowButtons ), aDebugTitle);
        }

        private static GUI.WindowFunction DebugWindowFunction(Rect aWindowRect, Action aOnGUIHandler, Action<bool> aDisplayWindowFunc, Dictionary<string, Action> aWindowButtons)
        {
            return (aId) => InternalDebugWindowFunction(aWindowRect, aDisplayWindowFunc, aOnGUIHandler, aWindowButtons);
        }

        private static void InternalDebugWindowFunction(Rect aWindowRect, Action<bool> aDisplayWindowFunc, Action aOnGUIHandler, Dictionary<string, Action> aWindowButtons)
        {
            GUIStyle windowStyle = GUI.skin.GetStyle("WindowButton");
            // When the skin has no WindowButton style, the returned style has another name, and a
            // 45 by 45 button style is built instead.
            if (windowStyle.name != "WindowButton")
            {
                windowStyle = new GUIStyle(GUI.skin.button)
                {
                    margin      = new RectOffset(1, 1, 1, 1),
                    padding     = new RectOffset(1, 1, 1, 1),
                    fontSize    = 20,
                    fixedWidth  = 45,
                    fixedHeight = 45,
                };
            }
            float buttonX = aWindowRect.width;
            // Example with the fallback style: a 400 wide window puts the close button at x 357;
            // 80 wide extra buttons then sit at 279, 201 and so on, each overlapping its neighbour
            // by 2 pixels.
            buttonX -= (windowStyle.fixedWidth - 2);
            Rect buttonRect = new Rect(buttonX, 2, windowStyle.fixedWidth, windowStyle.fixedHeight);
            if (GUI.Button(buttonRect, "X", windowStyle))
            {
                aDisplayWindowFunc(false);
                // Closing skips the caller's GUI and dragging for this pass.
                return;
            }
            else if (aWindowButtons != null)
            {
                windowStyle = new GUIStyle(windowStyle ) { fixedWidth = 80 };
                // Buttons are laid out right to left in the dictionary's enumeration order.
                foreach (var button in aWindowButtons)
                {
                    buttonX -= (windowStyle.fixedWidth - 2);
                    buttonRect = new Rect(buttonX, 2, windowStyle.fixedWidth, windowStyle.fixedHeight);
                    if (GUI.Button(buttonRect, button.Key, windowStyle))
                    {
                        button.Value.Invoke();
                    }
                }
            }

            aOnGUIHandler.Invoke();
            // Drawn last so the controls above get mouse events first; the oversized rect makes
            // the whole window a drag handle.
            GUI.DragWindow( new Rect(0, 0, 10000, 10000));
        }
    }
}
