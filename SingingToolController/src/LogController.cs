using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using SingingTool.Const;

namespace SingingTool.Controller
{
    /// <summary>
    /// The program's log: one dated file a day in the Log folder of the user's app data, appended
    /// by one background worker. No call of it ever throws, since its failures would end the app.
    /// </summary>
    public class LogController
    {
        public static LogController Instance { get; } = new LogController();

        private readonly object _lock = new object();
        private readonly string _logFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData,
            Environment.SpecialFolderOption.DoNotVerify), ToolConstValues.AppName, "Log");
        private BlockingCollection<string> _queue = new BlockingCollection<string>();
        private Thread _worker;

        private LogController()
        {
        }

        /// <summary>
        /// Starts the worker; entries logged before it are written then.
        /// </summary>
        public void InitWhenAppStart()
        {
            lock (_lock)
            {
                if (_worker != null)
                {
                    return;
                }
                BlockingCollection<string> queue = _queue;
                _worker = new Thread(() => WriteEntries(queue)) { IsBackground = true, Name = "LogController" };
                _worker.Start();
            }
        }

        /// <summary>
        /// Writes what is queued and ends the worker; later entries wait for the next start.
        /// </summary>
        public void FlushAndTearDown()
        {
            Thread worker;
            lock (_lock)
            {
                worker = _worker;
                _queue.CompleteAdding();
                _queue = new BlockingCollection<string>();
                _worker = null;
            }
            worker?.Join(TimeSpan.FromSeconds(5));
        }

        public void LogAppOpen() => Log("AppOpen", ToolConstValues.ClientVersion);

        public void LogAppClose() => Log("AppClose", null);

        public void LogException(string title, string detail) => Log("Exception", title + Environment.NewLine + detail);

        public void LogException(Exception exception) => LogException(exception?.Message, exception?.ToString());

        public void LogEnterMainWin() => Log("EnterMainWin", null);

        public void LogEnterStartPage() => Log("EnterStartPage", null);

        public void LogEnterRecentEvent_fromMenu() => Log("EnterRecentEvent", "menu");

        public void LogEnterRecentEvent_fromStartPage() => Log("EnterRecentEvent", "start page");

        public void LogOpenSample(string sampleName) => Log("OpenSample", sampleName);

        private void Log(string kind, string text)
        {
            string entry = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}", DateTime.Now, kind, text);
            lock (_lock)
            {
                _queue.Add(entry);
            }
        }

        private void WriteEntries(BlockingCollection<string> queue)
        {
            foreach (string entry in queue.GetConsumingEnumerable())
            {
                try
                {
                    Directory.CreateDirectory(_logFolder);
                    File.AppendAllText(Path.Combine(_logFolder, DateTime.Now.ToString("yyyy-MM-dd") + ".log"), entry + Environment.NewLine);
                }
                catch (Exception)
                {
                    // An entry that cannot be written is dropped.
                }
            }
        }
    }
}
