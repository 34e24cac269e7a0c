using System;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using BADLAND;
using BadlandComponent;
using Microsoft.Phone.Shell;
using Xunit;

// The phone's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AppTests
{
    // Starts the app as the phone does, and reaches the page and the game it shows.
    internal static class Phone
    {
        public static App Start(int scaleFactor = 100)
        {
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            App app = new App();
            app.Host.Content.ScaleFactor = scaleFactor;
            PhoneApplicationService.Current.RaiseLaunching();
            app.RootFrame.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
            return app;
        }

        public static MainPage Page(App app)
        {
            return (MainPage)app.RootFrame.Content;
        }

        public static Direct3DInterop Game(App app)
        {
            return (Direct3DInterop)((DrawingSurface)Page(app).FindName("DrawingSurface")).ManipulationHandler;
        }

        // Waits until the UI thread has run what was queued before.
        public static void Settle()
        {
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                Deployment.Current.Dispatcher.BeginInvoke(done.Set);
                done.Wait();
            }
        }
    }
}
