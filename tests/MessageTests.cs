/*
 * Round-trips a game-state message and a grid-state message through the UNet NetworkWriter and
 * NetworkReader, and checks that each reads back valid and equal to what was written. Written is
 * the shared step: it calls Serialize into a writer, then wraps the written bytes in a reader for
 * the type's static Deserialize. The grid part also shows that validity hangs on the checksum
 * agreeing with the cells.
 */
using System.Collections.Generic;
using UnityEngine.Networking;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class MessageTests
{
    private static NetworkReader Written(PlayLinkMessage message)
    {
        NetworkWriter writer = new NetworkWriter();
        message.Serialize(writer);
        return new NetworkReader(writer.ToArray());
    }

    [Fact]
    public void GameStateAndGridStateReadBackEqualAndValid()
    {
        PlayLinkMessageGameState state = new PlayLinkMessageGameState
        {
            Screen = GameScreen.CouchBattle,
            GenericScreen = GameGenericScreen.Statistics,
            PanelTypeName = "Panel",
            Popup = GamePopup.Pause,
            InfoPopupLocKey = "Key",
            ConfirmBtnText = "Ok",
            PlayerCount = 2,
            GameMode = EGameMode.Classic,
            PlayerTurn = EPlayerTurn.Player2,
            TurnState = ETurnState.ReadyToFire,
            NetworkState = ENetworkGameState.Host,
            BattleType = EBattle.Campaign,
            Income = 3,
            CanEndTurn = true,
            CurrentMissionIndex = 12,
            P1GridChecksum = 40,
            P2GridChecksum = 7,
            Ressources = new List<RessourceUpdate>
            {
                new RessourceUpdate { PlayerId = 0, WhiteRessources = 4, RedRessources = 1 },
                new RessourceUpdate { PlayerId = 1, WhiteRessources = 2, RedRessources = 0 },
            },
        };
        PlayLinkMessageGameState readState = PlayLinkMessageGameState.Deserialize(Written(state));
        Assert.True(readState.IsValidMessage());
        Assert.Equal(state.ToString(), readState.ToString());
        // Tuple equality compares these seven fields by value in one assertion, so a mismatch
        // reports both whole tuples.
        Assert.Equal((state.ConfirmBtnText, state.PlayerCount, state.Income, state.CanEndTurn, state.CurrentMissionIndex, state.P1GridChecksum, state.P2GridChecksum),
            (readState.ConfirmBtnText, readState.PlayerCount, readState.Income, readState.CanEndTurn, readState.CurrentMissionIndex, readState.P1GridChecksum, readState.P2GridChecksum));
        Assert.Equal(4, readState.Ressources[0].WhiteRessources);
        Assert.Equal(1, readState.Ressources[1].PlayerId);

        PlayLinkMessageGridState grid = new PlayLinkMessageGridState { PlayerId = 1 };
        grid.GridCells.Add(new PlayLinkMessageGridCellState { X = 2, Y = 3, CellState = ECellState.HIT });
        grid.GridCells.Add(new PlayLinkMessageGridCellState { X = 4, Y = 0, CellState = ECellState.WATER });
        // 5 and 4 are X+Y of the two cells (2+3 and 4+0), each multiplied by its state's byte
        // value; with this sum the read-back grid passes IsValidMessage.
        grid.GridCheckSum = 5 * (byte)ECellState.HIT + 4 * (byte)ECellState.WATER;
        PlayLinkMessageGridState readGrid = PlayLinkMessageGridState.Deserialize(Written(grid));
        Assert.True(readGrid.IsValidMessage());
        Assert.Equal(grid.ToString(), readGrid.ToString());
        Assert.Equal(ECellState.WATER, readGrid.GridCells[1].CellState);

        // One off from the written sum is enough for IsValidMessage to fail, so validity is not
        // judged on the cells alone.
        readGrid.GridCheckSum++;
        Assert.False(readGrid.IsValidMessage());
    }
}
