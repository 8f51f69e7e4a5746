using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

public class PlayLinkSocket
{
    private const float TIME_TO_CHECK_CONNECTIONS = 1f;
    private readonly byte[] m_Buffer = new byte[256 * 1000];
    private readonly Dictionary<PlayLinkMessageType, MethodBase> m_MessageDeserializationMethods = new Dictionary<PlayLinkMessageType, MethodBase>();
    private readonly uint[] PreviousConsumedMessage = new uint[8];
    private byte LastConsumedMessageIndex;
    private TcpClient m_Client;
    private int m_BufferedBytes;
    private float m_ElapsedTimeToCheckConnection;
    private uint m_NextMessageId;

    public PlayLinkSocket()
    {
        CreateDeserializationMap();
    }

    public bool IsConnected { get { return m_Client != null && m_Client.Connected; } }

    public static event Action<PlayLinkMessageType, PlayLinkMessage> OnMessage;

    public System.Net.IPAddress GetServerIp()
    {
        System.Net.IPEndPoint lIp = (System.Net.IPEndPoint)m_Client.Client.RemoteEndPoint;
        return lIp.Address;
    }

    private void CreateDeserializationMap()
    {
        Assembly assembly = Assembly.GetExecutingAssembly();
        Type messageBaseType = typeof(PlayLinkMessage);
        Type[] assemblyTypes = assembly.GetTypes();
        foreach (Type type in assemblyTypes)
        {
            if (type.IsAbstract || !messageBaseType.IsAssignableFrom(type)) continue;

            MethodInfo deserializeMethodInfo = type.GetMethod("Deserialize");
            if (deserializeMethodInfo == null)
            {
#if !CONSOLE_LOGGING
                Debug.LogError(string.Format("[PlayLinkSocket::CreateDeserializationMap] Unable to find Deserialize() in type: {0}", type.Name));
#endif
                continue;
            }

            PlayLinkMessageAttribute attribute = type.GetCustomAttribute<PlayLinkMessageAttribute>();
            if (attribute == null)
            {
#if !CONSOLE_LOGGING
                Debug.LogError(string.Format("[PlayLinkSocket::CreateDeserializationMap] Unable to find [PlayLinkMessageAttribute] in type: {0}", type.Name));
#endif
                continue;
            }

            m_MessageDeserializationMethods.Add(attribute.MessageType, deserializeMethodInfo);
        }
    }

    public bool Connect(string server, int port)
    {
        try
        {
            m_Client = new TcpClient(server, port);
            m_Client.SendTimeout = 500;
            m_Client.ReceiveTimeout = 500;

            SendMessage(PlayLinkMessageType.NetworkTest);
            SendMessage(PlayLinkMessageType.VersionValidation, new PlayLinkMessageVersionValidation { ApplicationVersion = 0, ExpectedPS4Version = 0 });

            return true;
        }
        catch (ArgumentNullException e)
        {
            Console.WriteLine("ArgumentNullException: {0}", e);
        }
        catch (SocketException e)
        {
            Console.WriteLine("SocketException: {0}", e);
        }
        return false;
    }

    public void Disconnect()
    {
        if (m_Client != null)
        {
            try
            {
                NetworkStream stream = m_Client.GetStream();
                stream?.Dispose();
            }
            catch (InvalidOperationException)
            {
            }
            m_Client.Close();
        }
    }

    public void Update()
    {
        if (IsConnected)
        {
            ReadMessage();

            m_ElapsedTimeToCheckConnection += Time.unscaledDeltaTime;
            if (m_ElapsedTimeToCheckConnection > TIME_TO_CHECK_CONNECTIONS)
            {
                SendMessage(PlayLinkMessageType.NetworkTest);
            }
        }
    }

    private static string ByteArrayToString(byte[] ba)
    {
        var hex = new StringBuilder(ba.Length * 2);
        foreach (byte b in ba)
            hex.AppendFormat("{0:x2}", b);
        return hex.ToString();
    }

