// Stand-in for the game console's side of PlayLink: not the game. It listens on loopback, answers the
// discovery probe, prints what the app sends (decoded with the app's own message classes) and sends
// what a user types: `send TYPE {json}`, `drop`, `wait SECONDS`, `quit`. It holds no game rules.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using UnityEngine.Networking;

public static class ConsoleStandIn
{
    public static int Main(string[] args)
    {
        string name = Environment.GetEnvironmentVariable("PLAYLINK_CONSOLE_NAME") ?? "Console";
        IPAddress address = IPAddress.Parse(Environment.GetEnvironmentVariable("PLAYLINK_CONSOLE_ADDRESS") ?? "127.0.0.1");
        ConsoleLink link = new ConsoleLink(address, TitleScreen.TCP_PORT, name, Print);
        Print(string.Format("listening on {0}:{1} as {2}", address, TitleScreen.TCP_PORT, name));

        string line;
        while ((line = System.Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
                continue;
            string[] parts = line.Split(new[] { ' ' }, 2);
            try
            {
                switch (parts[0])
                {
                    case "send": link.Send(parts.Length > 1 ? parts[1] : string.Empty); break;
                    case "drop": link.Drop(); break;
                    case "wait": Thread.Sleep(TimeSpan.FromSeconds(double.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture))); break;
                    case "quit": link.Drop(); return 0;
                    default: Print("unknown command: " + line); break;
                }
            }
            catch (Exception e)
            {
                Print("error: " + e.Message);
            }
        }
        link.Drop();
        return 0;
    }

    private static readonly object s_Lock = new object();

    private static void Print(string text)
    {
        lock (s_Lock)
        {
            System.Console.WriteLine(text);
        }
    }
}

/// <summary>
/// The console's end of the link: accepts the app, decodes what it sends and sends framed messages.
/// Each line it has to tell (a decoded message, a connection change) goes to the log callback.
/// </summary>
public class ConsoleLink
{
    /// <summary>Message classes that the app also sends under other types than their attribute's.</summary>
    private static readonly Dictionary<PlayLinkMessageType, Type[]> s_AlsoSentAs = new Dictionary<PlayLinkMessageType, Type[]>
    {
        { PlayLinkMessageType.MenuSelection, new[] { typeof(PlayLinkMessageMenuSelection), typeof(PlayLinkMessageInput) } },
        { PlayLinkMessageType.MenuSelected, new[] { typeof(PlayLinkMessageMenuSelection) } },
        { PlayLinkMessageType.MenuUpdateRequest, new[] { typeof(PlayLinkMessageMenuSelection) } },
        { PlayLinkMessageType.PlayerInputPress, new[] { typeof(PlayLinkMessageInput) } },
        { PlayLinkMessageType.RequestNewGameMode, new[] { typeof(PlayLinkMessageInput) } },
        { PlayLinkMessageType.SHIP_POS_DIR, new[] { typeof(PlayLinkMessageShipPosition) } },
        { PlayLinkMessageType.EndTurn, new[] { typeof(PlayLinkMessageShipPosition) } },
        { PlayLinkMessageType.PlacementShipOnGrid, new[] { typeof(PlayLinkMessageShipPosition) } },
        { PlayLinkMessageType.UpdateShipPosition, new[] { typeof(PlayLinkMessageShipPosition) } },
        { PlayLinkMessageType.UpdateFleetSelection, new[] { typeof(PlayLinkMessageFleetSelection) } },
        { PlayLinkMessageType.UseAbility, new[] { typeof(PlayLinkMessageTarget) } },
    };

    private static readonly Dictionary<PlayLinkMessageType, Type> s_Classes = new Dictionary<PlayLinkMessageType, Type>();
    private static readonly JsonSerializerOptions s_Json = new JsonSerializerOptions
    {
        IncludeFields = true,
        PreferredObjectCreationHandling = JsonObjectCreationHandling.Populate,
        Converters = { new JsonStringEnumConverter() },
    };
    private readonly Action<string> m_Log;
    private readonly TcpListener m_Listener;
    private TcpClient m_Client;
    private uint m_NextMessageId = 1;

    public ConsoleLink(IPAddress address, int port, string name, Action<string> log)
    {
        m_Log = log;
        foreach (Type type in typeof(PlayLinkMessage).Assembly.GetTypes())
        {
            PlayLinkMessageAttribute attribute = type.GetCustomAttribute<PlayLinkMessageAttribute>();
            if (attribute != null && typeof(PlayLinkMessage).IsAssignableFrom(type))
                s_Classes[attribute.MessageType] = type;
        }

        m_Listener = new TcpListener(address, port);
        m_Listener.Start();
        Port = ((IPEndPoint)m_Listener.LocalEndpoint).Port;
        new Thread(() => Accept(m_Listener)) { IsBackground = true }.Start();
        if (name != null)
            new Thread(() => AnswerDiscovery(address, Port, name)) { IsBackground = true }.Start();
    }

    public int Port { get; private set; }

    /// <summary>Raised on the reading thread for each message decoded from the app (null body: none).</summary>
    public event Action<PlayLinkMessageType, PlayLinkMessage> Received;

    public bool IsConnected { get { return m_Client != null; } }

    private void Print(string format, params object[] args)
    {
        m_Log(string.Format(format, args));
    }

    private void AnswerDiscovery(IPAddress address, int port, string name)
    {
        using (UdpClient udp = new UdpClient(new IPEndPoint(address, port)))
        {
            while (true)
            {
                IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                udp.Receive(ref from);
                byte[] answer = Encoding.UTF8.GetBytes(name);
                udp.Send(answer, answer.Length, from);
                Print("discovery probe from {0}", from);
            }
        }
    }

