/*
 * Exercises the app's PlayLinkSocket by connecting it to a loopback TcpListener, writing framed
 * bytes from the accepted stream and collecting what the static OnMessage event raises. Frame
 * builds the framing, and Deliver writes frames and pumps the socket's Update. The constructor and
 * Dispose set up and remove the shared state (the engine loop and the static handler) around each
 * case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

/// <summary>The app's socket against a loopback listener that plays the console's framing.</summary>
public class PlayLinkSocketTests : IDisposable
{
    private readonly TcpListener m_Listener = new TcpListener(IPAddress.Loopback, 0);
    private readonly List<PlayLinkMessage> m_Received = new List<PlayLinkMessage>();
    private readonly PlayLinkSocket m_Socket = new PlayLinkSocket();
    private readonly NetworkStream m_Console;

    public PlayLinkSocketTests()
    {
        EngineLoop.Reset();
        new GameObject("CachingManager").AddComponent<CachingManager>();
        m_Listener.Start();
        Assert.True(m_Socket.Connect("127.0.0.1", ((IPEndPoint)m_Listener.LocalEndpoint).Port));
        // Connect has already queued the connection, so AcceptTcpClient returns the console's end
        // of it without waiting.
        m_Console = m_Listener.AcceptTcpClient().GetStream();
        PlayLinkSocket.OnMessage += OnMessage;
    }

    public void Dispose()
    {
        // OnMessage is static, so the handler must be removed, or it would keep filling this
        // instance's list during later cases.
        PlayLinkSocket.OnMessage -= OnMessage;
        m_Socket.Disconnect();
        m_Listener.Stop();
        EngineLoop.Reset();
    }

    private void OnMessage(PlayLinkMessageType type, PlayLinkMessage message) { m_Received.Add(message); }

    public static byte[] Frame(PlayLinkMessageType type, uint id, PlayLinkMessage message)
    {
        NetworkWriter body = new NetworkWriter();
        message?.Serialize(body);
        NetworkWriter frame = new NetworkWriter();
        // The length counts the nine header bytes after it (one for the type, four for the id,
        // four for the int 0) plus the body; a null message gives 9.
        frame.Write((uint)(9 + body.ToArray().Length));
        frame.Write((byte)type);
        frame.Write(id);
        frame.Write(0);
        return frame.ToArray().Concat(body.ToArray()).ToArray();
    }

    private void Deliver(params byte[][] frames)
    {
        byte[] bytes = frames.SelectMany(f => f).ToArray();
        m_Console.Write(bytes, 0, bytes.Length);
        // Polls up to 100 times at 10 ms and stops after the first Update that raised anything, so
        // later frames of the same write count only if that Update handled them.
        for (int i = 0; i < 100 && m_Received.Count == 0; i++)
        {
            Thread.Sleep(10);
            m_Socket.Update();
        }
    }

    private static PlayLinkMessageRegion Region(ERegion region) { return new PlayLinkMessageRegion { Region = region }; }

    [Fact]
    public void AlreadyConsumedIdIsNotRaisedAgain()
    {
        // The second frame reuses id 7, so only France and Italy are raised, and MessageId carries
        // the frame's id 8.
        Deliver(Frame(PlayLinkMessageType.Region, 7, Region(ERegion.France)), Frame(PlayLinkMessageType.Region, 7, Region(ERegion.Spain)), Frame(PlayLinkMessageType.Region, 8, Region(ERegion.Italy)));
        Assert.Equal(new[] { ERegion.France, ERegion.Italy }, m_Received.Cast<PlayLinkMessageRegion>().Select(m => m.Region));
        Assert.Equal(8u, m_Received[1].MessageId);
    }

    [Fact]
    public void UnknownTypeStopsTheRead()
    {
        // Type 250 is unknown; the Spain frame after it is never raised, though it arrived in the
        // same write.
        Deliver(Frame(PlayLinkMessageType.Region, 1, Region(ERegion.France)), Frame((PlayLinkMessageType)250, 2, null), Frame(PlayLinkMessageType.Region, 3, Region(ERegion.Spain)));
        Assert.Equal(ERegion.France, Assert.Single(m_Received.Cast<PlayLinkMessageRegion>()).Region);
    }

    [Fact]
    public void InvalidMessageIsDropped()
    {
        PlayLinkMessageGridState grid = new PlayLinkMessageGridState { PlayerId = 0, GridCheckSum = 99 };
        grid.GridCells.Add(new PlayLinkMessageGridCellState { X = 1, Y = 1, CellState = ECellState.HIT });
        // The grid's checksum 99 makes it invalid, so it is dropped while the Region frame after
        // it is still raised.
        Deliver(Frame(PlayLinkMessageType.GridState, 1, grid), Frame(PlayLinkMessageType.Region, 2, Region(ERegion.Germany)));
        Assert.IsType<PlayLinkMessageRegion>(Assert.Single(m_Received));
    }

    [Fact]
    public void MessageSplitAcrossTwoReadsIsRaisedWhole()
    {
        byte[] frame = Frame(PlayLinkMessageType.Region, 1, Region(ERegion.France));
        // Six bytes cover the four-byte length, the type byte and one id byte, so the first Update
        // sees only part of a frame.
        m_Console.Write(frame, 0, 6);
        Thread.Sleep(50);
        m_Socket.Update();
        Deliver(frame.Skip(6).ToArray(), Frame(PlayLinkMessageType.Region, 2, Region(ERegion.Spain)));
        Assert.Equal(ERegion.France, m_Received.Cast<PlayLinkMessageRegion>().First().Region);
    }

    [Fact]
    public void SendAfterTheConsoleDropsThrowsNothing()
    {
        // A zero linger makes Close reset the connection; two sends follow, so at least the second
        // meets the dropped connection.
        m_Console.Socket.LingerState = new LingerOption(true, 0);
        m_Console.Socket.Close();
        Thread.Sleep(50);
        Assert.Null(Record.Exception(() =>
        {
            m_Socket.SendMessage(PlayLinkMessageType.NetworkTest);
            m_Socket.SendMessage(PlayLinkMessageType.NetworkTest);
        }));
    }
}
