using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace Caltalia.Core.Helpers
{
    /// <summary>
    /// Appends lines to Caltalia.log in LocalApplicationData, the file the feedback mail attaches.
    /// Once the file passes MaxLength it is moved to Caltalia.log.backup, which the feedback mail
    /// attaches as well.
    /// </summary>
    public class Log : ILog
    {
        private const long MaxLength = 1024 * 1024;
        private readonly object _lock = new object();
        private StreamWriter _writer;

        public void I(object message = null, [CallerMemberName] string memberName = "", [CallerFilePath] string filePath = "")
        {
            Write("I", memberName, filePath, message);
        }

        public void E(Exception exception, [CallerMemberName] string memberName = "", [CallerFilePath] string filePath = "")
        {
            Write("E", memberName, filePath, exception);
        }

        public void Close()
        {
            lock (_lock)
            {
                _writer?.Dispose();
                _writer = null;
            }
        }

        private void Write(string level, string memberName, string filePath, object message)
        {
            var line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {level} {Path.GetFileNameWithoutExtension(filePath)}.{memberName} {message}";
            lock (_lock)
            {
                if (_writer == null)
                    _writer = Open();
                _writer.WriteLine(line);
            }
        }

        /// <summary>
        /// The folder is read on each open, so every app run (and test) may have its own.
        /// </summary>
        private static StreamWriter Open()
        {
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Caltalia.log");
            if (File.Exists(path) && new FileInfo(path).Length > MaxLength)
            {
                File.Copy(path, path + ".backup", true);
                File.Delete(path);
            }
            var stream = new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete);
            return new StreamWriter(stream) { AutoFlush = true };
        }
    }
}
