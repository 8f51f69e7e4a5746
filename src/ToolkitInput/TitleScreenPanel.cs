using System;
using UnityEngine;

namespace ToolkitInput
{
    /// <summary>
    /// The panel the title screen shows in one of its states, set in the inspector.
    /// </summary>
    [Serializable]
    public class TitleScreenPanel
    {
        public TitleScreenState State;
        public GameObject Panel;
    }
}
