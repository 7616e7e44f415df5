using System;
using System.Runtime.CompilerServices;

namespace Caltalia.Core.Helpers
{
    /// <summary>
    /// The app's log. Each line names the calling file and member, so I() with no message
    /// records that a step was reached.
    /// </summary>
    public interface ILog
    {
        void I(object message = null, [CallerMemberName] string memberName = "", [CallerFilePath] string filePath = "");
        void E(Exception exception, [CallerMemberName] string memberName = "", [CallerFilePath] string filePath = "");
        /// <summary>
        /// Closes the log file; the next line opens it again.
        /// </summary>
        void Close();
    }
}
