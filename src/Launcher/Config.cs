/*
 * Builds the launcher's disk paths under a per-user local application-data folder split by
 * environment context, and the server base address, which an environment variable can override.
 */
using System.IO;

namespace PCLauncher.Launcher;

public static class Config
{
    private const string EnvironmentContext = "prod";
    private const string ExecutableName = "Syvelio";
    public static string BaseUrlWithTrailingSlash =>
        Environment.GetEnvironmentVariable("PCLAUNCHER_BASE_URL") ?? "https://pclauncher.syvelio.dk/";

    public static readonly string LocalAppPath = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
        "pclauncher",
        EnvironmentContext
    );

    public static string ExecutablePath => Path.Combine(LocalAppPath, "build", $"{ExecutableName}.exe");
}
