using System;
using System.IO;
using UnityEngine;

/// <summary>
/// 日志重定向: every log message received is appended to the log file.
/// </summary>
public class DebugUtility
{
    private static string sLogPath;
    private static readonly object sLock = new object();

    public static void InitLogFile(string path)
    {
        sLogPath = path;
        File.WriteAllText(path, string.Empty);
    }

    /// <summary>
    /// One line per message with time and type; errors and exceptions add their stack trace.
    /// </summary>
    public static void HandleLog(string condition, string stackTrace, LogType type)
    {
        if (string.IsNullOrEmpty(sLogPath))
        {
            return;
        }
        string line = string.Format("[{0:yyyy-MM-dd HH:mm:ss}][{1}] {2}\n", DateTime.Now, type, condition);
        if (type == LogType.Error || type == LogType.Exception)
        {
            line += stackTrace + "\n";
        }
        lock (sLock)
        {
            File.AppendAllText(sLogPath, line);
        }
    }
}
