/*
 * Appends timestamped lines to launcher.log in the per-user pclauncher folder, the parent of
 * Config.LocalAppPath, creating that folder on each write if it is absent.
 */
using System.IO;

namespace PCLauncher;

public static class Log
{
    private static readonly string FolderPath = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
        "pclauncher"
    );
        
    private static readonly string LogFilePath = Path.Combine(FolderPath, "launcher.log");
        
    public static void Exception(Exception e)
    {
        // The exception's string form includes type, message and stack trace.
        LogFileAppend($"[{DateTime.Now}] {e}");
    }
        
    public static void Info(string message)
    {
        LogFileAppend($"[{DateTime.Now}] Info: {message}");
    }

    private static void LogFileAppend(string text)
    {
        try
        {
            EnsureDirectoryExists(FolderPath);
            File.AppendAllText(LogFilePath, text + '\n');
        }
        catch (Exception e)
        {
            // A write failure is never rethrown; the line goes to the console so logging never
            // propagates an error to its caller.
            Console.WriteLine($"Error while trying to write to log file. Message: \"{text}\", Error: {e}");
        }
    }

    private static void EnsureDirectoryExists(string folderPath)
    {
        if (!Directory.Exists(folderPath))
        {
            Directory.CreateDirectory(folderPath);
        }
    }
}
