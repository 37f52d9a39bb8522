/*
 * Runs the static LauncherService end to end against the HTTP server that the UpdateServer fixture
 * starts, checking the statuses it publishes and the files it leaves in the build folder. The
 * constructor deletes Config.LocalAppPath before subscribing to StatusUpdated, so each test starts
 * with nothing installed. Dispose unsubscribes, so the statuses recorded belong to one test. Tests
 * that need an installed client call Install, which runs Start before DownloadAndInstall because
 * DownloadAndInstall does nothing from a state such as ReadyToPlay.
 */
using PCLauncher.Launcher;

namespace PCLauncher.Tests;

/// <summary>Drives LauncherService as MainWindow does, against the update-server stand-in.</summary>
public class LauncherServiceTests : IClassFixture<UpdateServer>, IDisposable
{
    private readonly UpdateServer _server;
    /// <summary>
    /// Collects every status raised through StatusUpdated in order; tests clear it after setup so
    /// assertions see only the call under test.
    /// </summary>
    private readonly List<LauncherStatus> _seen = [];
    /// <summary>
    /// The build folder is the folder that holds the client executable, and version.txt beside the
    /// executable records the installed version.
    /// </summary>
    private static string BuildPath => Path.GetDirectoryName(Config.ExecutablePath)!;
    private static string VersionFilePath => Path.Combine(BuildPath, "version.txt");

    public LauncherServiceTests(UpdateServer server)
    {
        _server = server;
        // Wiping the whole local app folder keeps an install left by an earlier test out of this
        // one.
        if (Directory.Exists(Config.LocalAppPath))
            Directory.Delete(Config.LocalAppPath, recursive: true);
        // Dispose removes _seen.Add again, which works because delegates with the same target and
        // method are equal.
        LauncherService.StatusUpdated += _seen.Add;
    }

    public void Dispose() => LauncherService.StatusUpdated -= _seen.Add;

    private async Task Install()
    {
        await LauncherService.Start();
        await LauncherService.DownloadAndInstall();
    }

    [Fact]
    public async Task Start_WithNothingInstalled_OffersTheServedVersion()
    {
        await LauncherService.Start();

        Assert.Equal(new LauncherStatus.NeedsUpdate(null, _server.ServedVersion), LauncherService.Status);
    }

    [Fact]
    public async Task DownloadAndInstall_FromNeedsUpdate_ReportsProgressAndInstalls()
    {
        await LauncherService.Start();
        _seen.Clear();

        await LauncherService.DownloadAndInstall();

        // The first event must be Downloading(0), and the rest of the Downloading run is the
        // progress. For example, events 0, 40, 100 give a progress list of [40, 100].
        Assert.Equal(new LauncherStatus.Downloading(0), _seen[0]);
        var progress = _seen.Skip(1).TakeWhile(s => s is LauncherStatus.Downloading)
            .Select(s => ((LauncherStatus.Downloading)s).Progress).ToList();
        Assert.NotEmpty(progress);
        // Comparing the list with its sorted copy checks that progress never goes backwards.
        Assert.Equal(progress.Order(), progress);
        Assert.Equal(100, progress[^1]);
        // After the progress run, exactly Installing and then ReadyToPlay must follow.
        Assert.Equal(
            [new LauncherStatus.Installing(), new LauncherStatus.ReadyToPlay(_server.ServedVersion)],
            _seen.Skip(1 + progress.Count));
        Assert.True(File.Exists(Config.ExecutablePath));
        Assert.Equal(_server.ServedVersion, new Launcher.Version(File.ReadAllText(VersionFilePath)));
    }

    [Fact]
    public async Task DownloadAndInstall_InAnotherState_ChangesNothing()
    {
        var ready = new LauncherStatus.ReadyToPlay(_server.ServedVersion);
        // Setting the status directly skips Start, so no build folder exists, and the final
        // BuildPath check shows nothing was downloaded.
        LauncherService.UpdateStatus(ready);
        // Cleared after UpdateStatus so only events from DownloadAndInstall are counted.
        _seen.Clear();

        await LauncherService.DownloadAndInstall();

        Assert.Empty(_seen);
        Assert.Equal(ready, LauncherService.Status);
        Assert.False(Directory.Exists(BuildPath));
    }

