// Stand-in for the host platform's log: writes each entry as one line to standard error.
using System;

namespace NovelLogManagement
{
    public enum Log4NetLevel
    {
        ERROR
    }

    public static class NovelLog
    {
        public static void WriteLog(Log4NetLevel level, string logName, string source, string format, params object[] args)
        {
            Console.Error.WriteLine("{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2} {3} {4}", DateTime.Now, level, logName, source, string.Format(format, args));
        }
    }
}
