/*
 * Installs a downloaded client by extracting its zip into the build folder under the local app
 * path, deleting the download folder, then recording the installed version. The build folder also
 * holds Config.ExecutablePath, so deleting it uninstalls the client.
 */
using System.IO;
using System.IO.Compression;

namespace PCLauncher.Launcher;

public class InstallerHandler
{
    private static string ExtractPath => Path.Combine(Config.LocalAppPath, "build");

    public static async Task RunInstaller(Version localVersionAfterInstall, string downloadedFileName)
    {
        var downloadedFilePath = Path.Combine(DownloadHandler.DownloadPath, downloadedFileName);
        
        await Extract(downloadedFilePath);
        // Runs only after extraction succeeds; if Extract throws, the recorded version stays
        // unchanged.
        VersionHandler.SaveVersionToFile(localVersionAfterInstall);
    }

    public static void RemoveInstalledClientApp()
    {
        var pathToRemove = ExtractPath;

        if (!Directory.Exists(pathToRemove))
        {
            // Nothing to do, return.
            Console.WriteLine(pathToRemove);
            return;
        }

        Directory.Delete(pathToRemove, recursive: true);
    }

    private static async Task Extract(string downloadedFilePath)
    {
        // The check is case-sensitive, so a name ending in .ZIP is rejected.
        if(!downloadedFilePath.EndsWith(".zip"))
            throw new ArgumentException("Failed to install downloaded client. Only zip is supported. File name is: " + downloadedFilePath + ")", nameof(downloadedFilePath));
        
        await ExtractZipAsync(downloadedFilePath);
        DownloadHandler.RemoveTemporaryDownloadedFiles();
    }

    private static async Task ExtractZipAsync(string zipPath)
    {
        // Task.Run moves the blocking extraction off the calling thread.
        await Task.Run(() => ExtractZip(zipPath));
    }
    
    private static void ExtractZip(string zipPath)
    {
        if (!Directory.Exists(ExtractPath))
            Directory.CreateDirectory(ExtractPath);
        
        // Same-named files are replaced; DownloadAndInstall empties the build folder first, so no
        // stale files remain.
        ZipFile.ExtractToDirectory(zipPath, ExtractPath, overwriteFiles: true);
    }
}