    [Fact]
    public async Task Start_WhenTheServerAnswers404_Throws()
    {
        // A path the server lacks makes requests answer 404, which surfaces as ArgumentException;
        // finally restores the fixture's URL because later tests read the same environment
        // variable.
        Environment.SetEnvironmentVariable("PCLAUNCHER_BASE_URL", _server.BaseUrl + "missing/");
        try
        {
            await Assert.ThrowsAsync<ArgumentException>(LauncherService.Start);
        }
        finally
        {
            Environment.SetEnvironmentVariable("PCLAUNCHER_BASE_URL", _server.BaseUrl);
        }
    }

    [Fact]
    public async Task Start_AfterInstall_IsReadyToPlayUnlessTheInstalledVersionIsOlder()
    {
        await Install();

        await LauncherService.Start();
        Assert.Equal(new LauncherStatus.ReadyToPlay(_server.ServedVersion), LauncherService.Status);

        // An older but well-formed version makes Start offer an update from 0.9.0 to the served
        // version.
        File.WriteAllText(VersionFilePath, "0.9.0");
        await LauncherService.Start();
        Assert.Equal(new LauncherStatus.NeedsUpdate(new Launcher.Version("0.9.0"), _server.ServedVersion),
            LauncherService.Status);
    }

    [Fact]
    public async Task Start_WithADamagedVersionFile_TreatsTheClientAsNotInstalled()
    {
        Directory.CreateDirectory(BuildPath);
        // "1.0" has only two parts, which Version rejects, so Start reports no installed version
        // instead of failing.
        File.WriteAllText(VersionFilePath, "1.0");

        await LauncherService.Start();

        Assert.Equal(new LauncherStatus.NeedsUpdate(null, _server.ServedVersion), LauncherService.Status);
    }

    [Fact]
    public async Task PlayClientApp_StartsTheInstalledClientOnlyWhenReadyToPlay()
    {
        await Install();
        // The test expects the installed client to create this file when it runs, so the file's
        // presence shows a launch happened.
        var ranFile = Path.Combine(BuildPath, "client-ran.txt");

        LauncherService.UpdateStatus(new LauncherStatus.Initial());
        LauncherService.PlayClientApp();
        // The one-second wait gives a wrongly started client time to write the file before the
        // test asserts that it is absent.
        await Task.Delay(TimeSpan.FromSeconds(1));
        Assert.False(File.Exists(ranFile));

        LauncherService.UpdateStatus(new LauncherStatus.ReadyToPlay(_server.ServedVersion));
        LauncherService.PlayClientApp();
        // Polls every 100 ms, 50 times at most (about five seconds), and stops as soon as the file
        // appears.
        for (var i = 0; i < 50 && !File.Exists(ranFile); i++)
            await Task.Delay(100);
        Assert.True(File.Exists(ranFile));
    }

    [Fact]
    public async Task Uninstall_ThenStart_OffersTheServedVersionAgain()
    {
        // Removing before anything is installed must not throw.
        InstallerHandler.RemoveInstalledClientApp(); // nothing installed yet: harmless
        await Install();

        InstallerHandler.RemoveInstalledClientApp();
        await LauncherService.Start();

        Assert.False(File.Exists(Config.ExecutablePath));
        Assert.Equal(new LauncherStatus.NeedsUpdate(null, _server.ServedVersion), LauncherService.Status);
    }

    [Fact]
    public void Log_AppendsLinesToLauncherLogInLocalAppData()
    {
        // The fixture sets XDG_DATA_HOME to DataHome, so local application data, and with it the
        // log, resolves under that folder.
        var logFile = Path.Combine(_server.DataHome, "pclauncher", "launcher.log");

        Log.Info("Startup: MainWindow rendered. Starting.");
        Log.Exception(new InvalidOperationException("download failed"));

        var text = File.ReadAllText(logFile);
        // Info lines carry an "Info: " prefix and every line ends with \n; an exception's text
        // includes its full type name and message.
        Assert.Contains("Info: Startup: MainWindow rendered. Starting.\n", text);
        Assert.Contains("System.InvalidOperationException: download failed\n", text);
    }
}
