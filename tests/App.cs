using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// Boots the app as the example does (the Boot prefab from Resources, then frames on real time) and
/// drives it with the host's typed commands; a console stand-in link plays the console's side.
/// </summary>
public sealed class App : IDisposable
{
    public ConsoleLink Console { get; private set; }
    public ConcurrentQueue<(PlayLinkMessageType Type, PlayLinkMessage Message)> Sent { get; } = new ConcurrentQueue<(PlayLinkMessageType, PlayLinkMessage)>();
    public string DataPath { get; private set; }

    /// <summary>Boots on a fresh data folder, or on the given one to keep a saved profile.</summary>
    public App(string dataPath = null)
    {
        EngineLoop.Reset();
        ResetManagers();
        // Static events still hold the previous boot's destroyed objects; a new process has none.
        foreach (Type type in typeof(PlayLinkManager).Assembly.GetTypes())
        {
            if (type.ContainsGenericParameters)
                continue;
            foreach (EventInfo e in type.GetEvents(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                type.GetField(e.Name, BindingFlags.Static | BindingFlags.NonPublic)?.SetValue(null, null);
        }
        DataPath = dataPath ?? FreshDataPath();
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
        UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Boot"));
        Assert.True(RunUntil(() => Show().Contains("Title(Clone)")));
    }

    /// <summary>A process boots the app once; the Managers' registry is static, so it is emptied first.</summary>
    public static void ResetManagers()
    {
        foreach (FieldInfo field in typeof(Core.Managers).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
        {
            if (field.IsLiteral)
                continue;
            if (field.FieldType.IsValueType || field.FieldType == typeof(Core.Managers))
                field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
            else
                field.FieldType.GetMethod("Clear").Invoke(field.GetValue(null), null);
        }
    }

    /// <summary>The fields every GameState needs besides those a test sets: empty strings and two resource entries.</summary>
    public const string GameStateStrings = "\"PanelTypeName\":\"\",\"InfoPopupLocKey\":\"\",\"ConfirmBtnText\":\"\",\"Ressources\":[{},{}]";

    static string FreshDataPath() { return Path.Combine(Path.GetTempPath(), "playlink-tests", Guid.NewGuid().ToString("N")); }

    public void Dispose()
    {
        Console?.Drop();
        EngineLoop.Reset();
    }

    /// <summary>
    /// Boots on a data folder holding a saved profile (Ann, avatar 0), connects and takes the given
    /// player id; returns once the app has sent its profile.
    /// </summary>
    public static App Linked(int playerId = 0)
    {
        string dataPath = FreshDataPath();
        Directory.CreateDirectory(dataPath);
        File.WriteAllText(Path.Combine(dataPath, "PlayerPrefs.json"), "{\"Ints\":{\"AvatarIndex\":0},\"Strings\":{\"PlayerName\":\"Ann\"}}");
        App app = new App(dataPath);
        app.Connect();
        app.Send("Connection {\"PlayerId\":" + playerId + "}");
        app.Received<PlayLinkMessagePlayerInfo>(PlayLinkMessageType.PlayerInfo);
        return app;
    }

    /// <summary>Runs one typed command as the host does and returns what it printed.</summary>
    public string Do(string command)
    {
        StringWriter output = new StringWriter();
        Host.Execute(command, output);
        return output.ToString();
    }

    public string Show() { return Do("show"); }

    /// <summary>Runs the action and returns what the app logged on standard error meanwhile.</summary>
    public static string Logged(Action action)
    {
        StringWriter errors = new StringWriter();
        TextWriter stderr = System.Console.Error;
        System.Console.SetError(errors);
        try
        {
            action();
        }
        finally
        {
            System.Console.SetError(stderr);
        }
        return errors.ToString();
    }

    public bool RunUntil(Func<bool> condition, float seconds = 5f)
    {
        DateTime end = DateTime.Now.AddSeconds(seconds);
        while (!condition())
        {
            if (DateTime.Now > end)
                return false;
            EngineLoop.RunFor(0.05f);
        }
        return true;
    }

    static int s_Links;

    /// <summary>Starts the console stand-in's link on a loopback address no other link of this run has and points discovery at it.</summary>
    public void StartConsole()
    {
        int link = Interlocked.Increment(ref s_Links);
        IPAddress address = new IPAddress(new byte[] { 127, 0, (byte)(1 + link / 250), (byte)(2 + link % 250) });
        Environment.SetEnvironmentVariable("PLAYLINK_DISCOVERY_ADDRESS", address.ToString());
        Environment.SetEnvironmentVariable("PLAYLINK_DISCOVERY_PORT", null);
        Console = new ConsoleLink(address, TitleScreen.TCP_PORT, "TestConsole", line => { });
        Console.Received += (type, message) => Sent.Enqueue((type, message));
    }

    /// <summary>Searches and connects as a user does from the Title screen.</summary>
    public void Connect()
    {
        if (Console == null)
            StartConsole();
        Do("tap StartButton");
        Do("tap SearchButton");
        // Connect is locked for a few seconds after an earlier attempt on the same Title screen.
        Assert.True(RunUntil(() => Show().Contains("TestConsole") && Show().Contains("ConnectButton  [button]"), 8f));
        Do("tap ConnectButton");
        Assert.True(RunUntil(() => Console.IsConnected && Received(PlayLinkMessageType.VersionValidation) != null));
    }

    /// <summary>Sends as the console would: `TYPE {json}`, then lets the app read it.</summary>
    public void Send(string typeAndJson)
    {
        Console.Send(typeAndJson);
        EngineLoop.RunFor(0.3f);
    }

    /// <summary>The last message of that type the app sent, or null.</summary>
    public PlayLinkMessage Received(PlayLinkMessageType type)
    {
        return Sent.Where(m => m.Type == type).Select(m => m.Message ?? new PlayLinkMessageConsummation()).LastOrDefault();
    }

    public T Received<T>(PlayLinkMessageType type) where T : PlayLinkMessage
    {
        Assert.True(RunUntil(() => Received(type) is T), "the app sent no " + type);
        return (T)Received(type);
    }
}