    private void Accept(TcpListener listener)
    {
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            client.NoDelay = true;
            Drop();
            m_Client = client;
            Print("app connected from {0}", client.Client.RemoteEndPoint);
            new Thread(() => Receive(client)) { IsBackground = true }.Start();
        }
    }

    public void Drop()
    {
        TcpClient client = m_Client;
        m_Client = null;
        if (client != null)
        {
            client.Close();
            Print("link dropped");
        }
    }

    /// <summary>Reads the app's messages: a type byte, a UInt32 id, then the body of that type.</summary>
    private void Receive(TcpClient client)
    {
        List<byte> pending = new List<byte>();
        byte[] buffer = new byte[65536];
        try
        {
            NetworkStream stream = client.GetStream();
            int read;
            while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
            {
                pending.AddRange(buffer.Take(read));
                while (pending.Count > 0 && TryDecode(pending)) { }
            }
        }
        catch (Exception)
        {
        }
        if (m_Client == client)
        {
            m_Client = null;
            Print("app disconnected");
        }
    }

    /// <summary>
    /// Decodes one message from the front of the pending bytes and removes it. A class sent under
    /// several types is tried in turn; the one that uses up the bytes exactly, or else the first valid
    /// one, or else the first one read without error (a class with no validity check of its own, such as
    /// the consummation, is never valid), is taken. Returns false while the message is incomplete.
    /// </summary>
    private bool TryDecode(List<byte> pending)
    {
        byte[] bytes = pending.ToArray();
        if (bytes.Length < 5)
            return false;
        PlayLinkMessageType type = (PlayLinkMessageType)bytes[0];
        uint id = BitConverter.ToUInt32(bytes, 1);
        byte[] body = bytes.Skip(5).ToArray();

        List<Type> candidates = new List<Type>();
        if (s_AlsoSentAs.ContainsKey(type))
            candidates.AddRange(s_AlsoSentAs[type]);
        if (s_Classes.ContainsKey(type) && !candidates.Contains(s_Classes[type]))
            candidates.Add(s_Classes[type]);

        if (candidates.Count == 0)
        {
            // A NetworkTest has no body: the bytes after it are the next message.
            int used = body.Length > 0 && Enum.IsDefined(typeof(PlayLinkMessageType), type) && type != PlayLinkMessageType.NetworkTest ? bytes.Length : 5;
            Print("app> {0} #{1}{2}", type, id, used > 5 ? " (" + (used - 5) + " more bytes)" : string.Empty);
            Received?.Invoke(type, null);
            pending.RemoveRange(0, used);
            return true;
        }

        PlayLinkMessage best = null;
        int bestLength = -1;
        bool incomplete = false;
        PlayLinkMessage read = null;
        int readLength = -1;
        foreach (Type candidate in candidates)
        {
            NetworkReader reader = new NetworkReader(body);
            try
            {
                PlayLinkMessage message = (PlayLinkMessage)candidate.GetMethod("Deserialize").Invoke(null, new object[] { reader });
                int length = (int)reader.Position;
                if (length == body.Length)
                {
                    best = message;
                    bestLength = length;
                    break;
                }
                if (best == null && message.IsValidMessage())
                {
                    best = message;
                    bestLength = length;
                }
                if (read == null)
                {
                    read = message;
                    readLength = length;
                }
            }
            catch (TargetInvocationException)
            {
                incomplete = true;
            }
        }
        if (best == null && !incomplete && read != null)
        {
            best = read;
            bestLength = readLength;
        }
        if (best == null)
        {
            if (incomplete)
                return false;
            Print("app> {0} #{1} (undecodable)", type, id);
            pending.Clear();
            return true;
        }
        Print("app> {0} #{1} {2} {3}", type, id, best.GetType().Name, JsonSerializer.Serialize(best, best.GetType(), s_Json));
        pending.RemoveRange(0, 5 + bestLength);
        Received?.Invoke(type, best);
        return true;
    }

    /// <summary>
    /// `send TYPE {json}`: the json holds the message's properties; a "MessageBehind" value goes in the
    /// frame's latency field. Frame: UInt32 length of what follows, type byte, UInt32 id, Int32 messages
    /// behind, body.
    /// </summary>
    public void Send(string text)
    {
        string[] parts = text.Split(new[] { ' ' }, 2);
        PlayLinkMessageType type = (PlayLinkMessageType)Enum.Parse(typeof(PlayLinkMessageType), parts[0]);
        string json = parts.Length > 1 ? parts[1] : "{}";

        NetworkWriter body = new NetworkWriter();
        uint behind = 0;
        if (s_Classes.ContainsKey(type))
        {
            PlayLinkMessage message = (PlayLinkMessage)JsonSerializer.Deserialize(json, s_Classes[type], s_Json);
            message.Serialize(body);
            behind = message.MessageBehind;
        }
        byte[] payload = body.ToArray();

        NetworkWriter frame = new NetworkWriter();
        frame.Write((uint)(1 + 4 + 4 + payload.Length));
        frame.Write((byte)type);
        frame.Write(m_NextMessageId++);
        frame.Write((int)behind);
        byte[] head = frame.ToArray();

        TcpClient client = m_Client;
        if (client == null)
        {
            Print("no app connected");
            return;
        }
        NetworkStream stream = client.GetStream();
        stream.Write(head.Concat(payload).ToArray(), 0, head.Length + payload.Length);
        Print("sent {0}", type);
    }
}
