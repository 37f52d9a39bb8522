using System;

namespace PCLauncher.Launcher
{
    /// <summary>
    /// Closed set of launcher states; each nested record carries only the data that state needs, so
    /// callers switch on the concrete type. Records give value equality, so two statuses with equal
    /// fields compare equal.
    /// </summary>
    public abstract record LauncherStatus
    {
        /// <summary>
        /// This is the state we are in when we start the launcher. The version files have not been
        /// downloaded yet, and we don't currently know if we have an up to date version.
        /// </summary>
        public record Initial : LauncherStatus;

        /// <summary>
        /// We are currently trying to fetch version info for the game. Most of the time, this step will
        /// be very fast, but it may take a second or two.
        /// </summary>
        /// <param name="MaybeInstalledVersion">The version we think is installed. If we are unable to read the local version file, this will be null.</param>
        public record FetchingVersionInfo(Version? MaybeInstalledVersion) : LauncherStatus;

        /// <summary>
        /// We actually have a local version file, but it is too old - we must download a new version.
        /// </summary>
        /// <param name="MaybeInstalledVersion">The version we think is installed. If we are unable to read the local version file, this will be null.</param>
        /// <param name="NewestOnlineVersion">The version that was found online.</param>
        public record NeedsUpdate(Version? MaybeInstalledVersion, Version NewestOnlineVersion) : LauncherStatus;

        /// <summary>
        /// We are currently downloading a newer version of the game.
        /// </summary>
        /// <param name="Progress">A fraction between 0 and 1 of how far along the download is.</param>
        public record Downloading(double Progress) : LauncherStatus;

        /// <summary>
        /// We have finished downloading a new version, and are unzipping it now.
        /// </summary>
        public record Installing : LauncherStatus;

        /// <summary>
        /// We are ready to play. Let's go!
        /// </summary>
        /// <param name="InstalledVersion">The version that we know is installed and ready to play.</param>
        public record ReadyToPlay(Version InstalledVersion) : LauncherStatus;

        /// <summary>
        /// Something went wrong while finding the latest version, downloading, or installing it.
        /// </summary>
        public record Error(Exception Exception) : LauncherStatus;
    }
}
