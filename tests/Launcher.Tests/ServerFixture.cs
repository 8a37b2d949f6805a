using System;
using System.IO;
using System.Net;
using System.Net.Http;

// The stand-in server, started once for the test run on a free port before any test runs, with HttpClient pointed
// at it as a run's proxy variables would.
public static class ServerFixture
{
    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void StartWithTheTestRun()
    {
        // The launcher's data folder, where the device keeps its state across starts, is new for each test run.
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "launcher-tests-" + Guid.NewGuid().ToString("N")));
        EnsureStarted();
    }

    private static readonly object _lock = new object();
    private static StandInServer _server;

    public static string DataFolder
    {
        get { return Path.Combine(AppContext.BaseDirectory, "data", "server"); }
    }

    public static void EnsureStarted()
    {
        lock (_lock)
        {
            if (_server != null)
            {
                return;
            }
            _server = new StandInServer();
            string certFile = Environment.GetEnvironmentVariable("SSL_CERT_FILE");
            if (string.IsNullOrEmpty(certFile))
            {
                certFile = Path.Combine(Path.GetTempPath(), "standin-tests-ca.pem");
            }
            int port = _server.Start(DataFolder, 0, certFile);
            HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + port);
        }
    }
}
