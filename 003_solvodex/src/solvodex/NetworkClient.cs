/*
 * Keeps a TCP connection to a configurable host and port on two background threads and exchanges
 * raw byte buffers with it. One thread reconnects whenever the client is missing or dropped and
 * raises the connect and disconnect callbacks. The other polls every 30 ms, passes received bytes
 * to OnServerMessageThreaded and writes queued outgoing buffers. socketReady links the two:
 * buffers are queued, and the stream is used, only while it is true. All callbacks run on these
 * background threads, not on Unity's main thread.
 */
using UnityEngine;
using System;
using System.Net.Sockets;
using System.Threading;
using System.Collections;
using System.Collections.Generic;

namespace SOLVODEX
{
    public class NetworkClient
    {
        /// <summary>
        /// Host and port are read on every connection attempt, so a change takes effect at the next
        /// reconnect.
        /// </summary>
        private string m_Host = "localhost";
        private int m_Port = 13000;

        /// <summary>
        /// setupSocket sets this after a successful connect and clears it on failure; closeSocket
        /// also clears it. It gates SendToServer and the message loop.
        /// </summary>
        private bool socketReady = false;
        /// <summary>
        /// Lets StartClient start its threads only once per instance.
        /// </summary>
        private bool threadStarted = false;

        Thread m_ConnectMaintainThread = null;
        Thread m_ServerMessageProcessThread = null;
        TcpClient m_Client = null;
        NetworkStream m_ClientStream = null;

        public delegate void OnConnectToServer();
        public delegate void OnDisconnectFromServer();
        public delegate void OnServerMessage(byte[] buffer);

        public OnConnectToServer OnConnectToServerThreaded = null;
        public OnDisconnectFromServer OnDisconnectFromServerThreaded = null;
        public OnServerMessage OnServerMessageThreaded = null;

        /// <summary>
        /// Outgoing buffers, written by SendToServer from any thread and drained by the message
        /// thread.
        /// </summary>
        private Queue<byte[]> m_PendingSendMessages = new Queue<byte[]>();

        public int ClientPort
        {
            get
            {
                return m_Port;
            }
            set
            {
                m_Port = value;
            }
        }

        public string ServerIPAddress
        {
            get
            {
                return m_Host;
            }
            set
            {
                m_Host = value;
            }
        }

        public void StartClient()
        {
            // Repeat calls only log a warning.
            if (!threadStarted)
            {
                m_ConnectMaintainThread = new Thread(ConnectMaintainLooper);
                m_ConnectMaintainThread.IsBackground = true;
                m_ConnectMaintainThread.Start();

                m_ServerMessageProcessThread = new Thread(ServerMessageProcessLooper);
                m_ServerMessageProcessThread.IsBackground = true;
                m_ServerMessageProcessThread.Start();

                threadStarted = true;
            }
            else
            {
                Debug.Log("WARNING! try create network client background thread multiple times!");
            }
        }

        /// <summary>
        /// Closes the current socket so the maintain loop sees a null client and connects again
        /// with the current host and port. No disconnect callback is raised, because the client is
        /// already null by then. Nothing happens if no connection is ready.
        /// </summary>
        public void Reconnect()
        {
            closeSocket();
        }

        public void SendToServer(byte[] buffer)
        {
            // Buffers sent while disconnected are dropped, not kept for later.
            if (!socketReady) return;
            // The queue is drained by the message thread, so access is locked on the queue.
            lock (m_PendingSendMessages)
            {
                m_PendingSendMessages.Enqueue(buffer);
            }

            // if we run this in the caller thread, we will get main thread callback wait, so that's not good, try background thread
        }


        private void setupSocket()
        {
            try
            {
                // The TcpClient constructor connects synchronously, blocking the maintain thread
                // until it connects or fails.
                m_Client = new TcpClient(m_Host, m_Port);
                m_ClientStream = m_Client.GetStream();
                socketReady = true;
                // A throwing connect callback is only logged, so it does not count as a socket
                // failure.
                try
                {
                    if (OnConnectToServerThreaded != null)
                    {
                        OnConnectToServerThreaded();
                    }
                }
                catch (Exception e)
                {
                    Debug.Log("Exception: " + e);
                }
            }
            catch (Exception e)
            {
                Debug.Log("Socket error:" + e);
                m_Client = null;
                m_ClientStream = null;
                socketReady = false;
            }
        }


        /// <summary>
        /// Every 30 ms, checks the client. When it is null or NetworkUtils reports it disconnected,
        /// the loop raises the disconnect callback if a client existed and tries to connect again.
        /// A failed attempt leaves m_Client null, so the next pass retries.
        /// </summary>
        void ConnectMaintainLooper()
        {
            while (true)
            {
                if (m_Client == null || !NetworkUtils.IsTcpClientConnected(m_Client))
                {
                    if (m_Client != null && OnDisconnectFromServerThreaded != null)
                    {
                        try
                        {
                            OnDisconnectFromServerThreaded();
                        }
                        catch (Exception e)
                        {
                            Debug.Log("Exception: " + e);
                        }
                    }
                    setupSocket();
                }
                Thread.Sleep(30);
            }
        }

        /// <summary>
        /// Polls DataAvailable instead of blocking on Read, so the same thread can also send. Each
        /// pass reads at most 1024 bytes, so longer incoming data reaches the callback over several
        /// calls.
        /// </summary>
        void ServerMessageProcessLooper()
        {
            byte[] ReceiveBuffer = new byte[1024];
            while (true)
            {
                Thread.Sleep(30);
                try
                {
                    if (socketReady)
                    {
                        if (m_ClientStream.DataAvailable)
                        {
                            Int32 bytes = m_ClientStream.Read(ReceiveBuffer, 0, ReceiveBuffer.Length);
                            // Read returns 0 at end of stream, and that still produces a callback
                            // with an empty array.
                            if (bytes >= 0)
                            {
                                //server message receive
                                if (OnServerMessageThreaded != null)
                                {
                                    // A fresh copy is passed so the callback can keep it while the
                                    // receive buffer is reused.
                                    byte[] receivedBuffer = new byte[bytes];
                                    System.Buffer.BlockCopy(ReceiveBuffer, 0, receivedBuffer, 0, bytes);
                                    try
                                    {
                                        OnServerMessageThreaded(receivedBuffer);

                                    }
                                    catch (Exception e)
                                    {
                                        Debug.Log("Exception: " + e);
                                    }                                    
                                }
                            }
                        }

                        // process pending send posts
                        while (true)
                        {
                            byte[] sendBuffer;
                            // Only the dequeue is locked; the send runs outside the lock, so
                            // SendToServer never waits on a network write.
                            lock (m_PendingSendMessages)
                            {
                                if (m_PendingSendMessages.Count == 0) break;
                                sendBuffer = m_PendingSendMessages.Dequeue();
                            }
                            NetworkUtils.Send(m_ClientStream, sendBuffer);
                        }
                    }
                }
                catch (Exception se)
                {
                    Debug.Log("Exception:" + se);
                }
            }
        }

        private void closeSocket()
        {
            if (!socketReady) return;
            // m_ClientStream stays set, and socketReady being false keeps the message loop from
            // using it.
            m_Client.Close();
            m_Client = null;
            socketReady = false;
        }

    }
}
