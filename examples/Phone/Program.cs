// The phone's part in starting the app: launch, the start page, then the back key at the game's menu.
using System;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Xml.Linq;
using BADLAND;
using BadlandComponent;
using Microsoft.Phone.Shell;

namespace Phone
{
    public static class Program
    {
        public static int Main()
        {
            // On the phone the current folder is the app's install folder.
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);

            App app = new App();
            PhoneApplicationService.Current.RaiseLaunching();
            string startPage = XDocument.Load("WMAppManifest.xml").Descendants("DefaultTask").First().Attribute("NavigationPage").Value;
            app.RootFrame.Navigate(new Uri("/" + startPage, UriKind.Relative));

            MainPage page = (MainPage)app.RootFrame.Content;
            DrawingSurface surface = (DrawingSurface)page.FindName("DrawingSurface");
            Direct3DInterop game = (Direct3DInterop)surface.ManipulationHandler;
            Console.WriteLine("Page: " + startPage + " (" + page.GetType().FullName + ")");
            Console.WriteLine("Surface: " + surface.ActualWidth + "x" + surface.ActualHeight);
            Console.WriteLine("Game native resolution: " + game.NativeResolution.Width + "x" + game.NativeResolution.Height);

            bool closed = app.RootFrame.PressBackKey();
            Console.WriteLine(closed ? "Back key at the game's menu: the app closed." : "Back key: the app stayed.");
            return closed ? 0 : 1;
        }
    }
}
