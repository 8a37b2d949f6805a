/*
 * Runs a TCP server with one accept thread per local IPv4 address, all on the same port, plus one
 * message thread that polls every connected client. Accept threads give each client an increasing
 * integer ID and store it in m_ClientList under m_ClientLock. On each pass the message thread
 * copies that list, reads available data, drops clients whose socket reports closed, then drains
 * the outgoing queue filled by SendToClient and SendToAll. All three callbacks run on these
 * background threads, and any exception they throw is logged and swallowed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityEngine.Assertions;

namespace SOLVODEX {
    public class NetworkServer {
        public delegate void OnClientConnected(int connectId);
        public delegate void OnClientDisconnected(int disconnectId);
        public delegate void OnClientMessage(int connectId, byte[] buffer);

        /// <summary>
        /// Each field is checked for null just before it is raised, so leaving one unset simply
        /// skips that notification.
        /// </summary>
        public OnClientConnected OnClientConnectedThreaded;
        public OnClientDisconnected OnClientDisconnectedThreaded;
        public OnClientMessage OnClientMessageThreaded;

        /// <summary>
        /// One thread per address from NetworkUtils.GetLocalIPAddress; stays null when that returns
        /// null or an empty list.
        /// </summary>
        private Thread[] m_ConnectListenerThread;
        private Thread m_ClientMessageProcessThread;

        /// <summary>
        /// Starts at 0 and is incremented before use, so the first client gets 1 and the second
        /// gets 2; IDs are never handed out again after a client is removed.
        /// </summary>
        private int m_LastConnectionID;

        /// <summary>
        /// Shared by the accept threads, the message thread and public callers; every read or write
        /// of it in this class happens inside a lock on m_ClientLock.
        /// </summary>
        private Dictionary<int, TcpClient> m_ClientList = new Dictionary<int, TcpClient>();
        private object m_ClientLock = new object();

        private int m_port = 13000;

        /// <summary>
        /// Written by the caller's thread in SendToClient and drained by the message thread, both
        /// under a lock on the queue itself.
        /// </summary>
        private Queue<OutputMessage> m_PendingSendMessages = new Queue<OutputMessage>();

        /// <summary>
        /// The buffer is stored as given, not copied, so the caller's array is what gets written
        /// when the queue is drained.
        /// </summary>
        private struct OutputMessage {
            public int clientId;
            public byte[] buffer;
        }

        public NetworkServer() {
        }

        public int ServerPort {
            get { return m_port; }
            set { m_port = value; }
        }

        /// <summary>
        /// Start network server.
        /// </summary>
        public void StartServer() {
            // With no address, no listener starts but the message thread still does, so the server
            // runs and accepts nothing.
            var localIPList = NetworkUtils.GetLocalIPAddress();
            if (localIPList != null && localIPList.Count > 0) {
                m_ConnectListenerThread = new Thread[localIPList.Count];
                for (var i = 0; i < localIPList.Count; i++) {
                    m_ConnectListenerThread[i] = new Thread(ConnetListenerLooper);
                    m_ConnectListenerThread[i].IsBackground = true;
                    m_ConnectListenerThread[i].Name = "ConnectListenerThread#" + i;
                    // The address travels as a string and is parsed back to an IPAddress inside
                    // the looper.
                    m_ConnectListenerThread[i].Start(localIPList[i].ToString());
                }
            }

            //start client message process thread
            m_ClientMessageProcessThread = new Thread(ClientMessageProcessLooper);
            // Background threads end with the process instead of keeping it alive.
            m_ClientMessageProcessThread.IsBackground = true;
            m_ClientMessageProcessThread.Start();
        }

        /// <summary>
        /// Send  message to single client.
        /// </summary>
        /// <param name="clientId">Client identifier.</param>
        /// <param name="buffer">Buffer.</param>
        public void SendToClient(int clientId, byte[] buffer) {
            // Only queues the message; the write happens on the message thread within about one 30
            // ms pass. An unknown ID is detected only then, and is logged there.
            var outputMessage = new OutputMessage();
            outputMessage.clientId = clientId;
            outputMessage.buffer = buffer;

            lock (m_PendingSendMessages) {
                m_PendingSendMessages.Enqueue(outputMessage);
            }
        }

        /// <summary>
        /// Send message to all connected clients.
        /// </summary>
        /// <param name="buffer">Buffer.</param>
        public void SendToAll(byte[] buffer) {
            // The enumerator walks a copy of the client list taken under the lock, so the
            // dictionary can change between steps.
            List<KeyValuePair<int, TcpClient>> snapshot;
            lock (m_ClientLock) {
                snapshot = new List<KeyValuePair<int, TcpClient>>(m_ClientList);
            }
            // Queues one copy per client in the snapshot; a client accepted after the snapshot is
            // taken is not included.
            var etor = snapshot.GetEnumerator();

            var hasNext = false;
            lock (m_ClientLock) {
                hasNext = etor.MoveNext();
            }

            while (hasNext) {
                SendToClient(etor.Current.Key, buffer);

                lock (m_ClientLock) {
                    hasNext = etor.MoveNext();
                }
            }
        }

        /// <summary>
        /// Connect listenter looper.
        /// </summary>
        /// <param name="parameter">local server address</param>
        private void ConnetListenerLooper(System.Object parameter) {
            var localServerAddr = parameter as string;
            var localAddr = IPAddress.Parse(localServerAddr);
            TcpListener server = null;
            try {
                // Every listener binds the same m_port on its own address; if binding fails, the
                // SocketException is caught below and only this listener thread ends.
                var localEndPoint = new IPEndPoint(localAddr, m_port);
                server = new TcpListener(localEndPoint);
                server.Start();

                while (true) {
                    Debug.Log("Waiting for a connection... ");
                    // Blocks until a client connects, so this loop runs once per accepted
                    // connection.
                    var client = server.AcceptTcpClient();
                    if (client != null) {
                        //new client connected.
                        Debug.Log("New client connected!");

                        var connectionID = 0;
                        // Incrementing and inserting under one lock keeps two accept threads from
                        // taking the same ID.
                        lock (m_ClientLock) {
                            m_LastConnectionID++;
                            connectionID = m_LastConnectionID;
                            m_ClientList.Add(m_LastConnectionID, client);
                        }

                        // Raised after the client is already in m_ClientList, so a handler can
                        // queue a send to connectionID straight away.
                        if (OnClientConnectedThreaded != null) {
                            try {
                                OnClientConnectedThreaded(connectionID);
                            } catch (System.Exception e) {
                                Debug.Log("Exception: " + e);
                            }
                        }
                    }

                    
                }
            } catch (SocketException socketException) {
                Debug.Log("SocketException:" + socketException);
            } finally {
                server.Stop();
            }
        }

        /// <summary>
        /// Client message process looper.
        /// </summary>
        private void ClientMessageProcessLooper() {
            //read buffer, should use buffer copy
            var readBuffer = new byte[1024];
            // Reused on every pass and cleared at the start of each one.
            var removeClientList = new List<int>();
            while (true) {
                List<KeyValuePair<int, TcpClient>> snapshot;
                lock (m_ClientLock) {
                    // Working from a copy keeps the lock free during reads and callbacks; clients
                    // accepted meanwhile are picked up on the next pass.
                    snapshot = new List<KeyValuePair<int, TcpClient>>(m_ClientList);
                }
                var etor = snapshot.GetEnumerator();
                removeClientList.Clear();

                var hasNext = false;
                lock (m_ClientLock) {
                    hasNext = etor.MoveNext();
                }

                while (hasNext) {
                    try {
                        var client = etor.Current.Value;

                        // Polls with zero timeout; a socket that is readable but peeks 0 bytes
                        // counts as closed by the peer.
                        if (NetworkUtils.IsTcpClientConnected(client)) {
                            //check client income 
                            var stream = client.GetStream();
                            // Reading only when data is waiting keeps Read from blocking, so one
                            // idle client cannot stall the others.
                            if (stream.DataAvailable) {
                                //new message comming
                                var bytesCount = stream.Read(readBuffer, 0, readBuffer.Length);

                                if (bytesCount >= 0 && OnClientMessageThreaded != null) {
                                    // Copies exactly the bytes read so the handler owns its array
                                    // while readBuffer is reused; for example, 5 bytes read yields
                                    // a 5-byte array, and 3000 bytes pending arrive over three
                                    // passes.
                                    var finalBuffer = new byte[bytesCount];
                                    System.Buffer.BlockCopy(readBuffer, 0, finalBuffer, 0, bytesCount);

                                    try {
                                        OnClientMessageThreaded(etor.Current.Key, finalBuffer);
                                    } catch (System.Exception e) {
                                        Debug.Log("Exception: " + e);
                                    }
                                }
                            }


                        } else {
                            //remove client from dict
                            removeClientList.Add(etor.Current.Key);
                        }
                    } catch (SocketException socketException) {
                        // A read error is logged and the walk moves on; the client stays listed
                        // unless a later pass finds it closed.
                        Debug.Log("SocketException:" + socketException);
                    } catch (System.IO.IOException ioException) {
                        Debug.Log("IOException:" + ioException);
                    }

                    lock (m_ClientLock) {
                        hasNext = etor.MoveNext();
                    }
                }

                //remove disconnect client from list
                foreach (var key in removeClientList) {
                    // Removal happens after the walk, and each disconnect event is raised after
                    // its client is removed, so ConnectionCount already excludes it.
                    lock (m_ClientLock) {
                        m_ClientList.Remove(key);
                    }

                    if (OnClientDisconnectedThreaded != null) {
                        try {
                            OnClientDisconnectedThreaded(key);
                        } catch (System.Exception e) {
                            Debug.Log("Exception: " + e);
                        }
                    }
                }

                //check for pending output message
                while (true) {
                    OutputMessage message;
                    // The lock is held only to dequeue; sending happens outside it, so
                    // SendToClient callers are never held up by a network write.
                    lock (m_PendingSendMessages) {
                        if (m_PendingSendMessages.Count == 0) {
                            break;
                        }
                        message = m_PendingSendMessages.Dequeue();
                    }
                    SendToClientThreaded(message.clientId, message.buffer);
                }

                //sleep 30 ms, no need process message frequently
                Thread.Sleep(30);
            }
        }

        /// <summary>
        /// A missing ID makes the dictionary indexer throw inside the lock; that is logged and
        /// nothing is sent. The result of NetworkUtils.Send is not checked here.
        /// </summary>
        private void SendToClientThreaded(int clientId, byte[] buffer) {
            TcpClient client = null;
            NetworkStream stream = null;

            lock (m_ClientLock) {
                try {
                    client = m_ClientList[clientId];
                } catch (System.Exception e) {
                    Debug.Log("Exception: " + e);
                }
            }


            if (client != null && client.Connected) {
                stream = client.GetStream();
                NetworkUtils.Send(stream, buffer);
            }
        }

        /// <summary>
        /// Connection count.
        /// </summary>
        /// <value>The connection count.</value>
        public int ConnectionCount {
            get {
                var count = 0;
                lock (m_ClientLock) {
                    count = m_ClientList.Count;
                }

                return count;
            }
        }
    }
}
