/*
 * Test fixture that points local application data at a new temporary folder and serves
 * stubs/update-server with python3's http.server on a free loopback port. The constructor
 * publishes BaseUrl through PCLAUNCHER_BASE_URL only after the server accepts connections. Dispose
 * kills the server and deletes the folder.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;

namespace PCLauncher.Tests;

/// <summary>
/// Points LocalApplicationData at a temporary folder and serves stubs/update-server on a free
/// loopback port with Python's static file server, as the README does by hand.
/// </summary>
public sealed class UpdateServer : IDisposable
{
    private readonly Process _server;

    public string DataHome { get; } = Path.Combine(Path.GetTempPath(), $"pclauncher-tests-{Guid.NewGuid():N}");
    public string BaseUrl { get; }
    public Launcher.Version ServedVersion { get; }

    public UpdateServer()
    {
        Directory.CreateDirectory(DataHome);
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataHome);

        var root = new DirectoryInfo(AppContext.BaseDirectory);
        // Walks up from the test output folder until a parent contains stubs; if none does, Parent
        // becomes null and the loop throws.
        while (!Directory.Exists(Path.Combine(root.FullName, "stubs")))
            root = root.Parent!;
        var served = Path.Combine(root.FullName, "stubs", "update-server");
        ServedVersion = new Launcher.Version(File.ReadAllText(Path.Combine(served, "version")));

        // Port 0 makes the OS pick a free port, which is read back and released so python3 can
        // bind it.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();

        _server = Process.Start(new ProcessStartInfo("python3",
            ["-m", "http.server", $"{port}", "--bind", "127.0.0.1", "--directory", served])
        {
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        })!;
        // Reading the redirected output keeps full pipes from blocking the server.
        _server.BeginOutputReadLine();
        _server.BeginErrorReadLine();

        // Retries every 100 ms; after 100 failures the filter is false and the SocketException
        // escapes.
        for (var attempt = 0; ; attempt++)
        {
            try
            {
                using var client = new TcpClient("127.0.0.1", port);
                break;
            }
            catch (SocketException) when (attempt < 100)
            {
                Thread.Sleep(100);
            }
        }

        BaseUrl = $"http://127.0.0.1:{port}/";
        Environment.SetEnvironmentVariable("PCLAUNCHER_BASE_URL", BaseUrl);
    }

    public void Dispose()
    {
        _server.Kill();
        _server.WaitForExit();
        Directory.Delete(DataHome, recursive: true);
    }
}
