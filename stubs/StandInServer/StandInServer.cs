// Stand-in for the launcher's content, store and sign-in servers: a plain HTTP proxy on 127.0.0.1 that answers every
// request from a data folder (the file at <data>/<URL path>, whatever the host; 404 where there is none); not the real servers.
// https arrives as CONNECT; the tunnel speaks TLS as the host with a certificate signed by a CA made at start.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;

public class StandInServer
{
    private string _dataFolder;
    private TcpListener _listener;
    private X509Certificate2 _ca;
    private RSA _leafKey;
    private readonly Dictionary<string, X509Certificate2> _leaves = new Dictionary<string, X509Certificate2>();
    private readonly List<TcpClient> _clients = new List<TcpClient>();

    public int Start(string dataFolder, int port, string certFile)
    {
        _dataFolder = Path.GetFullPath(dataFolder);
        MakeCa();
        if (certFile != null)
        {
            File.WriteAllText(certFile, _ca.ExportCertificatePem() + "\n");
        }
        _listener = new TcpListener(IPAddress.Loopback, port);
        _listener.Start();
        new Thread(AcceptLoop) { IsBackground = true }.Start();
        return ((IPEndPoint)_listener.LocalEndpoint).Port;
    }

    public void Stop()
    {
        _listener.Stop();
        lock (_clients)
        {
            foreach (TcpClient client in _clients)
            {
                client.Close();
            }
            _clients.Clear();
        }
    }

    private void AcceptLoop()
    {
        while (true)
        {
            TcpClient client;
            try
            {
                client = _listener.AcceptTcpClient();
            }
            catch (Exception)
            {
                return;
            }
            lock (_clients)
            {
                _clients.Add(client);
            }
            new Thread(() => Serve(client)) { IsBackground = true }.Start();
        }
    }

