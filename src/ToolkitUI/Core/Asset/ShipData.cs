using System;

namespace ToolkitUI.Core.Asset
{
    /// <summary>
    /// A ship of a fleet and the actions it can use.
    /// </summary>
    [Serializable]
    public class ShipData
    {
        public EShipType ShipType;
        public ShipAction[] Actions;
    }
}
