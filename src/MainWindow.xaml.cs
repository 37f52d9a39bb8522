/*
 * Window code that routes every LauncherStatus change to StatusChanged, which switches panels and
 * texts, while button handlers call into LauncherService and InstallerHandler. Startup begins once
 * content is rendered. Any exception from the service becomes an Error status, which logs it,
 * shows the error dialog and resets the status to Initial. Uninstall and error retry both rerun
 * Start, so the window returns to a status derived from disk and server.
 */
using System.Diagnostics;
using System.Windows;
using PCLauncher.Launcher;

namespace PCLauncher;

public partial class MainWindow : Window
{
    public MainWindow()
    {
        InitializeComponent();
        LauncherService.StatusUpdated += StatusChanged;
    }

    /// <summary>
    /// An async void method has no task to carry exceptions to its caller, so failures are caught
    /// here and turned into an Error status.
    /// </summary>
    private static async void Start()
    {
        try
        {
            await LauncherService.Start();
        }
        catch (Exception e)
        {
            LauncherService.UpdateStatus(new LauncherStatus.Error(e));
        }
    }

    private void StatusChanged(LauncherStatus status)
    {
        // Uninstall is offered only when something is installed: ReadyToPlay, or NeedsUpdate with
        // a recorded local version; UninstallConfirmationButton_OnClick applies the same rule.
        var canUninstall = status is LauncherStatus.ReadyToPlay ||
                           status is LauncherStatus.NeedsUpdate { MaybeInstalledVersion: not null };
        UninstallButton.Visibility = canUninstall ? Visibility.Visible : Visibility.Hidden;

        switch (status)
        {
            case LauncherStatus.NeedsUpdate needsUpdate:
                CurrentVersion.Text = needsUpdate.MaybeInstalledVersion is { } installedVersion
                    ? $"Version {installedVersion}"
                    : "Not Installed";
                NewVersion.Text = $"Version {needsUpdate.NewestOnlineVersion} is available.\nPlease Update.";
                EnableNewVersionPanel();
                break;
            // DownloadAndInstall sends Downloading(0) once before the transfer, and this case
            // switches panels; later callbacks follow a read of at least one byte, so their
            // progress is above 0 and they fall to the next case.
            case LauncherStatus.Downloading { Progress: 0d }:
                UpdateButton.Visibility = Visibility.Hidden;
                ProgressPanel.Visibility = Visibility.Visible;
                ProgressStatus.Text = "Downloading...";
                break;
            case LauncherStatus.Downloading downloading:
                SetDownloadProgress(downloading.Progress);
                break;
            case LauncherStatus.Installing:
                ProgressStatus.Text = "Installing...";
                break;
            case LauncherStatus.ReadyToPlay readyToPlay:
                CurrentVersion.Text = $"Version {readyToPlay.InstalledVersion}";
                EnablePlayPanel();
                break;
            // The error is shown once, then the status becomes Initial, so Update and Play clicks
            // are ignored until Start runs again.
            case LauncherStatus.Error error:
                Log.Exception(error.Exception);
                ErrorText.Text = error.Exception.Message;
                ToggleErrorDialogVisibility(true);
                // This nested call re-enters StatusChanged with Initial, which matches no case and
                // hides the uninstall button.
                LauncherService.UpdateStatus(new LauncherStatus.Initial());
                break;
        }
    }

    private void MainWindow_OnContentRendered(object sender, EventArgs e)
    {
        Log.Info("Startup: MainWindow rendered. Starting.");
        // Not awaited; Start handles its own failures.
        Start();
    }

    private void Play_OnClick(object sender, RoutedEventArgs e)
    {
        try
        {
            LauncherService.PlayClientApp();
        }
        catch (Exception exception)
        {
            LauncherService.UpdateStatus(new LauncherStatus.Error(exception));
        }
    }

    private void UninstallButton_OnClick(object sender, RoutedEventArgs e)
    {
        try
        {
            ToggleUninstallConfirmationVisibility(false);
            InstallerHandler.RemoveInstalledClientApp();
            // With the build folder gone the executable is missing, so Start reports NeedsUpdate
            // unless it fails.
            Start();
        }
        catch (Exception exception)
        {
            LauncherService.UpdateStatus(new LauncherStatus.Error(exception));
        }
    }

    public void HideLauncherWindow()
    {
        LauncherVisual.Visibility = Visibility.Hidden;
    }

    private void SetDownloadProgress(double percentage)
    {
        // Maps 0 to 100 linearly onto a width of 0 to 312; 50 gives 156, and the label shows
        // 50.00%.
        ProgressFill.Width = percentage / 100 * 312;
        ProgressPercentage.Text = $"{percentage:F2}%";
    }

    /// <summary>
    /// Same reason as in Start: exceptions from this async void handler are caught and turned into
    /// an Error status.
    /// </summary>
    private async void Update_OnClick(object sender, RoutedEventArgs e)
    {
        try
        {
            await LauncherService.DownloadAndInstall();
        }
        catch (Exception exception)
        {
            LauncherService.UpdateStatus(new LauncherStatus.Error(exception));
        }
    }

    private void EnablePlayPanel()
    {
        PlayPanel.Visibility = Visibility.Visible;
        ProgressPanel.Visibility = Visibility.Hidden;
        NewVersionPanel.Visibility = Visibility.Hidden;
    }

    private void EnableNewVersionPanel()
    {
        PlayPanel.Visibility = Visibility.Hidden;
        NewVersionPanel.Visibility = Visibility.Visible;
        ProgressPanel.Visibility = Visibility.Hidden;
        UpdateButton.Visibility = Visibility.Visible;
        // Resets the bar so a previous download's fill is not shown.
        SetDownloadProgress(0);
    }

    private void UninstallConfirmationButton_OnClick(object sender, RoutedEventArgs e)
    {
        // This handler only opens the confirmation; UninstallButton_OnClick performs the removal
        // and closes it.
        if (LauncherService.Status is not (LauncherStatus.ReadyToPlay or LauncherStatus.NeedsUpdate { MaybeInstalledVersion: not null }))
        {
            Log.Info($"Uninstall clicked, but the status was {LauncherService.Status}. Ignoring");
            return;
        }

        ToggleUninstallConfirmationVisibility(true);
    }

    private void CancelUninstallButton_OnClick(object sender, RoutedEventArgs e)
    {
        ToggleUninstallConfirmationVisibility(false);
    }

    private void ToggleUninstallConfirmationVisibility(bool show)
    {
        UninstallConfirmation.Visibility = show ? Visibility.Visible : Visibility.Hidden;
        // The confirmation and the error dialog each replace the main visual; closing either
        // brings it back.
        LauncherVisual.Visibility = show ? Visibility.Hidden : Visibility.Visible;
    }

    private void ToggleErrorDialogVisibility(bool show)
    {
        ErrorDialog.Visibility = show ? Visibility.Visible : Visibility.Hidden;
        LauncherVisual.Visibility = show ? Visibility.Hidden : Visibility.Visible;
    }

    private void QuitButton_OnClick(object sender, RoutedEventArgs e)
    {
        Application.Current.Shutdown();
    }

    private void ReleaseNotesButton_OnClick(object sender, RoutedEventArgs e)
    {
        Process.Start(new ProcessStartInfo("https://www.syvelio.dk/changelog") { UseShellExecute = true });
    }

    private void ErrorRetryButton_OnClick(object sender, RoutedEventArgs e)
    {
        // The dialog is hidden first so the panels set by the new statuses are visible.
        ToggleErrorDialogVisibility(false);
        Log.Info("Error dialog: Selected retry.");
        Start();
    }
}
