/*
 * Reads the newest game version from the server and keeps the installed version in a version.txt
 * file inside the build folder under the local app path. When the local file's contents do not
 * parse, reading it yields null instead of throwing, so a caller can treat a damaged file like a
 * missing one.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace PCLauncher.Launcher
{
    public static class VersionHandler
    {
        private static string OnlineVersionUrl => $"{Config.BaseUrlWithTrailingSlash}version";
        private static readonly string ExtractPath = Path.Combine(Config.LocalAppPath, "build");
        private static readonly string LocalVersionPath = Path.Combine(ExtractPath, "version.txt");

        public static async Task<Version> FetchVersion()
        {
            using HttpClient client = new HttpClient();

            // The endpoint is the configured base URL with "version" appended, and the whole
            // response body is parsed as the version.
            HttpResponseMessage response = await client.GetAsync(OnlineVersionUrl);

            HttpClientUtilities.ThrowIfRequestFailed(response, "getting scenario data");

            return new Version(await response.Content.ReadAsStringAsync());
        }

        public static Version? GetLocalVersionFromFileOrNull()
        {
            // Returns null when the file is absent or does not hold a version.
            try
            {
                // Only parse failures are caught; errors while reading an existing file still
                // propagate.
                return File.Exists(LocalVersionPath) ? new Version(File.ReadAllText(LocalVersionPath)) : null;
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        public static void SaveVersionToFile(Version latestVersion)
        {
            using StreamWriter sw = new StreamWriter(LocalVersionPath);
            // Writes the ToString form plus a line break, replacing any earlier contents.
            sw.WriteLine(latestVersion);
        }
    }
}
