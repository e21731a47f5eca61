using System.Windows;

namespace Telranor.Forms
{
    public partial class App : Application
    {
        public App()
        {
            var splashScreen = new SplashScreen("/Resources/Images/form_builder_splash_screen.png");
            // Auto-close lets the splash fade once the main window loads; the false argument keeps
            // it from being topmost.
            splashScreen.Show(true, false);
            ShutdownMode = ShutdownMode.OnMainWindowClose;
            // Settings load before StartupUri creates the main window, which may rely on them.
            Settings.Initialize();
            // The hand cursors are loaded before the main window draws its first container.
            CursorHelper.Initialize();
            if (Settings.EnableUpdates)
            {
                new Update.Manager().Initialize();
            }
        }
    }
}
