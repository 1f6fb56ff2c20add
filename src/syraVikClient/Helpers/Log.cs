/*
 * Appends log lines to a text file in a SyraVikAPI folder under the user's documents folder, with
 * the file name built from the tick count taken when the class loads. Append joins its arguments
 * into one line and queues it under a lock, starting a background writer thread if none is
 * running. The writer drains the queue in batches, stamping every line with the batch time, and
 * exits after a short idle spell, so the next Append starts a new one. Dispose only stops queuing
 * and ends the writer loop; lines still queued at that point are not written.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using System.Globalization;
using System.Text;

namespace syraVikClient.Helpers
{
    internal static class Log
    {
        internal static string _logFilePath = string.Format(CultureInfo.InvariantCulture, "{0}/{1}/",
            Environment.GetFolderPath(Environment.SpecialFolder.Personal),
            "SyraVikAPI");

        internal static string _logFileName = string.Format(CultureInfo.InvariantCulture, "APIOutput_{0}.txt", DateTime.Now.Ticks);

        private static readonly object _lockObject = new object();
        private static readonly AutoResetEvent _reseter = new AutoResetEvent(false);
        private static readonly List<string> _pendings = new List<string>();

        private static int _tryCount = 0;
        private static Thread _checker;
        private static bool _disposed;

        public static void Dispose()
        {
            _disposed = true;
        }

        public static void Append(params object[] value)
        {
            string message = string.Empty;

            if (value != null)
            {
                foreach (var item in value)
                {
                    // Each argument becomes its text plus "; ", so ("a", null, 5) gives "a; ; 5;
                    // ", and a null array gives an empty line.
                    message += item?.ToString() + "; ";
                }
            }

            if (!_disposed)
            {
                lock (_lockObject)
                {
                    _pendings.Add(message);

                    // The null check and thread start share the lock that CheckPending holds when
                    // it clears _checker, so at most one writer runs at a time.
                    if (_checker == null)
                    {
                        _checker = new Thread(CheckPending) { IsBackground = true };
                        _checker.Start();
                    }
                }
            }
        }

        private static void CheckPending()
        {
            var index = 0;

            while (!_disposed)
            {
                var result = false;
                List<string> messages = null;

                lock (_lockObject)
                {
                    if (_pendings.Count > 0)
                    {
                        // Copying and then clearing lets the file write happen outside the lock,
                        // so Append is not held up by disk I/O.
                        messages = new List<string>(_pendings);
                        _pendings.Clear();
                        result = true;
                    }
                    else
                    {
                        // After more than 30 idle polls of about 5 ms each (roughly 150 ms) the
                        // thread exits; the check and the clearing of _checker are under the lock,
                        // so a line added after the last look starts a new writer.
                        if (index > 30)
                        {
                            _checker = null;
                            break;
                        }
                    }
                }

                if (result)
                {
                    WriteMessage(messages);
                    index = 0;
                }
                else
                {
                    _reseter.WaitOne(5);
                    index++;
                }
            }
        }

        private static void WriteMessage(List<string> value)
        {
            var time = DateTime.Now;
            string text = null;

            var sb = new StringBuilder();
            sb.Append(text);

            foreach (var item in value)
            {
                // Every line in a batch gets the one timestamp taken when the batch is written,
                // not the time it was queued.
                sb.Append(string.Format(CultureInfo.InvariantCulture, "{0}\t=>\t{1}\r\n", time, item));
            }

            text = sb.ToString();
            bool retry = false;

            try
            {
                string path = Path.Combine(_logFilePath, _logFileName);

                if (!Directory.Exists(_logFilePath))
                {
                    Directory.CreateDirectory(_logFilePath);
                }

                using (var sw = new StreamWriter(path, true))
                {
                    sw.WriteLine(text);
                    sw.Flush();
                }
            }
            catch (Exception)
            {
                // A failed write is retried by recursion up to 10 more times, 11 attempts in all;
                // after that the batch is dropped and the counter goes back to 0.
                if (_tryCount < 10)
                {
                    _tryCount++;
                    retry = true;
                }
                else
                {
                    _tryCount = 0;
                }
            }

            if (retry)
            {
                WriteMessage(value);
            }
            else
            {
                _tryCount = 0;
            }
        }
    }
}
