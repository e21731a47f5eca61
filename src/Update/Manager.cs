/*
 * Starts the update checker and sends its results and log messages to NLog. Initialize builds the
 * UpdateManager, hooks up both handlers, loads settings from a config file in the data directory,
 * and then calls Start. Any exception during these steps is logged and swallowed, so the program
 * carries on without the update checker. The result handler logs each outcome, and its switch
 * branches do nothing further.
 */
namespace Telranor.Forms.Update {
    using NLog;
    using System;

    internal class Manager {
        private IUpdateManager _updateManager;
        private static Logger _logger = LogManager.GetCurrentClassLogger();

        public void Initialize() {
            _logger.Log(LogLevel.Info, "");
            _logger.Log(LogLevel.Info, "");
            _logger.Log(LogLevel.Info, "");

            try {
                _updateManager = new UpdateManager();
                // The handlers are attached before LoadSettings and Start, so events raised during
                // start-up are not missed.
                _updateManager.UpdateCheckEvent += OnUpdateCheckEvent;
                _updateManager.UpdateLogEvent += OnUpdateLogEvent;
                // The config file is read from the directory returned by Paths.GetDataDirectory().
                var configFilePath = System.IO.Path.Combine(Paths.GetDataDirectory(), "Telranor.UpdateManager.config");
                _updateManager.LoadSettings(configFilePath);
                _updateManager.Start();
            } catch (Exception e) {
                // Only the exception message is logged, not its type or stack trace.
                _logger.Log(LogLevel.Error, "Error initializing UpdateManager: " + e.Message);
            }
        }

        private void OnUpdateCheckEvent(object sender, UpdateCheckEventArgs e) {
            _logger.Log(LogLevel.Info, "Update Manager Result: " + e.Result.ToString());

            switch (e.Result) {
                case UpdateCheckResult.NoUpdateAvailable: {
                        break;
                    }
                case UpdateCheckResult.UpdateAvailable: {
                        break;
                    }
                case UpdateCheckResult.Canceled: {
                        break;
                    }
                case UpdateCheckResult.Error: {
                        break;
                    }
                case UpdateCheckResult.FatalError: {
                        break;
                    }
            }
        }

        private void OnUpdateLogEvent(object sender, LogEventArgs e) {
            // The message is cast to string before it is added to the log line.
            _logger.Log(LogLevel.Info, "Update Manager Log: " + (string)e.Message);
        }
    }
}