    private void Serve(TcpClient client)
    {
        try
        {
            Stream stream = client.GetStream();
            string scheme = "http";
            string tunnelHost = null;
            while (true)
            {
                string requestLine = ReadLine(stream);
                if (string.IsNullOrEmpty(requestLine))
                {
                    return;
                }
                Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                string line;
                while (!string.IsNullOrEmpty(line = ReadLine(stream)))
                {
                    int colon = line.IndexOf(':');
                    if (colon > 0)
                    {
                        headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                    }
                }

                string[] parts = requestLine.Split(' ');
                string method = parts[0];
                string target = parts.Length > 1 ? parts[1] : "/";
                if (method == "CONNECT")
                {
                    tunnelHost = target.Split(':')[0];
                    Write(stream, "HTTP/1.1 200 Connection Established\r\n\r\n");
                    SslStream tls = new SslStream(stream);
                    tls.AuthenticateAsServer(LeafFor(tunnelHost), false, false);
                    stream = tls;
                    scheme = "https";
                    continue;
                }

                string path;
                string query;
                string shown;
                if (target.StartsWith("/"))
                {
                    string host = tunnelHost;
                    if (host == null && !headers.TryGetValue("Host", out host))
                    {
                        host = "localhost";
                    }
                    path = target.Split('?')[0];
                    query = target.Contains("?") ? target.Substring(target.IndexOf('?') + 1) : "";
                    shown = method + " " + scheme + "://" + host + target;
                }
                else
                {
                    path = new Uri(target).AbsolutePath;
                    query = new Uri(target).Query.TrimStart('?');
                    shown = method + " " + target;
                }

                if (method != "GET" && method != "HEAD")
                {
                    Write(stream, "HTTP/1.1 405 Method Not Allowed\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                    Console.WriteLine(shown + " -> 405");
                    return;
                }

                string connection;
                bool close = (headers.TryGetValue("Connection", out connection) && connection.Equals("close", StringComparison.OrdinalIgnoreCase))
                    || (parts.Length > 2 && parts[2] == "HTTP/1.0");
                Answer(stream, method, Uri.UnescapeDataString(path), query, headers, shown);
                if (close)
                {
                    return;
                }
            }
        }
        catch (Exception)
        {
            // the client went away or the TLS handshake failed: the connection ends
        }
        finally
        {
            lock (_clients)
            {
                _clients.Remove(client);
            }
            client.Close();
        }
    }

    // The reply for a path is the file of that path; where one query of a path has a reply of its own, it is the
    // file "<path>@<query>".
    private void Answer(Stream stream, string method, string path, string query, Dictionary<string, string> headers, string shown)
    {
        string file = Path.Combine(_dataFolder, path.TrimStart('/'));
        if (query.Length > 0 && File.Exists(file + "@" + query))
        {
            file = file + "@" + query;
        }
        if (!File.Exists(file))
        {
            Write(stream, "HTTP/1.1 404 Not Found\r\nContent-Length: 0\r\n\r\n");
            Console.WriteLine(shown + " -> 404");
            return;
        }

        using (FileStream content = File.OpenRead(file))
        {
            long length = content.Length;
            long first = 0;
            long last = length - 1;
            string status = "200 OK";
            string extra = "";
            string range;
            if (headers.TryGetValue("Range", out range) && range.StartsWith("bytes="))
            {
                string[] bounds = range.Substring(6).Split('-');
                first = long.Parse(bounds[0]);
                if (bounds[1].Length > 0)
                {
                    last = Math.Min(long.Parse(bounds[1]), length - 1);
                }
                if (first >= length)
                {
                    Write(stream, "HTTP/1.1 416 Range Not Satisfiable\r\nContent-Range: bytes */" + length + "\r\nContent-Length: 0\r\n\r\n");
                    Console.WriteLine(shown + " -> 416");
                    return;
                }
                status = "206 Partial Content";
                extra = "Content-Range: bytes " + first + "-" + last + "/" + length + "\r\n";
            }
            long count = last - first + 1;
            Write(stream, "HTTP/1.1 " + status + "\r\nContent-Type: " + ContentType(file) + "\r\nContent-Length: " + count + "\r\n"
                + extra + "\r\n");
            if (method == "GET")
            {
                content.Seek(first, SeekOrigin.Begin);
                byte[] buffer = new byte[81920];
                long left = count;
                int read;
                while (left > 0 && (read = content.Read(buffer, 0, (int)Math.Min(buffer.Length, left))) > 0)
                {
                    stream.Write(buffer, 0, read);
                    left -= read;
                }
            }
            stream.Flush();
            Console.WriteLine(shown + " -> " + status.Substring(0, 3) + " " + count);
        }
    }

    private static string ContentType(string file)
    {
        switch (Path.GetExtension(file).ToLowerInvariant())
        {
            case "": return "application/json";
            case ".json": return "application/json";
            case ".txt": return "text/plain";
            case ".png": return "image/png";
            case ".jpg": return "image/jpeg";
            case ".m3u8": return "application/vnd.apple.mpegurl";
            case ".ts": return "video/mp2t";
            case ".mp4": return "video/mp4";
            case ".apk": return "application/vnd.android.package-archive";
            default: return "application/octet-stream";
        }
    }

    private static string ReadLine(Stream stream)
    {
        StringBuilder line = new StringBuilder();
        int b;
        while ((b = stream.ReadByte()) >= 0)
        {
            if (b == '\n')
            {
                return line.ToString().TrimEnd('\r');
            }
            line.Append((char)b);
        }
        return line.Length > 0 ? line.ToString() : null;
    }

    private static void Write(Stream stream, string text)
    {
        byte[] bytes = Encoding.ASCII.GetBytes(text);
        stream.Write(bytes, 0, bytes.Length);
        stream.Flush();
    }

    private void MakeCa()
    {
        RSA caKey = RSA.Create(2048);
        CertificateRequest request = new CertificateRequest("CN=Stand-in server CA", caKey, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
        request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign | X509KeyUsageFlags.CrlSign, true));
        request.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(request.PublicKey, false));
        _ca = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(2));
        _leafKey = RSA.Create(2048);
    }

    private X509Certificate2 LeafFor(string host)
    {
        lock (_leaves)
        {
            X509Certificate2 leaf;
            if (_leaves.TryGetValue(host, out leaf))
            {
                return leaf;
            }
            CertificateRequest request = new CertificateRequest("CN=" + host, _leafKey, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            SubjectAlternativeNameBuilder names = new SubjectAlternativeNameBuilder();
            names.AddDnsName(host);
            request.CertificateExtensions.Add(names.Build());
            request.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, false));
            request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment, true));
            request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
            request.CertificateExtensions.Add(X509AuthorityKeyIdentifierExtension.CreateFromCertificate(_ca, true, false));
            byte[] serial = new byte[8];
            RandomNumberGenerator.Fill(serial);
            serial[0] &= 0x7f;
            using (X509Certificate2 signed = request.Create(_ca, DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1), serial))
            {
                leaf = signed.CopyWithPrivateKey(_leafKey);
            }
            _leaves[host] = leaf;
            return leaf;
        }
    }
}
