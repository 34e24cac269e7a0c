/*
 * Hosts the game's native Direct3D renderer on a DrawingSurface and gives that native side managed
 * services as delegates: trial and license state, device memory class, UI language, manifest
 * version, the rating prompt, in-app purchases, a confirmation box and Flurry analytics.
 * DrawingSurface_Loaded creates the interop object and registers every callback on the
 * BadlandComponent singletons, so the lifecycle, back-key and keyboard handlers depend on it
 * having run first. Callbacks that touch UI objects queue their work on the UI dispatcher and
 * block the caller on an AutoResetEvent until it finishes. App lifecycle and obscured events
 * suspend or resume the renderer, and suspending also refreshes the Start tile.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.ComponentModel;
using Microsoft.Phone.Controls;
using BadlandComponent;
using Microsoft.Phone.Shell;
using System.Windows.Input;
using Microsoft.Phone.Tasks;
using System.Threading;
using RateMyApp.Controls;
using System.Xml.Linq;
using FlurryWP8SDK.Models;

namespace BADLAND
{
    public partial class MainPage : PhoneApplicationPage
    {
        /// <summary>
        /// Stays null until DrawingSurface_Loaded runs; the suspend, resume, back-key and tile code
        /// dereferences it without a check.
        /// </summary>
        private Direct3DInterop m_d3dInterop = null;

        /// <summary>
        /// Exists only between KEYBOARD_SHOW and KEYBOARD_HIDE; OnKeyUp reads its text, so key
        /// events must come from this box while it is alive.
        /// </summary>
        private TextBox m_textBox = null;
        /// <summary>
        /// Mirrors FeedbackOverlay's visibility so OnBackKeyPress can leave the back key alone
        /// while the rating popup is open.
        /// </summary>
        private bool popupVisible = false;

        MarketplaceDetailTask _marketplaceDetailTask = new MarketplaceDetailTask();

        /// <summary>
        /// One shared instance serves every IAP_ method, so IAP_PurchaseItem can read the outcome
        /// of the purchase it just started through GetLastPurchaseResult.
        /// </summary>
        Purchase purchase = new Purchase();

        public void Trial_BuyFullVersion()
        {
            _marketplaceDetailTask.Show();
        }

        public bool Trial_IsTrialVersion()
        {
            // Reads the flag App refreshes on launch and activation; it stays true until the first
            // license check.
            return (Application.Current as App).IsTrial;
        }

        public bool System_IsLowMemoryDevice()
        {
            // App starts this at true and clears it only when ApplicationWorkingSetLimit can be
            // read and is at least 200 MB.
            return (Application.Current as App).IsLowMemoryDevice;
        }

        public string System_GetCurrentLanguage()
        {
            // Returns the culture's two-letter code, for example "en" for en-US or "de" for de-DE.
            return Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
        }

        public string System_GetVersionString()
        {
            // The manifest is loaded from the package on every call; the version is the Version
            // attribute on the manifest root's App element.
            XDocument manifest = XDocument.Load("WMAppManifest.xml");
            return manifest.Root.Element("App").Attribute("Version").Value;
        }

        public void System_UserDidSignificantEvent(int times)
        {
            // BeginInvoke queues the lambda on the UI thread and WaitOne blocks the calling thread
            // until the lambda calls Set, so the native caller sees an ordinary synchronous call.
            var waitHandle = new AutoResetEvent(false);
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                FeedbackOverlay.IncrementCounter(times);
                waitHandle.Set();
            });
            waitHandle.WaitOne();
        }

        public void System_CheckIfConditionsMetAndRate()
        {
            var waitHandle = new AutoResetEvent(false);
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                FeedbackOverlay.ShowRatingPopup();
                waitHandle.Set();
            });
            waitHandle.WaitOne();
        }

        public void IAP_UpdateProducts()
        {
            purchase.updateProducts();
        }

        public string IAP_GetProductName(string key)
        {
            return purchase.getProductName(key);
        }

        public string IAP_GetProductPrice(string key)
        {
            return purchase.getProductPrice(key);
        }

        public string IAP_GetProductDescription(string key)
        {
            return purchase.getProductDescription(key);
        }

        public bool IAP_RestoreProduct(string key)
        {
            var waitHandle = new AutoResetEvent(false);
            // Written inside the lambda and read only after WaitOne returns, because the
            // Set/WaitOne pair guarantees the write has already happened.
            bool restoreOk = false;
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                restoreOk = purchase.restoreProduct(key);
                waitHandle.Set();
            });
            waitHandle.WaitOne();
            return restoreOk;
        }

        public int IAP_GetPurchaseCount(string key)
        {
            return purchase.getPurchaseCount(key);
        }

        public int IAP_PurchaseItem(string key)
        {
            var waitHandle = new AutoResetEvent(false);
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                purchase.purchaseItem(key);
                waitHandle.Set();
            });
            waitHandle.WaitOne();
            // The return value comes from the shared purchase object's state once the UI-thread
            // work has signalled, not from the lambda itself.
            return purchase.GetLastPurchaseResult();
        }

        public bool MsgBox_YesNoReturn(string caption, string content)
        {
            // MessageBox.Show may only run on the UI thread, so it is marshalled like the methods
            // above. Only OK and Cancel buttons are offered, so OK is the only possible "yes".
            var waitHandle = new AutoResetEvent(false);
            MessageBoxResult result = MessageBoxResult.Cancel;
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                result = MessageBox.Show(content, caption, MessageBoxButton.OKCancel);
                waitHandle.Set();
            });
            waitHandle.WaitOne();
            if (result == MessageBoxResult.OK || result == MessageBoxResult.Yes)
                return true;
            else
                return false;
        }

        public void Flurry_LogEvent(string eventName, string[] eventParams)
        {
            if (eventParams != null)
            {
                List<Parameter> parameters = new List<Parameter>();
                // Treats eventParams as flat key/value pairs: ["level","3","mode","hard"] becomes
                // two parameters, level=3 and mode=hard.
                for (int i = 0; i < eventParams.Length; i += 2)
                {
                    parameters.Add(new Parameter(eventParams.GetValue(i).ToString(), eventParams.GetValue(i + 1).ToString()));
                }
                FlurryWP8SDK.Api.LogEvent(eventName, parameters);
            }
            else
            {
                FlurryWP8SDK.Api.LogEvent(eventName);
            }
        }

        public void Flurry_LogTimedEvent(string eventName, string[] eventParams)
        {
            if (eventParams != null)
            {
                List<Parameter> parameters = new List<Parameter>();
                for (int i = 0; i < eventParams.Length; i += 2)
                {
                    parameters.Add(new Parameter(eventParams.GetValue(i).ToString(), eventParams.GetValue(i + 1).ToString()));
                }
                // Passing true starts a timed event, which stays open until Flurry_EndTimedEvent
                // is called with the same name.
                FlurryWP8SDK.Api.LogEvent(eventName, parameters, true);
            }
            else
            {
                FlurryWP8SDK.Api.LogEvent(eventName, true);
            }
        }

        public void Flurry_EndTimedEvent(string eventName)
        {
            FlurryWP8SDK.Api.EndTimedEvent(eventName);
        }

        // Constructor
        public MainPage()
        {
            // Must come before the subscriptions below, since FeedbackOverlay is only assigned by
            // the FindName call inside InitializeComponent.
            InitializeComponent();

            // Subcribe to events
            (Application.Current as App).OnSuspend += new EventHandler(OnSuspend);
            (Application.Current as App).OnResume += new EventHandler(OnResume);
            (Application.Current as App).OnObscured += new EventHandler(OnObscured);
            (Application.Current as App).OnUnobscured += new EventHandler(OnUnobscured);

            FeedbackOverlay.VisibilityChanged += FeedbackOverlay_VisibilityChanged;
        }

        private void FeedbackOverlay_VisibilityChanged(object sender, EventArgs e)
        {
            // Recomputed on each change, so the flag follows the popup's latest state rather than
            // counting show and hide events.
            popupVisible = (FeedbackOverlay.Visibility == Visibility.Visible);
        }

        private void DrawingSurface_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again if the surface re-enters the visual tree; the guard builds the
            // renderer and registers the callbacks only on the first call.
            if (m_d3dInterop == null)
            {
                m_d3dInterop = new Direct3DInterop();

                // Window bounds are logical pixels as reported by layout.
                m_d3dInterop.WindowBounds = new Windows.Foundation.Size(
                    (float)DrawingSurface.ActualWidth,
                    (float)DrawingSurface.ActualHeight
                    );

                // ScaleFactor is a percentage, so physical size is logical size times
                // ScaleFactor/100, rounded to the nearest pixel: a width of 480 at ScaleFactor 160
                // gives floor(768 + 0.5) = 768.
                m_d3dInterop.NativeResolution = new Windows.Foundation.Size(
                    (float)Math.Floor(DrawingSurface.ActualWidth * Application.Current.Host.Content.ScaleFactor / 100.0f + 0.5f),
                    (float)Math.Floor(DrawingSurface.ActualHeight * Application.Current.Host.Content.ScaleFactor / 100.0f + 0.5f)
                    );

                // Rendering at the native resolution means the renderer output is never scaled.
                m_d3dInterop.RenderResolution = m_d3dInterop.NativeResolution;

                // The content provider lets the native component draw into the surface, and the
                // manipulation handler sends touch input to the same interop object.
                DrawingSurface.SetContentProvider(m_d3dInterop.CreateContentProvider());
                DrawingSurface.SetManipulationHandler(m_d3dInterop);

                // register Cocos2d events
                m_d3dInterop.SetCocos2dEventDelegate(new Cocos2dEventDelegate(OnCocos2dEvent));

                // Register the Iap Interface callback
                BadlandComponent.WP8IappInterface.GetInstance().IsTrialVersion = new IsTrialVersion(Trial_IsTrialVersion);
                // The native side keeps these delegates, so it calls back into this page instance
                // for as long as the singletons hold them.
                BadlandComponent.WP8IappInterface.GetInstance().BuyFullVersion = new BuyFullVersion(Trial_BuyFullVersion);
                BadlandComponent.WP8IappInterface.GetInstance().UpdateProducts = new UpdateProducts(IAP_UpdateProducts);
                BadlandComponent.WP8IappInterface.GetInstance().GetProductName = new GetProductName(IAP_GetProductName);
                BadlandComponent.WP8IappInterface.GetInstance().GetProductPrice = new GetProductPrice(IAP_GetProductPrice);
                BadlandComponent.WP8IappInterface.GetInstance().GetProductDescription = new GetProductDescription(IAP_GetProductDescription);
                BadlandComponent.WP8IappInterface.GetInstance().RestoreProduct = new RestoreProduct(IAP_RestoreProduct);
                BadlandComponent.WP8IappInterface.GetInstance().PurchaseItem = new PurchaseItem(IAP_PurchaseItem);
                BadlandComponent.WP8IappInterface.GetInstance().GetPurchaseCount = new GetPurchaseCount(IAP_GetPurchaseCount);

                // Register the System Interface callback
                BadlandComponent.WP8SystemInterface.GetInstance().IsLowMemoryDevice = new IsLowMemoryDevice(System_IsLowMemoryDevice);
                BadlandComponent.WP8SystemInterface.GetInstance().GetCurrentLanguage = new GetCurrentLanguage(System_GetCurrentLanguage);
                BadlandComponent.WP8SystemInterface.GetInstance().GetVersionString = new GetVersionString(System_GetVersionString);
                BadlandComponent.WP8SystemInterface.GetInstance().UserDidSignificantEvent = new UserDidSignificantEvent(System_UserDidSignificantEvent);
                BadlandComponent.WP8SystemInterface.GetInstance().CheckIfConditionsMetAndRate = new CheckIfConditionsMetAndRate(System_CheckIfConditionsMetAndRate);

                // Register the Message Box callback
                BadlandComponent.WP8MessageBoxHandler.GetInstance().ShowYesNoMessageBox = new YesNoReturn(MsgBox_YesNoReturn);

                // Register the Flurry callback
                BadlandComponent.WP8FlurryHandler.GetInstance().LogEvent = new LogEvent(Flurry_LogEvent);
                BadlandComponent.WP8FlurryHandler.GetInstance().LogTimedEvent = new LogTimedEvent(Flurry_LogTimedEvent);
                BadlandComponent.WP8FlurryHandler.GetInstance().EndTimedEvent = new EndTimedEvent(Flurry_EndTimedEvent);
            }
        }

        /// <summary>
        /// Runs the tile update before suspending the renderer, because the tile text queries the
        /// interop's progress counters.
        /// </summary>
        void OnSuspend(object sender, EventArgs e)
        {
            updateLiveTile();
            m_d3dInterop.OnSuspend();
        }

        void OnResume(object sender, EventArgs e)
        {
            m_d3dInterop.OnResume();
        }

        /// <summary>
        /// Being obscured, for example by the lock screen, reuses the renderer's suspend and resume
        /// calls without touching the tile.
        /// </summary>
        void OnObscured(object sender, EventArgs e)
        {
            m_d3dInterop.OnSuspend();
        }

        void OnUnobscured(object sender, EventArgs e)
        {
            m_d3dInterop.OnResume();
        }

        /// <summary>
        /// If the native side returns true the back navigation is cancelled and the game handles
        /// it; while the popup is visible the event is left for the popup and default handling.
        /// </summary>
        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            if (popupVisible == false)
            {
                e.Cancel = m_d3dInterop.OnBackKeyPress();
            }
        }

        // KeyboardDelegate on2 TextBox
        public void OnKeyDown(object sender, KeyEventArgs e)
        {
            ModifierKeys modifiers = Keyboard.Modifiers;

            // Only Escape, Back and Enter become special key events and are marked handled; any
            // other key goes into the text box and is sent as text on key up.
            switch (e.Key)
            {
                case Key.Escape:
                    {
                        m_d3dInterop.OnCocos2dKeyEvent(Cocos2dKeyEvent.KEYPAD_ESCAPE);
                        e.Handled = true;
                        break;
                    }
                case Key.Back:
                    {
                        m_d3dInterop.OnCocos2dKeyEvent(Cocos2dKeyEvent.KEYPAD_BACKSPACE);
                        e.Handled = true;
                        break;
                    }
                case Key.Enter:
                    {
                        m_d3dInterop.OnCocos2dKeyEvent(Cocos2dKeyEvent.KEYPAD_ENTER);
                        e.Handled = true;
                        break;
                    }
                default:
                    break;
            }
        }

        public void OnKeyUp(object sender, KeyEventArgs e)
        {
            // MaxLength 1 limits the text to one typed character; it is sent even when empty and
            // then cleared so the next keystroke fits.
            m_d3dInterop.OnCocos2dKeyEvent(Cocos2dKeyEvent.KEYPAD_NORMAL, m_textBox.Text);
            m_textBox.Text = "";
        }

        public void OnCocos2dEvent(Cocos2dEvent theEvent)
        {
            // The native event can arrive off the UI thread; BeginInvoke runs the UI changes there
            // without making the caller wait.
            Dispatcher.BeginInvoke(() =>
            {
                switch (theEvent)
                {
                    case Cocos2dEvent.KEYBOARD_SHOW:
                        {
                            // The do/while(false) runs the block exactly once and just groups its
                            // statements.
                            do
                            {
                                if (m_textBox == null)
                                {
                                    // An invisible 1x1 box that can still take focus, so focusing
                                    // it brings up the on-screen keyboard without showing a
                                    // visible control.
                                    m_textBox = new TextBox();
                                    m_textBox.Opacity = 0;
                                    m_textBox.Width = 1;
                                    m_textBox.Height = 1;
                                    m_textBox.MaxLength = 1;
                                    m_textBox.KeyDown += new KeyEventHandler(OnKeyDown);
                                    m_textBox.KeyUp += new KeyEventHandler(OnKeyUp);

                                    LayoutRoot.Children.Add(m_textBox);
                                }

                                // Focus runs even when the box already exists, so a repeated
                                // KEYBOARD_SHOW brings the keyboard back.
                                m_textBox.Focus();
                            }
                            while (false);
                            break;
                        }
                    case Cocos2dEvent.KEYBOARD_HIDE:
                        {
                            do
                            {
                                if (m_textBox != null)
                                {
                                    LayoutRoot.Children.Remove(m_textBox);
                                }
                                // Clearing the field makes the next KEYBOARD_SHOW build a fresh
                                // box with fresh key handlers.
                                m_textBox = null;
                            }
                            while (false);
                            break;
                        }
                }
            });
        }

        /// <summary>
        /// Longer text for the wide tile's back, with achievements added, for example "Clones: 12
        /// Levels: 5/40\nMissions: 3/90\nAchievements: 2/30".
        /// </summary>
        private string getLiveTileText()
        {
            return "Clones: " + m_d3dInterop.getNumClonesSaved()
                 + " Levels: " + m_d3dInterop.getNumLevelsCompleted() + "/" + m_d3dInterop.getTotalNumLevels()
                 + "\nMissions: " + m_d3dInterop.getNumMissionsCompleted() + "/" + m_d3dInterop.getTotalNumMissions()
                 + "\nAchievements: " + m_d3dInterop.getNumAchievementsCompleted() + "/" + m_d3dInterop.getTotalNumAchievements();
        }

        /// <summary>
        /// Shorter three-line version for the medium tile's back.
        /// </summary>
        private string getLiveTileTextShort()
        {
            return "Clones: " + m_d3dInterop.getNumClonesSaved()
                 + "\nLevels: " + m_d3dInterop.getNumLevelsCompleted() + "/" + m_d3dInterop.getTotalNumLevels()
                 + "\nMissions: " + m_d3dInterop.getNumMissionsCompleted() + "/" + m_d3dInterop.getTotalNumMissions();
        }

        /// <summary>
        /// Only used when a new tile is created, since only a new tile needs its three background
        /// images set.
        /// </summary>
        private ShellTileData CreateFlipTileData()
        {
            FlipTileData fliptileData = new FlipTileData();

            fliptileData.BackContent = getLiveTileTextShort();
            fliptileData.WideBackContent = getLiveTileText();
            fliptileData.SmallBackgroundImage = new Uri("/Assets/Tiles/LiveTileSmall.png", UriKind.Relative);
            fliptileData.BackgroundImage = new Uri("/Assets/Tiles/LiveTileMedium.png", UriKind.Relative);
            fliptileData.WideBackgroundImage = new Uri("/Assets/Tiles/LiveTileLarge.png", UriKind.Relative);

            return fliptileData;
        }

        private void updateLiveTile()
        {
            bool hasTile = false;
            // Existing tiles get new back text only; the properties left unset in this
            // FlipTileData keep their current images.
            foreach (ShellTile tile in ShellTile.ActiveTiles)
            {
                hasTile = true;

                // update existing tile
                FlipTileData fliptileData = new FlipTileData();
                fliptileData.BackContent = getLiveTileTextShort();
                fliptileData.WideBackContent = getLiveTileText();

                tile.Update(fliptileData);
            }

            if (hasTile == false)
            {
                // create new tile
                Uri currentUri = new Uri("/MainPage.xaml?tile=flip", UriKind.Relative);
                ShellTileData tileData = CreateFlipTileData();
                // Creates the tile with wide-size support turned on; its navigation URI opens
                // MainPage with a tile=flip query.
                ShellTile.Create(currentUri, tileData, true);
            }

        }
    }
}
