// Stands in for the Android plug-in that searches the network for consoles. It never broadcasts: it
// sends one UDP probe to the address in PLAYLINK_DISCOVERY_ADDRESS (default 127.0.0.1) at port
// PLAYLINK_DISCOVERY_PORT (default 6789) and waits up to three seconds for a console to answer with
// its name. The answer goes to the object named in "start", method OnDiscoveryAnswer, as
// "name|ip", or "|0.0.0.0" when no console answered.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    internal sealed class DiscoveryPlugin : AndroidPlugin
    {
        const int AnswerTimeoutMilliseconds = 3000;
        const string NoResult = "|0.0.0.0";

        string mObjectName;

        internal override object Call(string methodName, object[] args)
        {
            switch (methodName)
            {
                case "start":
                    mObjectName = (string)args[0];
                    break;
                case "initDiscovery":
                    string objectName = mObjectName;
                    new Thread(() => Probe(objectName)) { IsBackground = true, Name = "Discovery" }.Start();
                    break;
            }
            return null;
        }

        static void Probe(string objectName)
        {
            string answer = NoResult;
            try
            {
                IPAddress address = IPAddress.Parse(Setting("PLAYLINK_DISCOVERY_ADDRESS", "127.0.0.1"));
                int port = int.Parse(Setting("PLAYLINK_DISCOVERY_PORT", "6789"));
                using (UdpClient udp = new UdpClient(address.AddressFamily))
                {
                    udp.Client.ReceiveTimeout = AnswerTimeoutMilliseconds;
                    udp.Send(new byte[0], 0, new IPEndPoint(address, port));
                    IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                    byte[] name = udp.Receive(ref from);
                    answer = Encoding.UTF8.GetString(name) + "|" + from.Address;
                }
            }
            catch (SocketException)
            {
                // No console answered in time (or none listens there): no result.
            }
            catch (FormatException e)
            {
                Debug.LogError("Discovery: bad PLAYLINK_DISCOVERY_ADDRESS or PLAYLINK_DISCOVERY_PORT: " + e.Message);
            }
            AndroidPlugins.SendMessage(objectName, "OnDiscoveryAnswer", answer);
        }

        static string Setting(string name, string defaultValue)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }
    }
}
