/*
 * Starts the app as the phone does and checks what start-up builds. It covers the root frame and
 * main page with their language and flow direction, one new analytics session, and a game sized
 * from the screen's scale factor. It also checks that every game callback is bound to the shown
 * page, and how a navigation reset treats the back stack.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using BADLAND;
using BadlandComponent;
using FlurryWP8SDK;
using Windows.Foundation;
using Xunit;

namespace AppTests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsMainPageInTheLanguageOfTheResources()
        {
            // Api.Record keeps entries from earlier tests, so the session count is compared
            // against this baseline.
            int sessions = Api.Record.Count(logged => logged.Call == "StartSession");

            App app = Phone.Start();

            // The frame must be the root visual itself, so nothing is layered between the app and
            // its pages.
            Assert.Same(app.RootFrame, app.RootVisual);
            Assert.IsType<MainPage>(app.RootFrame.Content);
            Assert.IsType<LocalizedStrings>(app.Resources["LocalizedStrings"]);
            // The frame takes its language and flow direction from the app's resources.
            Assert.Equal("en-US", app.RootFrame.Language.IetfLanguageTag);
            Assert.Equal(FlowDirection.LeftToRight, app.RootFrame.FlowDirection);
            // Launching ran Application_Launching, which starts the analytics session.
            Assert.Equal(sessions + 1, Api.Record.Count(logged => logged.Call == "StartSession"));
        }

        [Fact]
        public void LoadedSurfaceSizesTheGameAndRegistersEveryCallback()
        {
            // A scale factor of 160 means each logical pixel is 1.6 physical pixels.
            App app = Phone.Start(160);
            MainPage page = Phone.Page(app);
            Direct3DInterop game = Phone.Game(app);
            DrawingSurface surface = (DrawingSurface)page.FindName("DrawingSurface");

            Assert.Equal(new Size(480, 800), game.WindowBounds);
            // The 480 by 800 bounds times 1.6 give 768 by 1280, used both as native and as render
            // resolution.
            Assert.Equal(new Size(768, 1280), game.NativeResolution);
            Assert.Equal(new Size(768, 1280), game.RenderResolution);
            Assert.Same(game.ContentProvider, surface.ContentProvider);
            object[] interfaces = { WP8IappInterface.GetInstance(), WP8SystemInterface.GetInstance(), WP8MessageBoxHandler.GetInstance(), WP8FlurryHandler.GetInstance() };
            foreach (object callbacks in interfaces)
            {
                // Each public property of the four callback holders must hold a delegate whose
                // Target is this page. A property left null fails the test with a
                // NullReferenceException, and a stale target left by an earlier page fails
                // Assert.Same.
                foreach (PropertyInfo callback in callbacks.GetType().GetProperties())
                    Assert.Same(page, ((Delegate)callback.GetValue(callbacks)).Target);
            }
            // Hiding a keyboard that was never shown must not throw.
            game.RaiseCocos2dEvent(Cocos2dEvent.KEYBOARD_HIDE);
            // The marketplace licence starts as a trial; StoreTests switches it off only inside a
            // finally block.
            Assert.True(WP8IappInterface.GetInstance().IsTrialVersion());
        }

        [Fact]
        public void ResetThenNewNavigationClearsTheBackStackAndResetThenBackDoesNot()
        {
            App app = Phone.Start();
            Uri mainPage = new Uri("/MainPage.xaml", UriKind.Relative);
            // Start navigated once already, so these two navigations make three pages and leave
            // two on the back stack.
            app.RootFrame.Navigate(mainPage);
            app.RootFrame.Navigate(mainPage);
            Assert.Equal(2, app.RootFrame.BackStack.Count());

            // After a reset, a new navigation such as the tile link clears the back stack.
            app.RootFrame.RaiseResetNavigation();
            app.RootFrame.Navigate(new Uri("/MainPage.xaml?tile=flip", UriKind.Relative));
            Assert.Empty(app.RootFrame.BackStack);

            app.RootFrame.Navigate(mainPage);
            app.RootFrame.Navigate(mainPage);
            // After a reset followed by the back key, the app stays (false) and goes back one
            // page, so one of the two stacked entries remains.
            app.RootFrame.RaiseResetNavigation();
            Assert.False(app.RootFrame.PressBackKey());
            Assert.Single(app.RootFrame.BackStack);
        }
    }
}