    private void ReadMessage()
    {
        if (m_Client.Available > 0)
        {
            NetworkStream stream = m_Client.GetStream();
            // A message cut by the previous read keeps its first bytes at the buffer's start.
            Array.Clear(m_Buffer, m_BufferedBytes, m_Buffer.Length - m_BufferedBytes);
            int nbByte = stream.Read(m_Buffer, m_BufferedBytes, m_Buffer.Length - m_BufferedBytes);
            if (nbByte == 0)
            {
                return;
            }
            nbByte += m_BufferedBytes;
            m_BufferedBytes = 0;

            NetworkReader reader = new NetworkReader(m_Buffer);

            Debug.Log("We received " + nbByte + " byte of data");

            while (true)
            {
                if (reader.Position >= m_Buffer.Length - 1)
                {
                    throw new OverflowException("The m_Buffer overflowed this should never happen");
                }

                uint lProcessedMessageId = 0;
                try
                {
                    uint length = reader.ReadUInt32();
                    if (length > nbByte - reader.Position)
                    {
                        m_BufferedBytes = nbByte - ((int)reader.Position - 4);
                        Buffer.BlockCopy(m_Buffer, nbByte - m_BufferedBytes, m_Buffer, 0, m_BufferedBytes);
                        break;
                    }

                    byte data = reader.ReadByte();
                    if (data == 0x0)
                    {
                        break;
                    }
                    PlayLinkMessageType messageType = (PlayLinkMessageType)data;

                    lProcessedMessageId = reader.ReadUInt32();
                    int nbMessageLatency = reader.ReadInt32();

                    if (messageType != PlayLinkMessageType.NetworkTest)
                    {
                        PlayLinkMessage message;
                        if (!MonoSingleton<CachingManager>.Instance.ProcessCachedMessage(messageType, reader, out message))
                        {
                            if (m_MessageDeserializationMethods.ContainsKey(messageType))
                            {
                                message = (PlayLinkMessage)m_MessageDeserializationMethods[messageType].Invoke(null, new[]{ reader });
                                message.MessageId = lProcessedMessageId;
                                message.MessageBehind = (uint)nbMessageLatency;
                            }
                            else
                            {
#if !CONSOLE_LOGGING
                                Debug.LogError(string.Format("[PlayLinkSocket::ReadMessage] Unknown message type: {0}", messageType));
#endif

                                break;
                            }
                        }
                        else
                        {
                            message.MessageId = lProcessedMessageId;
                            message.MessageBehind = (uint)nbMessageLatency;
                        }

                        if (!PreviousConsumedMessage.Contains(lProcessedMessageId) || lProcessedMessageId == 0)
                        {
                            if (message != null && message.IsValidMessage())
                            {
                                OnMessage?.Invoke(messageType, message);
                            }
                            else
                            {
#if !CONSOLE_LOGGING
                                Debug.LogError(string.Format("Message of type {0} was not valid :{1}", messageType, message));
#endif
                            }
                        }
                    }
                }
                catch (Exception e)
                {
#if !CONSOLE_LOGGING
                    Debug.LogError(string.Format("[PlayLinkSocket::ReadMessage] Failed to process message: {0} \n inner message:{1}", e.Message, e.InnerException));
#endif
                }
                finally
                {
                    SendMessage(PlayLinkMessageType.MessageConsummation, new PlayLinkMessageConsummation { ConsummationMessageId = lProcessedMessageId });

                    PreviousConsumedMessage[LastConsumedMessageIndex] = lProcessedMessageId;
                    ++LastConsumedMessageIndex;
                    if (LastConsumedMessageIndex == PreviousConsumedMessage.Length)
                    {
                        LastConsumedMessageIndex = 0;
                    }
                }
            }
        }
    }

    public static void ReceiveMessage(PlayLinkMessageType type, PlayLinkMessage message)
    {
        OnMessage?.Invoke(type, message);
    }

    public void SendMessage(PlayLinkMessageType messageType, PlayLinkMessage message = null)
    {
        NetworkWriter nw = new NetworkWriter();
        nw.Write((byte)messageType);
        nw.Write(m_NextMessageId);

        message?.Serialize(nw);

        byte[] bytesToSend = nw.ToArray();
        // Stream to send
        try
        {
            NetworkStream stream = m_Client.GetStream();
            stream.Write(bytesToSend, 0, bytesToSend.Length);
        }
        catch (SocketException)
        {
        }
        catch (IOException)
        {
        }
        catch (InvalidOperationException)
        {
        }

        ++m_NextMessageId;
        if (messageType == PlayLinkMessageType.NetworkTest)
        {
            m_ElapsedTimeToCheckConnection = 0;
        }
    }
}
