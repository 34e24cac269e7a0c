/*
 * Drives the game's callbacks into the phone side and checks what each one does: system
 * information, the rating overlay, yes/no message boxes, analytics calls and the on-screen
 * keyboard. Every test starts a fresh app with Phone.Start, but the callback holders are
 * singletons and Api.Record, Console.In and the UI culture are shared by the whole process. So
 * tests that swap global state put it back in a finally block, and the analytics test reads only
 * the records added after its own baseline.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BADLAND;
using BadlandComponent;
using FlurryWP8SDK;
using RateMyApp.Controls;
using Xunit;

namespace AppTests
{
    public class CallbackTests
    {
        // The person's answers, and the thread on which each was asked for.
        private class Answers : StringReader
        {
            /// <summary>
            /// One entry per ReadLine call, holding Thread.CurrentThread.Name, which is null for a
            /// thread that was never named.
            /// </summary>
            public readonly List<string> Threads = new List<string>();

            public Answers(string answers) : base(answers)
            {
            }

            /// <summary>
            /// The thread is recorded before the base call, so a read past the last answer still
            /// adds an entry and then returns null.
            /// </summary>
            public override string ReadLine()
            {
                Threads.Add(System.Threading.Thread.CurrentThread.Name);
                return base.ReadLine();
            }
        }

        [Fact]
        public void SystemInformationGivesTheManifestVersionAndATwoLetterLanguage()
        {
            Phone.Start();
            WP8SystemInterface system = WP8SystemInterface.GetInstance();
            Assert.Equal("1.0.0.0", system.GetVersionString());

            CultureInfo culture = CultureInfo.CurrentUICulture;
            // The culture is set on the test thread, so without the finally block later code on
            // this thread would still see French.
            CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
            try
            {
                Assert.Equal("fr", system.GetCurrentLanguage());
            }
            finally
            {
                CultureInfo.CurrentUICulture = culture;
            }
        }

        [Fact]
        public void RatingPopupCountsEventsAndKeepsTheBackKeyFromTheGameWhileItShows()
        {
            App app = Phone.Start();
            // The overlay is looked up by its name on the page, so renaming it in the page markup
            // breaks this cast.
            FeedbackOverlay overlay = (FeedbackOverlay)Phone.Page(app).FindName("FeedbackOverlay");
            WP8SystemInterface.GetInstance().UserDidSignificantEvent(2);
            Assert.Equal(2, overlay.Counter);

            // The overlay in use keeps no threshold of its own, so being visible shows only that
            // the check asked it to show after the two counted events.
            WP8SystemInterface.GetInstance().CheckIfConditionsMetAndRate();
            Assert.Equal(Visibility.Visible, overlay.Visibility);
            // In a level the game would take the key; it doesn't reach the game, so the app closes.
            Phone.Game(app).InLevel = true;
            Assert.True(app.RootFrame.PressBackKey());

            // Closing the popup as the person would raises VisibilityChanged. With InLevel still
            // true the key now reaches the game, so PressBackKey gives false and the app stays.
            overlay.Visibility = Visibility.Collapsed;
            Assert.False(app.RootFrame.PressBackKey());
        }

        [Fact]
        public void YesNoMessageBoxIsYesOnlyWhenTheAnswerIsOK()
        {
            Phone.Start();
            // The method group becomes a YesNoReturn delegate, so each call below runs as the
            // game's own callback would.
            YesNoReturn ask = WP8MessageBoxHandler.GetInstance().ShowYesNoMessageBox;
            TextReader input = Console.In;
            // Each box takes one line as the person's answer: "OK" first, then "Cancel".
            Answers answers = new Answers("OK\nCancel\n");
            Console.SetIn(answers);
            try
            {
                Assert.True(ask("Quit", "Leave the level?"));
                Assert.False(ask("Quit", "Leave the level?"));
                // The game asks from its own thread; a message box may only show on the UI thread.
                Assert.Equal(new[] { "UI", "UI" }, answers.Threads);
            }
            finally
            {
                // Without this restore, later readers of Console.In would get the spent reader,
                // whose ReadLine gives null.
                Console.SetIn(input);
            }
        }

        [Fact]
        public void AnalyticsEventsCarryTheirParametersInOrder()
        {
            Phone.Start();
            WP8FlurryHandler flurry = WP8FlurryHandler.GetInstance();
            // Api.Record is never cleared between tests, so only entries after this count belong
            // to this test.
            int before = Api.Record.Count;
            // Parameters come as a flat array of name, value pairs: the four strings here give two
            // parameters, level=3 and mode=hard.
            flurry.LogEvent("level", new[] { "level", "3", "mode", "hard" });
            flurry.LogEvent("menu", null);
            flurry.LogTimedEvent("play", new[] { "level", "3" });
            flurry.LogTimedEvent("pause", null);
            flurry.EndTimedEvent("play");

            List<Logged> logged = Api.Record.Skip(before).ToList();
            Assert.Equal(5, logged.Count);
            Assert.Equal(new[] { "level=3", "mode=hard" }, logged[0].Parameters.Select(parameter => parameter.Name + "=" + parameter.Value));
            Assert.False(logged[0].Timed);
            // An event without parameters is recorded with null parameters rather than an empty
            // list, and Logged is compared as a whole.
            Assert.Equal(new Logged("LogEvent", "menu", null, false), logged[1]);
            Assert.Equal(new[] { "level=3" }, logged[2].Parameters.Select(parameter => parameter.Name + "=" + parameter.Value));
            Assert.True(logged[2].Timed);
            // A timed event is recorded under the LogEvent call with Timed true, not under a call
            // of its own.
            Assert.Equal(new Logged("LogEvent", "pause", null, true), logged[3]);
            Assert.Equal(new Logged("EndTimedEvent", "play", null, false), logged[4]);
            // A one-element array has a name at index 0 but no value at index 1, so pairing it
            // throws IndexOutOfRangeException out to the caller.
            Assert.Throws<IndexOutOfRangeException>(() => flurry.LogEvent("odd", new[] { "level" }));
        }

        [Fact]
        public void BackKeyClosesTheAppAtTheMenuAndStaysInALevel()
        {
            App app = Phone.Start();
            Phone.Game(app).InLevel = true;
            // PressBackKey gives false when the game takes the key and the app stays, and true
            // when the key is left to close the app.
            Assert.False(app.RootFrame.PressBackKey());

            Phone.Game(app).InLevel = false;
            Assert.True(app.RootFrame.PressBackKey());
        }

        [Fact]
        public void KeyboardEventsAddAHiddenOneCharacterBoxThatTypesIntoTheGame()
        {
            App app = Phone.Start();
            Grid layoutRoot = (Grid)Phone.Page(app).FindName("LayoutRoot");
            Direct3DInterop game = Phone.Game(app);
            // The handler's work reaches the page through the UI dispatcher, so Settle must run
            // before the box can be looked for.
            game.RaiseCocos2dEvent(Cocos2dEvent.KEYBOARD_SHOW);
            Phone.Settle();
            TextBox box = Assert.Single(layoutRoot.Children.OfType<TextBox>());
            Assert.Same(box, FocusManager.GetFocusedElement());
            // The box is invisible (opacity 0), 1 by 1 in size and holds one character; MaxLength
            // is widened to double to share the array.
            Assert.Equal(new[] { 0.0, 1, 1, 1 }, new[] { box.Opacity, box.ActualWidth, box.ActualHeight, box.MaxLength });

            Assert.False(box.Press(Key.A, "a"));
            Assert.Equal(new KeyValuePair<Cocos2dKeyEvent, string>(Cocos2dKeyEvent.KEYPAD_NORMAL, "a"), game.KeyEvents.Last());
            // The letter reaches the game as a KEYPAD_NORMAL event, yet the box stays empty, so
            // its one-character limit never blocks the next key.
            Assert.Equal("", box.Text);
            Key[] keys = { Key.Enter, Key.Back, Key.Escape };
            Cocos2dKeyEvent[] reached = { Cocos2dKeyEvent.KEYPAD_ENTER, Cocos2dKeyEvent.KEYPAD_BACKSPACE, Cocos2dKeyEvent.KEYPAD_ESCAPE };
            for (int i = 0; i < keys.Length; i++)
            {
                // Cleared before each key so that KeyEvents[0] is the event this key produced.
                game.KeyEvents.Clear();
                Assert.True(box.Press(keys[i]));
                Assert.Equal(reached[i], game.KeyEvents[0].Key);
            }

            game.RaiseCocos2dEvent(Cocos2dEvent.KEYBOARD_HIDE);
            Phone.Settle();
            Assert.Empty(layoutRoot.Children.OfType<TextBox>());
            game.RaiseCocos2dEvent(Cocos2dEvent.KEYBOARD_SHOW);
            Phone.Settle();
            // Showing the keyboard again adds a new box rather than reusing the one removed on
            // hide.
            Assert.NotSame(box, Assert.Single(layoutRoot.Children.OfType<TextBox>()));
        }
    }
}
