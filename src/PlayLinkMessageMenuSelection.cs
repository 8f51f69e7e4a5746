using System;
using System.Text;
using UnityEngine.Networking;

/// <summary>
/// A menu entry chosen in the app. Wire layout is screen UInt16, generic screen UInt16, panel name
/// string, popup byte, Int32 menu index, bool. Also sent under the MenuSelected and
/// MenuUpdateRequest tags.
/// </summary>
[PlayLinkMessage(PlayLinkMessageType.MenuSelection)]
public class PlayLinkMessageMenuSelection : PlayLinkMessage
{
    public GameScreen ScreenType { get; set; }
    public GameGenericScreen GenericScreenType { get; set; }
    public string PanelTypeName { get; set; }
    public GamePopup Popup { get; set; }
    /// <summary>
    /// Index of the chosen entry. -1 asks the console to send the menu's current values.
    /// </summary>
    public int MenuIndex { get; set; }
    /// <summary>
    /// True moves the selection to the entry without submitting it. The settings screens use it
    /// for the direction of a level change instead: true raises the level.
    /// </summary>
    public bool DoNotSubmit { get; set; }

    public override void Serialize(NetworkWriter writer)
    {
        writer.Write((ushort)ScreenType);
        writer.Write((ushort)GenericScreenType);
        writer.Write(!string.IsNullOrEmpty(PanelTypeName) ? PanelTypeName : string.Empty);
        writer.Write((byte)Popup);
        writer.Write(MenuIndex);
        writer.Write(DoNotSubmit);
    }

    public override bool IsValidMessage()
    {
        return (Enum.IsDefined(typeof(GameScreen), ScreenType)
                && Enum.IsDefined(typeof(GameGenericScreen), GenericScreenType)
                && PanelTypeName != null
                && Enum.IsDefined(typeof(GamePopup), Popup)
                && MenuIndex >= -1);
    }

    public override string ToString()
    {
        return string.Format("{0} Screen:{1}, Generic screen:{2}, Panel:{3}, Popup:{4}, MenuIndex:{5}, DoNotSubmit:{6}", base.ToString(), ScreenType, GenericScreenType, PanelTypeName, Popup, MenuIndex, DoNotSubmit);
    }

    public static PlayLinkMessageMenuSelection Deserialize(NetworkReader reader)
    {
        return new PlayLinkMessageMenuSelection
        {
            ScreenType = (GameScreen)reader.ReadUInt16(),
            GenericScreenType = (GameGenericScreen)reader.ReadUInt16(),
            PanelTypeName = Encoding.ASCII.GetString(reader.ReadBytesAndSize()),
            Popup = (GamePopup)reader.ReadByte(),
            MenuIndex = reader.ReadInt32(),
            DoNotSubmit = reader.ReadBoolean()
        };
    }
}
