// Stand-in for the maker's update manager: checks a local feed file instead of a server.
namespace Telranor {
    using System;
    using System.IO;
    using System.Reflection;
    using System.Xml.Linq;

    public enum UpdateCheckResult { NoUpdateAvailable, UpdateAvailable, Canceled, Error, FatalError }

    public class UpdateCheckEventArgs : EventArgs {
        public UpdateCheckEventArgs(UpdateCheckResult result) { Result = result; }
        public UpdateCheckResult Result { get; }
    }

    public class LogEventArgs : EventArgs {
        public LogEventArgs(string message) { Message = message; }
        public string Message { get; }
    }

    public interface IUpdateManager {
        event EventHandler<UpdateCheckEventArgs> UpdateCheckEvent;
        event EventHandler<LogEventArgs> UpdateLogEvent;
        void LoadSettings(string path);
        void Start();
    }

    /// <summary>
    /// Reads the latest version from the feed file named in the config and compares it with the
    /// running program's version.
    /// </summary>
    public class UpdateManager : IUpdateManager {
        private string _feedPath;

        public event EventHandler<UpdateCheckEventArgs> UpdateCheckEvent;
        public event EventHandler<LogEventArgs> UpdateLogEvent;

        /// <summary>
        /// Reads &lt;UpdateManager&gt;&lt;Feed&gt;path&lt;/Feed&gt;&lt;/UpdateManager&gt;; a relative feed path is
        /// taken from the config's folder. Throws when the file is missing or has no feed.
        /// </summary>
        public void LoadSettings(string path) {
            var feed = (string)XDocument.Load(path).Root.Element("Feed");
            if (string.IsNullOrWhiteSpace(feed)) throw new InvalidDataException("No Feed in " + path);
            _feedPath = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(path)), feed.Trim());
            Log("Settings loaded from " + path + ", feed " + _feedPath);
        }

        public void Start() {
            UpdateCheckResult result;
            try {
                var latest = new Version(((string)XDocument.Load(_feedPath).Root.Element("Version")).Trim());
                var current = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version;
                result = latest > current ? UpdateCheckResult.UpdateAvailable : UpdateCheckResult.NoUpdateAvailable;
                Log("Running " + current + ", latest " + latest);
            } catch (Exception e) {
                result = UpdateCheckResult.Error;
                Log("Cannot read feed " + _feedPath + ": " + e.Message);
            }
            UpdateCheckEvent?.Invoke(this, new UpdateCheckEventArgs(result));
        }

        private void Log(string message) => UpdateLogEvent?.Invoke(this, new LogEventArgs(message));
    }
}
