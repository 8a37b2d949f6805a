using System.Collections.Generic;
using UnityEngine;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.IO;

public class NetworkUtils {
    /// <summary>
    /// Determines whether this instance is tcp client connected the specified client.
    /// </summary>
    /// <returns><c>true</c> if this instance is tcp client connected the specified client; otherwise, <c>false</c>.</returns>
    /// <param name="client">Client.</param>
    public static bool IsTcpClientConnected(TcpClient client) {
        // A connection is assumed open unless the poll shows a closed socket.
        var connected = true;
        try {
            // Readable with zero bytes to peek means the peer closed the connection; peeking
            // leaves any real data in place for the stream read.
            if (client.Client.Poll(0, SelectMode.SelectRead)) {
                var buff = new byte[1];
                if (client.Client.Receive(buff, SocketFlags.Peek) == 0) {
                    connected = false;
                }
            }
        } catch (SocketException socketException) {
            Debug.Log("SocketException:" + socketException);
            connected = false;
        }

        return connected;
    }

    /// <summary>
    /// Returns false when a SocketException is raised; any other exception reaches the caller.
    /// </summary>
    public static bool Send(NetworkStream stream, byte[] buffer) {
        var isSuccess = false;
        try {
            stream.Write(buffer, 0, buffer.Length);
            stream.Flush();

            isSuccess = true;
        } catch (SocketException socketException) {
            Debug.Log("SocketException:" + socketException);
        } catch (IOException ioException) when (ioException.InnerException is SocketException) {
            Debug.Log("SocketException:" + ioException.InnerException);
        }

        return isSuccess;
    }

    public static List<IPAddress> GetLocalIPAddress() {
        // SOLVODEX_LAN_ADDRESS keeps the LAN link on one address of this machine (127.0.0.1 for a run or a test).
        var lanAddress = System.Environment.GetEnvironmentVariable("SOLVODEX_LAN_ADDRESS");
        if (lanAddress != null) {
            return new List<IPAddress> { IPAddress.Parse(lanAddress) };
        }
        if (!NetworkInterface.GetIsNetworkAvailable()) {
            // Null, not an empty list, when no network is available; callers must check both.
            return null;
        }

        // Resolves this host's own name, so the result depends on local DNS and hosts
        // configuration.
        var host = Dns.GetHostEntry(Dns.GetHostName());
        var IPList = new List<IPAddress>();
        foreach (var ip in host.AddressList) {
            //Only IPv4 addresses are collected.
            if (ip.AddressFamily == AddressFamily.InterNetwork) {
                IPList.Add(ip);
            }
        }

        return IPList;
    }
}
