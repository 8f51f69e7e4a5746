/*
 * Snapshot of the game's UI and turn state: current screen, popup, modes, turn, income, both
 * players' resources and their grid checksums. Serialize writes it field by field, with enums
 * narrowed to a ushort or a byte and strings as length-prefixed bytes. Deserialize builds a new
 * message from that stream and DeserializeIntoCached refills an existing one, and both must mirror
 * Serialize's order exactly. IsValidMessage then checks that each decoded enum is defined and that
 * numeric fields lie in their ranges, which catches values that decode to no defined member.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.Networking;

/// <summary>
/// Wire order differs from declaration order. For example, NetworkState goes before BattleType, and
/// the resource pairs sit between CurrentMissionIndex and RalreliaConnected.
/// </summary>
[PlayLinkMessage(PlayLinkMessageType.GameState)]
public class PlayLinkMessageGameState : PlayLinkMessage
{
	public GameScreen Screen { get; set; }
	public GameGenericScreen GenericScreen { get; set; }
	public string PanelTypeName { get; set; }
	public GamePopup Popup { get; set; }
	public string InfoPopupLocKey { get; set; }
	public string ConfirmBtnText { get; set; }
	public int PlayerCount { get; set; }
	public EGameMode GameMode { get; set; }
	public EVsMode VsMode { get; set; }
	public EPlayerTurn PlayerTurn { get; set; }
	public ETurnState TurnState { get; set; }
	public EBattle BattleType { get; set; }
	public ENetworkGameState NetworkState { get; set; }
	public int Income { get; set; }
	public bool NeedUseControllerPopup { get; set; }
	public bool CanEndTurn { get; set; }
	/// <summary>
	/// Serialize reads entries 0 and 1 unconditionally, so the list must hold at least two; any
	/// further entries are never sent.
	/// </summary>
	public List<RessourceUpdate> Ressources = new List<RessourceUpdate>();
	public bool IsTutorial { get; set; }
	public int CurrentMissionIndex { get; set; }
	public bool RalreliaConnected { get; set; }
	/// <summary>
	/// GridManager checksum for player 1
	/// </summary>
	public int P1GridChecksum { get; set; }
	/// <summary>
	/// GridManager checksum for player 2
	/// </summary>
	public int P2GridChecksum { get; set; }

	public override void Serialize(NetworkWriter writer)
	{
		// Both screen enums take two bytes while the remaining enums take one, so each reader must
		// use ReadUInt16 for these two.
		writer.Write((ushort)Screen);
		writer.Write((ushort)GenericScreen);
		// Null or empty strings go out as empty, so Serialize never passes null to the writer.
		writer.Write(!string.IsNullOrEmpty(PanelTypeName) ? PanelTypeName : string.Empty);
		writer.Write((byte)Popup);
		writer.Write(!string.IsNullOrEmpty(InfoPopupLocKey) ? InfoPopupLocKey : string.Empty);
		writer.Write((byte)GameMode);
		writer.Write((byte)VsMode);
		writer.Write((byte)PlayerTurn);
		writer.Write((byte)TurnState);
		writer.Write((byte)NetworkState);
		writer.Write((byte)BattleType);
		writer.Write(!string.IsNullOrEmpty(ConfirmBtnText) ? ConfirmBtnText : string.Empty);
		writer.Write(PlayerCount);
		writer.Write(Income);
		writer.Write(NeedUseControllerPopup);
		writer.Write(CanEndTurn);
		writer.Write(IsTutorial);
		writer.Write(CurrentMissionIndex);

		// Exactly two resource entries follow the mission index, each as player id, then white,
		// then red amount, before RalreliaConnected and the two checksums.
		for(int p = 0; p < 2; p++)
		{
			writer.Write(Ressources[p].PlayerId);
			writer.Write(Ressources[p].WhiteRessources);
			writer.Write(Ressources[p].RedRessources);
		}

		writer.Write(RalreliaConnected);
		writer.Write(P1GridChecksum);
		writer.Write(P2GridChecksum);
	}

	public override bool IsValidMessage()
	{
		// Ranges: PlayerCount 0 to 5, Income 0 to 20, CurrentMissionIndex -1 to 40, and both
		// checksums non-negative; booleans and the resource entries are not checked.
		return (Enum.IsDefined(typeof(GameScreen), Screen) 
	         && Enum.IsDefined(typeof(GameGenericScreen), GenericScreen) 
	         && PanelTypeName != null 
	         && Enum.IsDefined(typeof(GamePopup), Popup) 
	         && InfoPopupLocKey != null
	         && Enum.IsDefined(typeof(EGameMode), GameMode)
	         && Enum.IsDefined(typeof(EVsMode), VsMode)
             && Enum.IsDefined(typeof(EPlayerTurn), PlayerTurn)
	         && Enum.IsDefined(typeof(ETurnState), TurnState)
	         && Enum.IsDefined(typeof(ENetworkGameState), NetworkState)
			 && Enum.IsDefined(typeof(EBattle), BattleType)
			 && ConfirmBtnText != null
			 && PlayerCount >= 0
			 && PlayerCount <= 5
			 && Income >= 0
			 && Income <= 20
			 && CurrentMissionIndex >= -1
			 && CurrentMissionIndex <= 40
			 && P1GridChecksum >= 0
			 && P2GridChecksum >= 0);
	}

	public static PlayLinkMessageGameState Deserialize(NetworkReader reader)
	{
		PlayLinkMessageGameState message = new PlayLinkMessageGameState
		{
			Screen = (GameScreen)reader.ReadUInt16(),
			GenericScreen = (GameGenericScreen)reader.ReadUInt16(),
			PanelTypeName = Encoding.ASCII.GetString(reader.ReadBytesAndSize()),
			Popup = (GamePopup)reader.ReadByte(),
			InfoPopupLocKey = Encoding.ASCII.GetString(reader.ReadBytesAndSize()),
			GameMode = (EGameMode)reader.ReadByte(),
			VsMode = (EVsMode)reader.ReadByte(),
			PlayerTurn = (EPlayerTurn)reader.ReadByte(),
			TurnState = (ETurnState)reader.ReadByte(),
			NetworkState = (ENetworkGameState)reader.ReadByte(),
			BattleType = (EBattle)reader.ReadByte(),
			ConfirmBtnText = Encoding.ASCII.GetString(reader.ReadBytesAndSize()),
			PlayerCount = reader.ReadInt32(),
			Income = reader.ReadInt32(),
			NeedUseControllerPopup = reader.ReadBoolean(),
			CanEndTurn = reader.ReadBoolean(),
			IsTutorial = reader.ReadBoolean(),
			CurrentMissionIndex = reader.ReadInt32()
		};

		// Builds two RessourceUpdate entries in wire order, so index 0 holds whichever player was
		// written first.
		for(int p = 0; p < 2; p++)
		{
			message.Ressources.Add(new RessourceUpdate()
			{
				 PlayerId = reader.ReadInt32(),
				 WhiteRessources = reader.ReadInt32(),
				 RedRessources = reader.ReadInt32()
			});
		}

		message.RalreliaConnected = reader.ReadBoolean();
		message.P1GridChecksum = reader.ReadInt32();
		message.P2GridChecksum = reader.ReadInt32();

		return message;
	}
	
	/// <summary>
	/// Overwrites every field of an existing message from the stream instead of allocating a new
	/// one; the scalar fields are reused in place, but Ressources is rebuilt.
	/// </summary>
	public static void DeserializeIntoCached(PlayLinkMessageGameState previousMessage, NetworkReader reader)
	{
		previousMessage.Screen = (GameScreen)reader.ReadUInt16();
		previousMessage.GenericScreen = (GameGenericScreen)reader.ReadUInt16();
		previousMessage.PanelTypeName = Encoding.ASCII.GetString(reader.ReadBytesAndSize());
		previousMessage.Popup = (GamePopup)reader.ReadByte();
		previousMessage.InfoPopupLocKey = Encoding.ASCII.GetString(reader.ReadBytesAndSize());
		previousMessage.GameMode = (EGameMode)reader.ReadByte();
		previousMessage.VsMode = (EVsMode)reader.ReadByte();
		previousMessage.PlayerTurn = (EPlayerTurn)reader.ReadByte();
		previousMessage.TurnState = (ETurnState)reader.ReadByte();
		previousMessage.NetworkState = (ENetworkGameState)reader.ReadByte();
		previousMessage.BattleType = (EBattle)reader.ReadByte();
		previousMessage.ConfirmBtnText = Encoding.ASCII.GetString(reader.ReadBytesAndSize());
		previousMessage.PlayerCount = reader.ReadInt32();
		previousMessage.Income = reader.ReadInt32();
		previousMessage.NeedUseControllerPopup = reader.ReadBoolean();
		previousMessage.CanEndTurn = reader.ReadBoolean();
		previousMessage.IsTutorial = reader.ReadBoolean();
		previousMessage.CurrentMissionIndex = reader.ReadInt32();

		// Clearing first keeps the list at two entries; without it each refill would append two
		// more, and Serialize would keep sending the oldest pair.
		previousMessage.Ressources.Clear();

		for(int p = 0; p < 2; p++)
		{
			previousMessage.Ressources.Add(new RessourceUpdate()
			{
				 PlayerId = reader.ReadInt32(),
				 WhiteRessources = reader.ReadInt32(),
				 RedRessources = reader.ReadInt32()
			});
		}

		previousMessage.RalreliaConnected = reader.ReadBoolean();
		previousMessage.P1GridChecksum = reader.ReadInt32();
		previousMessage.P2GridChecksum = reader.ReadInt32();
	}

	public override string ToString()
	{
		// Only the screen, panel, popup, mode, turn and battle fields appear; income, resources
		// and checksums are left out.
		return String.Format("{0} Screen: {1}. Generic screen: {2}. Panel: {3}. Popup: {4}. Gamemode: {5}. VS mode: {6}. Player turn: {7}. Turn state: {8}. Battle Type: {9}", base.ToString(), Screen, GenericScreen, PanelTypeName, Popup, GameMode, VsMode, PlayerTurn, TurnState, BattleType);
	}
}

/// <summary>
/// Plain holder for one player's resource amounts; the game state message sends exactly two of
/// these.
/// </summary>
public class RessourceUpdate
{
	public int PlayerId { get; set; }
	public int WhiteRessources { get; set; }
	public int RedRessources { get; set; }
}
