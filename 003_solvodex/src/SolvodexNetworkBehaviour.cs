/*
 * Turns a scene object into one end of a LAN link, chosen by isServer. As server it starts a
 * NetworkServer, hooks its connect, disconnect and message events to logging handlers, and
 * broadcasts its address. As client it waits for the discovery listener to report a server
 * address, and only then builds a NetworkClient. Update maps key presses to short ASCII test
 * messages, and the handlers decode received bytes as ASCII and log them.
 */
using System.Net;
using System.Text;
using UnityEngine;

public class SolvodexNetworkBehaviour : MonoBehaviour {
    /// <summary>
    /// Read in Start to choose which objects get created, and again in every Update to choose the
    /// key bindings, so it has to be set before Start runs.
    /// </summary>
    public bool isServer = false;

    private SOLVODEX.NetworkServer m_Server;
    private SOLVODEX.NetworkClient m_Client;

    private SOLVODEX.NetworkLocalDiscovery m_AddressBroadcaster;
    private SOLVODEX.NetworkLocalDiscovery m_AddressListener;

    // Use this for initialization
    void Start() {
        if (isServer) {
            m_Server = new SOLVODEX.NetworkServer();
            m_Server.StartServer();

            m_Server.OnClientConnectedThreaded += ClientConnected;
            m_Server.OnClientDisconnectedThreaded += ClientDisconnected;
            m_Server.OnClientMessageThreaded += ClientMessage;

            m_AddressBroadcaster = new SOLVODEX.NetworkLocalDiscovery();
            m_AddressBroadcaster.StartBroadcast();
        } else {
            m_AddressListener = new SOLVODEX.NetworkLocalDiscovery();
            m_AddressListener.OnServerIPChanged += OnServerIPChanged;
            m_AddressListener.StartListening();
        }
    }

    /// <summary>
    /// The first reported address builds the client and wires all three events before StartClient.
    /// Every later report reuses that same client: it swaps in the new address and calls Reconnect
    /// instead of building another.
    /// </summary>
    private void OnServerIPChanged(IPAddress serverIP) {
        //address changed , create new client or connnect to new address
        if (m_Client == null) {
            //connect to server
            m_Client = new SOLVODEX.NetworkClient();

            m_Client.OnConnectToServerThreaded += ConnectedToServer;
            m_Client.OnDisconnectFromServerThreaded += DisconnectedFromServer;
            m_Client.OnServerMessageThreaded += ServerMessage;

            m_Client.ServerIPAddress = serverIP.ToString();

            m_Client.StartClient();
        } else {
            m_Client.ServerIPAddress = serverIP.ToString();
            m_Client.Reconnect();
        }
    }

    // Update is called once per frame
    void Update() {
        if (!isServer) {
            if (Input.GetKeyDown(KeyCode.A)) {
                var buffer = "a";
                var bytes = System.Text.Encoding.ASCII.GetBytes(buffer);
                // m_Client stays null until a server has been found, so a key pressed before that
                // sends nothing.
                if (m_Client != null) m_Client.SendToServer(bytes);
            } else if (Input.GetKeyDown(KeyCode.B)) {
                var buffer = "b";
                var bytes = System.Text.Encoding.ASCII.GetBytes(buffer);
                if (m_Client != null) m_Client.SendToServer(bytes);
            }
        } else {
            if (Input.GetKeyDown(KeyCode.C)) {
                // ConnectionCount is read under the server's lock, so it may still count a closed
                // client until the server's next polling pass removes it.
                Debug.Log("Connection Count = " + m_Server.ConnectionCount);
            } else if (Input.GetKeyDown(KeyCode.S)) {
                var buffer = "Hi, single man!";
                var bytes = System.Text.Encoding.ASCII.GetBytes(buffer);
                // Connection IDs start at 1 and go up by one per accepted client, so ID 1 is the
                // first client ever accepted; once that client is removed, this send is dropped
                // and only logged.
                m_Server.SendToClient(1, bytes);
            } else if (Input.GetKeyDown(KeyCode.A)) {
                var buffer = "Hi, all citizens!";
                var bytes = System.Text.Encoding.ASCII.GetBytes(buffer);
                m_Server.SendToAll(bytes);
            }
        }
    }

    /// <summary>
    /// Raises the client connected event.
    /// </summary>
    /// <param name="connId">Connection identifier.</param>
    void ClientConnected(int connId) {
        // Called on one of the server's listener threads, not on Unity's main thread.
        Debug.Log("client connected, id = " + connId);
    }

    /// <summary>
    /// Raises the client disconnected event.
    /// </summary>
    /// <param name="disconnId">Connection identifier.</param>
    void ClientDisconnected(int disconnId) {
        Debug.Log("client disconnected, id = " + disconnId);
    }

    /// <summary>
    /// Runs on the server's message thread; buffer holds the bytes of a single read of at most
    /// 1024, so one sent text can arrive split across calls or joined with the next.
    /// </summary>
    void ClientMessage(int clientID, byte[] buffer) {
        var msg = Encoding.ASCII.GetString(buffer);
        Debug.Log("Client: " + clientID + " send message: " + msg);
    }

    void ConnectedToServer() {
        Debug.Log("Client connect to server.");
    }

    void DisconnectedFromServer() {
        Debug.Log("Client disconnect from server.");
    }

    void ServerMessage(byte[] buffer) {
        var msg = Encoding.ASCII.GetString(buffer);
        Debug.Log("Got server message: " + msg);
    }
}
