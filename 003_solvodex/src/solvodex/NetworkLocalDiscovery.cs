/*
 * Lets machines on a LAN find a server by UDP broadcast. The announcing side sends each of its
 * local addresses as prefixed ASCII text once a second. The listening side receives on the same
 * port, parses the address after the prefix and records it. OnServerIPChanged fires on the
 * listening thread only when the parsed address differs from the last one, and StartBroadcast and
 * StartListening each run a never-ending loop on a background thread.
 */
using UnityEngine;
using System;
using System.Text;
using System.Net.Sockets;
using System.Threading;
using System.Net;
using System.Collections.Generic;

namespace SOLVODEX
{
    public class NetworkLocalDiscovery
    {
        Thread m_NetworkDiscoveryThread = null;
        UdpClient m_BroadcastListener = null;

        /// <summary>
        /// Both sides must use the same port. Set it before starting, because each loop reads it
        /// once when it sets up.
        /// </summary>
        private int m_BroadcastPort = 11000;
        /// <summary>
        /// Every announcement starts with this text. The listener ignores datagrams without it, and
        /// the rest must parse as an IP address.
        /// </summary>
        private const string m_strAddressBroadcastPrefix = "IXDAVIO Play control address broadcast: ";

        /// <summary>
        /// Last address heard, null until the first valid announcement. The listening thread writes
        /// it and GetBroadcasterIPAddress reads it.
        /// </summary>
        private IPAddress m_ServerIPAddress = null;

        public delegate void OnServerIPAddrChanged(IPAddress serverIPAddr);

        public OnServerIPAddrChanged OnServerIPChanged = null;
        public int BroadcastPort
        {
            get
            {
                return m_BroadcastPort;
            }
            set
            {
                m_BroadcastPort = value;
            }
        }

        public void StartBroadcast()
        {
            // Both start methods store their thread in the same field.
            m_NetworkDiscoveryThread = new Thread(BroadcastingLooper);
            m_NetworkDiscoveryThread.IsBackground = true;
            m_NetworkDiscoveryThread.Start();
        }

        public void StartListening()
        {
            m_NetworkDiscoveryThread = new Thread(ReceiveLooper);
            m_NetworkDiscoveryThread.IsBackground = true;
            m_NetworkDiscoveryThread.Start();

        }

        public IPAddress GetBroadcasterIPAddress()
        {
            return m_ServerIPAddress;
        }


        private void ReceiveLooper()
        {
            m_BroadcastListener = new UdpClient(new IPEndPoint(LanAddress(IPAddress.Any), m_BroadcastPort));
            // Each Receive overwrites this endpoint with the sender's address and port.
            IPEndPoint anyIpEndpoint = new IPEndPoint(IPAddress.Any, m_BroadcastPort);

            while (true)
            {
                try
                {
                    // receive broadcast message
                    byte[] recvBuffer = m_BroadcastListener.Receive(ref anyIpEndpoint);
                    // Decoded as ASCII, matching the encoding BroadcastingLooper uses.
                    string returnRecData = Encoding.ASCII.GetString(recvBuffer, 0, recvBuffer.Length);
                    if (returnRecData.StartsWith(m_strAddressBroadcastPrefix))
                    {
                        returnRecData = returnRecData.Substring(m_strAddressBroadcastPrefix.Length);
                        IPAddress broadcastAddr = null;
                        if (IPAddress.TryParse(returnRecData, out broadcastAddr))
                        {
                            // Addresses are compared as strings, so repeated announcements of the
                            // same address raise no callback.
                            if (m_ServerIPAddress == null || m_ServerIPAddress.ToString() != broadcastAddr.ToString() )
                            {
                                m_ServerIPAddress = broadcastAddr;
                                Debug.Log("server ip changed: " + broadcastAddr.ToString());
                                if (OnServerIPChanged != null)
                                {
                                    OnServerIPChanged(m_ServerIPAddress);
                                }
                            }


                        }
                    }
                }
                catch (Exception ex)
                {
                    // An error on one datagram is logged and listening continues.
                    Debug.Log("Exception in NetworkLocalDiscovery::ReceiveLooper: " + ex);
                }
            }
        }

        // SOLVODEX_LAN_ADDRESS, when set, keeps discovery on that address of this machine instead of the given one.
        private static IPAddress LanAddress(IPAddress address)
        {
            string lanAddress = Environment.GetEnvironmentVariable("SOLVODEX_LAN_ADDRESS");
            return lanAddress != null ? IPAddress.Parse(lanAddress) : address;
        }

        void BroadcastingLooper()
        {
            while (true)
            {
                try
                {
                    // The address list is read once per outer pass. Once it is non-empty, the
                    // inner loop below never exits, so later address changes are not seen unless
                    // client creation throws.
                    List<IPAddress> ipList = NetworkUtils.GetLocalIPAddress();

                    if (ipList != null && ipList.Count > 0 )
                    {
                        List<UdpClient> broadcasterList = new List<UdpClient>();
                        List<string> brodcastMessageList = new List<string>();

                        foreach (IPAddress ipAddr in ipList)
                        {
                            IPEndPoint sendEndpoint = new IPEndPoint(ipAddr, 0);
                            // One client per local address, bound to that address, so each
                            // broadcast leaves through its own interface. Its port is any free one,
                            // so a listener on the broadcast port can run on the same machine.
                            UdpClient broadcaster = new UdpClient(sendEndpoint);
                            string strSendMessage = m_strAddressBroadcastPrefix + ipAddr.ToString();
                            Debug.Log("Broadcast ip address: " + ipAddr);

                            broadcasterList.Add(broadcaster);
                            brodcastMessageList.Add(strSendMessage);

                        }

                        // broad cast to all
                        IPEndPoint broadCastEndpoint = new IPEndPoint(LanAddress(IPAddress.Broadcast), m_BroadcastPort);

                        while (true)
                        {
                            try
                            {
                                // send to all
                                for (int i = 0; i < ipList.Count; i++)
                                {
                                    // Client i sends message i, so each announcement names the
                                    // address of the client it leaves from.
                                    byte[] sendBuffer = Encoding.ASCII.GetBytes(brodcastMessageList[i]);
                                    broadcasterList[i].Send(sendBuffer, sendBuffer.Length, broadCastEndpoint);
                                }
                            }
                            catch (Exception ex)
                            {
                                Debug.Log("BroadcastingLooper send broadcast got exception: " + ex);
                            }
                            // One round of announcements per second.
                            Thread.Sleep(1000);
                        }
                    }

                }
                catch (Exception ex)
                {
                    Debug.Log("BroadcastingLooper exception: " + ex);
                }

                // error happening, wait for a second to see if it can recover
                Thread.Sleep(1000);

            }
        }



    }
}
