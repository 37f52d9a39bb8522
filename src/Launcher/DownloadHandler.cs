/*
 * Downloads a version's client zip from the configured base address into a download folder under
 * the local app path, reporting percentage progress as bytes arrive. The installer later opens the
 * file by the same FileName and deletes the whole folder.
 */
using System.IO;
using System.Net.Http;

namespace PCLauncher.Launcher;

public static class DownloadHandler
{
    public static string FileName(Version version) => $"{version}.zip";
    public static string DownloadPath => Path.Combine(Config.LocalAppPath, "download");

    public static async Task DownloadClientApp(Version version, Action<double> onDownloadProgress)
    {
        var url = DownloadUrl(version);
        var downloadedFileName = FileName(version);

        if (!Directory.Exists(DownloadPath))
            Directory.CreateDirectory(DownloadPath);

        var filePath = Path.Combine(DownloadPath, downloadedFileName);

        var totalRead = 0L;
        
        using var client = new HttpClient();
        // ResponseHeadersRead returns once headers arrive, so Content-Length can be compared with
        // an existing file before any body is read.
        using var response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
        HttpClientUtilities.ThrowIfRequestFailed(response, "downloading client app");
        // -1 marks an unknown length; it can never equal a file size, so an existing file is
        // downloaded again and no progress is reported.
        var contentLength = response.Content.Headers.ContentLength ?? -1;

        // If downloaded file already exists and is same size as the file online, no need to redownload.
        if (File.Exists(filePath))
        {
            var fileSize = new FileInfo(filePath).Length;
                
            // A file of matching size is kept and onDownloadProgress is never called.
            if (contentLength == fileSize)
                return;
        }
            
        await using var stream = await response.Content.ReadAsStreamAsync();
        // FileMode.Create truncates any earlier file of the same name.
        await using var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None);

        var buffer = new byte[8192];
        int read;
        while ((read = await stream.ReadAsync(buffer)) > 0)
        {
            await fileStream.WriteAsync(buffer.AsMemory(0, read));
            totalRead += read;

            if (contentLength > 0)
            {
                // For example, 4096 of 16384 bytes gives 25.
                var percentage = (double)totalRead / contentLength * 100;
                onDownloadProgress.Invoke(percentage);
            }
        }
    }

    public static void RemoveTemporaryDownloadedFiles()
    {
        if (Directory.Exists(DownloadPath))
            Directory.Delete(DownloadPath, recursive: true);
    }

    /// <summary>
    /// Version 1.2.3 yields the base address followed by client/1.2.3.zip, so the base must end
    /// with a slash.
    /// </summary>
    private static string DownloadUrl(Version version) => $"{Config.BaseUrlWithTrailingSlash}client/{version}.zip";
}
