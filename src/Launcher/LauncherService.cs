/*
 * Drives the launcher through one static status: Start compares the locally recorded version with
 * the fetched latest one, DownloadAndInstall runs only from NeedsUpdate and moves through
 * Downloading and Installing to ReadyToPlay, and PlayClientApp runs only from ReadyToPlay. Every
 * change goes through UpdateStatus, which raises StatusUpdated so the window can redraw.
 */
using System.Diagnostics;
using System.IO;

namespace PCLauncher.Launcher;

public static class LauncherService
{
    private static LauncherStatus s_status = new LauncherStatus.Initial();
    public static event Action<LauncherStatus>? StatusUpdated;

    public static LauncherStatus Status => s_status;

    public static void UpdateStatus(LauncherStatus value)
    {
        s_status = value;
        // Handlers run synchronously before UpdateStatus returns.
        StatusUpdated?.Invoke(value);
    }

    public static async Task Start()
    {
        UpdateStatus(new LauncherStatus.Initial());

        var maybeInstalledVersion = VersionHandler.GetLocalVersionFromFileOrNull();
        Log.Info($"Locally installed version: {maybeInstalledVersion}");
        UpdateStatus(new LauncherStatus.FetchingVersionInfo(maybeInstalledVersion));
        
        var latestVersion = await VersionHandler.FetchVersion();
        Log.Info($"Fetched online version (latest: {latestVersion})");
        
        // Ready needs a recorded version equal to the latest and an existing executable; a
        // matching version with a missing executable still yields NeedsUpdate.
        if (maybeInstalledVersion != null && maybeInstalledVersion == latestVersion &&
            File.Exists(Config.ExecutablePath))
        {
            await Task.Delay(TimeSpan.FromSeconds(2));
            UpdateStatus(new LauncherStatus.ReadyToPlay(maybeInstalledVersion));
        }
        else
        {
            UpdateStatus(new LauncherStatus.NeedsUpdate(maybeInstalledVersion, latestVersion));
        }
    }

    public static async Task DownloadAndInstall()
    {
        // Any other status, such as Initial after an error, makes this call a logged no-op.
        if (Status is LauncherStatus.NeedsUpdate state)
        {
            // Clearing the old install and leftover download first means extraction lands in an
            // empty build folder.
            InstallerHandler.RemoveInstalledClientApp();
            DownloadHandler.RemoveTemporaryDownloadedFiles();
            
            var newVersion = state.NewestOnlineVersion;
            
            UpdateStatus(new LauncherStatus.Downloading(0));
            // Each progress percentage becomes a Downloading status; the Downloading(0) just above
            // is what the window treats as the start of the transfer.
            await DownloadHandler.DownloadClientApp(newVersion, progress =>
            {
                UpdateStatus(new LauncherStatus.Downloading(progress));
            });
            
            UpdateStatus(new LauncherStatus.Installing());
            // Uses the same FileName as DownloadClientApp, so the installer finds the zip just
            // written.
            await InstallerHandler.RunInstaller(newVersion, DownloadHandler.FileName(newVersion));

            await Task.Delay(TimeSpan.FromSeconds(2));
            UpdateStatus(new LauncherStatus.ReadyToPlay(newVersion));
        }
        else
        {
            Log.Info($"Tried to start download, but {nameof(Status)} is {Status}. Ignoring.");
        }
    }

    public static void PlayClientApp()
    {
        // Clicks in any other status are silently ignored.
        if (Status is not LauncherStatus.ReadyToPlay)
            return;
        
        var processStartInfo = new ProcessStartInfo(Config.ExecutablePath);
        // Disposing the Process object releases only its handle; the started program keeps
        // running.
        using var process = new Process { StartInfo = processStartInfo };
        process.Start();
    }
}
