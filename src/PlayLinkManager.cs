using System;
using System.IO;
using System.Net.Sockets;
using UnityEngine;

/// <summary>
/// Owns the PlayLink connection to the console: connects, sends, passes on every message the
/// socket receives and reports when the link drops. It also runs the search for consoles on the
/// network and receives the avatar stream the console offers on a separate port.
/// </summary>
public class PlayLinkManager : MonoSingleton<PlayLinkManager>
{
    /// <summary>
    /// Raised when the link to the console is lost or a connection attempt fails.
    /// </summary>
    public static event Action OnDisconnected;

    /// <summary>
    /// Raised for each valid message received from the console.
    /// </summary>
    public static event Action<PlayLinkMessageType, PlayLinkMessage> OnMessage;

    /// <summary>
    /// Raised for each console the search finds (server name, server IP). An IP of "0.0.0.0"
    /// means the search found nothing.
    /// </summary>
    public static event Action<string, string> OnNewServerDiscovered;

    private Coroutine mDiscovery;
    private bool mIsDiscovering;

    private TcpClient mAvatarClient;
    private MemoryStream mAvatarData;
    private readonly byte[] mAvatarBuffer = new byte[4096];

    /// <summary>
    /// The socket of the current link; null while no link exists.
    /// </summary>
    public PlayLinkSocket Socket { get; private set; }

    public bool IsConnected
    {
        get { return Socket != null && Socket.IsConnected; }
    }

    protected override void Init()
    {
        PlayLinkSocket.OnMessage += PlayLinkSocket_OnMessage;
        PlayLinkDiscovery.Init();
    }

    protected override void OnDestroy()
    {
        PlayLinkSocket.OnMessage -= PlayLinkSocket_OnMessage;
        CleanAvatarSocket();
        if (Socket != null)
        {
            Socket.Disconnect();
            Socket = null;
        }
        base.OnDestroy();
    }

    private void Update()
    {
        if (Socket != null)
        {
            bool failed = false;
            try
            {
                Socket.Update();
            }
            catch (Exception e)
            {
                Debug.LogWarning("[PlayLinkManager] Link error: " + e.Message);
                failed = true;
            }

            if (failed || !Socket.IsConnected)
            {
                DropLink();
            }
        }

        if (mAvatarClient != null && mAvatarClient.Connected && mAvatarClient.Available > 0)
        {
            int read = mAvatarClient.GetStream().Read(mAvatarBuffer, 0, mAvatarBuffer.Length);
            mAvatarData.Write(mAvatarBuffer, 0, read);
        }
    }

    private void PlayLinkSocket_OnMessage(PlayLinkMessageType aType, PlayLinkMessage aMessage)
    {
        OnMessage?.Invoke(aType, aMessage);
    }

    private void DropLink()
    {
        Socket.Disconnect();
        Socket = null;
        OnDisconnected?.Invoke();
    }

    /// <summary>
    /// Connects to the console. A failed attempt is reported through <see cref="OnDisconnected"/>.
    /// </summary>
    public void Connect(string aIp, int aPort)
    {
        if (Socket != null)
        {
            Socket.Disconnect();
        }

        Socket = new PlayLinkSocket();
        if (!Socket.Connect(aIp, aPort))
        {
            DropLink();
        }
    }

    /// <summary>
    /// Sends a message to the console; nothing is sent while there is no link. A failed write
    /// leaves the socket disconnected, and the next Update reports the drop.
    /// </summary>
    public void SendPlayLinkMessage(PlayLinkMessageType aType, PlayLinkMessage aMessage)
    {
        if (IsConnected)
        {
            try
            {
                Socket.SendMessage(aType, aMessage);
            }
            catch (IOException e)
            {
                Debug.LogWarning("[PlayLinkManager] Send failed: " + e.Message);
            }
        }
    }

    /// <summary>
    /// Starts a search for consoles through the discovery plug-in. Each answer arrives in
    /// <see cref="OnDiscoveryAnswer"/> until <see cref="StopDiscovery"/>.
    /// </summary>
    /// <param name="aPort">PlayLink port of the consoles looked for. The plug-in's search takes no
    /// port; the consoles it finds are reached on this port by Connect.</param>
    public void Discover(int aPort)
    {
        mIsDiscovering = true;
        mDiscovery = StartCoroutine(PlayLinkDiscovery.Discover());
    }

    /// <summary>
    /// Ends the search; answers that arrive later are ignored.
    /// </summary>
    public void StopDiscovery()
    {
        mIsDiscovering = false;
        if (mDiscovery != null)
        {
            StopCoroutine(mDiscovery);
            mDiscovery = null;
        }
    }

    /// <summary>
    /// Called by the discovery plug-in (UnitySendMessage on this object) for each answer, in the
    /// form "name|ip": the console's name, a '|', and its IPv4 address. The plug-in sends an IP of
    /// "0.0.0.0" when its search found nothing.
    /// </summary>
    /// <param name="aAnswer">The plug-in's answer.</param>
    public void OnDiscoveryAnswer(string aAnswer)
    {
        if (!mIsDiscovering)
        {
            return;
        }

        int separator = aAnswer.LastIndexOf('|');
        OnNewServerDiscovered?.Invoke(aAnswer.Substring(0, separator), aAnswer.Substring(separator + 1));
    }

    /// <summary>
    /// Connects to the console on the given port and collects the avatar bytes it sends there
    /// until <see cref="CleanAvatarSocket"/>.
    /// </summary>
    public void ReceiveAvatar(int aPort)
    {
        CleanAvatarSocket();
        mAvatarData = new MemoryStream();
        mAvatarClient = new TcpClient();
        mAvatarClient.ConnectAsync(Socket.GetServerIp(), aPort);
    }

    /// <summary>
    /// Closes the avatar connection and drops what it received.
    /// </summary>
    public void CleanAvatarSocket()
    {
        if (mAvatarClient != null)
        {
            mAvatarClient.Close();
            mAvatarClient = null;
            mAvatarData = null;
        }
    }
}
