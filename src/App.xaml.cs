using System;
using System.Diagnostics;
using System.Resources;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Info;
using Microsoft.Phone.Marketplace;
using BADLAND.Resources;

namespace BADLAND
{
    public partial class App : Application
    {

        /// <summary>
        /// Provides easy access to the root frame of the Phone Application.
        /// </summary>
        /// <returns>The root frame of the Phone Application.</returns>
        public PhoneApplicationFrame RootFrame { get; private set; }

        /// <summary>
        /// Constructor for the Application object.
        /// </summary>
        public App()
        {
            // Global handler for uncaught exceptions.
            UnhandledException += Application_UnhandledException;

            // Standard Silverlight initialization
            InitializeComponent();

            // Phone-specific initialization
            InitializePhoneApplication();

            // Language display initialization
            InitializeLanguage();

            // Show graphics profiling information while debugging.
            if (Debugger.IsAttached)
            {
                // Display the current frame rate counters.
                Application.Current.Host.Settings.EnableFrameRateCounter = true;

                // Prevent the screen from turning off while under the debugger by disabling
                // the application's idle detection.
                // Caution:- Use this under debug mode only. Application that disables user idle detection will continue to run
                // and consume battery power when the user is not using the phone.
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            }

            // The frame exists here because InitializePhoneApplication ran above; moving these
            // lines before that call would dereference a null RootFrame.
            RootFrame.Obscured    += new EventHandler<ObscuredEventArgs>(Obscured);
            RootFrame.Unobscured  += new EventHandler(Unobscured);
        }

        /// <summary>
        /// Statics are shared by every App instance; _isTrial and _isLowMemoryDevice start
        /// pessimistic (true) until Application_Launching or Application_Activated overwrites them.
        /// </summary>
        private static LicenseInformation _licenseInfo = new LicenseInformation();
        private static bool _isTrial = true;
        private static bool _isLowMemoryDevice = true;

        public bool IsTrial { get { return _isTrial; } }
        public bool IsLowMemoryDevice { get { return _isLowMemoryDevice; } }

        /// <summary>
        /// These are plain delegate properties, not events; MainPage combines its handlers into
        /// them, and invoking one while nothing is subscribed throws NullReferenceException.
        /// </summary>
        public EventHandler OnSuspend { get; set; }
        public EventHandler OnResume { get; set; }
        public EventHandler OnObscured { get; set; }
        public EventHandler OnUnobscured { get; set; }


        // Code to execute when the application is launching (eg, from Start)
        // This code will not execute when the application is reactivated
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            // The license is read again on every activation, so a purchase made while the app was
            // in the background takes effect on return.
            CheckLicense();

            // When the property is unavailable the ArgumentOutOfRangeException is swallowed and
            // _isLowMemoryDevice keeps its default of true. Example: a limit of 180 MB is below
            // 209,715,200 bytes (200 * 1024 * 1024), so the device counts as low memory.
            try
            {
                // Monitor for potential low memory limit
                long appWorkingSetLimit = (long)DeviceExtendedProperties.GetValue("ApplicationWorkingSetLimit");

                // This app has been unable to run on devices with memory size less than 200MB
                _isLowMemoryDevice = appWorkingSetLimit < (200 * 1024 * 1024);
            }
            catch (ArgumentOutOfRangeException)
            {
                // API is only available for >= 8.10
            }

            // A failure to start the analytics session is ignored so that launch always continues.
            try
            {
                FlurryWP8SDK.Api.StartSession("FLURRY_API_KEY");
            }
            catch
            {
            }
        }

        // Code to execute when the application is activated (brought to foreground)
        // This code will not execute when the application is first launched
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            // Unlike the launch path this call has no try/catch, so an exception here propagates
            // before OnResume is raised.
            FlurryWP8SDK.Api.StartSession("FLURRY_API_KEY");
            CheckLicense();
            // Throws if MainPage has not yet subscribed, for example if activation arrives before
            // the page is constructed.
            OnResume(sender, e);
        }

        // Code to execute when the application is deactivated (sent to background)
        // This code will not execute when the application is closing
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
            // Same precondition as OnResume: at least one subscriber must exist.
            OnSuspend(sender, e);
        }

        // Code to execute when the application is closing (eg, user hit Back)
        // This code will not execute when the application is deactivated
        private void Application_Closing(object sender, ClosingEventArgs e)
        {
        }

        // Code to execute if a navigation fails
        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                // A navigation has failed; break into the debugger
                Debugger.Break();
            }
        }

        // Code to execute on Unhandled Exceptions
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                // An unhandled exception has occurred; break into the debugger
                Debugger.Break();
            }
        }

        private void CheckLicense()
        {
            _isTrial = _licenseInfo.IsTrial();
        }

        // Help the application to save battery power by handling the Obscured and Unobscured events
        private void Obscured(object sender, ObscuredEventArgs e)
        {
            // Obscured and Unobscured are wired in the constructor and forwarded unconditionally;
            // a null OnObscured or OnUnobscured throws.
            OnObscured(sender, e);
        }

        private void Unobscured(object sender, EventArgs e)
        {
            OnUnobscured(sender, e);
        }

#region Phone application initialization

        // Avoid double-initialization
        private bool phoneApplicationInitialized = false;

        // Do not add any additional code to this method
        private void InitializePhoneApplication()
        {
            if (phoneApplicationInitialized)
                return;

            // Create the frame but don't set it as RootVisual yet; this allows the splash
            // screen to remain active until the application is ready to render.
            RootFrame = new PhoneApplicationFrame();
            // This handler removes itself after the first navigation, so RootVisual is assigned
            // only once.
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            // Handle navigation failures
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            // Handle reset requests for clearing the backstack
            RootFrame.Navigated += CheckForResetNavigation;

            // Ensure we don't initialize again
            phoneApplicationInitialized = true;
        }

        // Do not add any additional code to this method
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // Set the root visual to allow the application to render
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // Remove this handler since it is no longer needed
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }

        /// <summary>
        /// A Reset navigation only arms ClearBackStackAfterReset; the back stack is cleared on the
        /// following New navigation.
        /// </summary>
        private void CheckForResetNavigation(object sender, NavigationEventArgs e)
        {
            // If the app has received a 'reset' navigation, then we need to check
            // on the next navigation to see if the page stack should be reset
            if (e.NavigationMode == NavigationMode.Reset)
                RootFrame.Navigated += ClearBackStackAfterReset;
        }

        private void ClearBackStackAfterReset(object sender, NavigationEventArgs e)
        {
            // Unregister the event so it doesn't get called again
            RootFrame.Navigated -= ClearBackStackAfterReset;

            // Only clear the stack for 'new' (forward) navigations
            if (e.NavigationMode != NavigationMode.New)
                return;

            // For UI consistency, clear the entire page stack
            while (RootFrame.RemoveBackEntry() != null)
            {
                // RemoveBackEntry returns null once the stack is empty, which ends the loop.
                ; // do nothing
            }
        }

#endregion

        // Initialize the app's font and flow direction as defined in its localized resource strings.
        //
        // To ensure that the font of your application is aligned with its supported languages and that the
        // FlowDirection for each of those languages follows its traditional direction, ResourceLanguage
        // and ResourceFlowDirection should be initialized in each resx file to match these values with that
        // file's culture. For example:
        //
        // AppResources.es-ES.resx
        //    ResourceLanguage's value should be "es-ES"
        //    ResourceFlowDirection's value should be "LeftToRight"
        //
        // AppResources.ar-SA.resx
        //     ResourceLanguage's value should be "ar-SA"
        //     ResourceFlowDirection's value should be "RightToLeft"
        //
        // For more info on localizing Windows Phone apps see http://go.microsoft.com/fwlink/?LinkId=262072.
        //
        private void InitializeLanguage()
        {
            try
            {
                // Set the font to match the display language defined by the
                // ResourceLanguage resource string for each supported language.
                //
                // Fall back to the font of the neutral language if the Display
                // language of the phone is not supported.
                //
                // If a compiler error is hit then ResourceLanguage is missing from
                // the resource file.
                RootFrame.Language = XmlLanguage.GetLanguage(AppResources.ResourceLanguage);

                // Set the FlowDirection of all elements under the root frame based
                // on the ResourceFlowDirection resource string for each
                // supported language.
                //
                // If a compiler error is hit then ResourceFlowDirection is missing from
                // the resource file.
                FlowDirection flow = (FlowDirection)Enum.Parse(typeof(FlowDirection), AppResources.ResourceFlowDirection);
                RootFrame.FlowDirection = flow;
            }
            catch
            {
                // If an exception is caught here it is most likely due to either
                // ResourceLangauge not being correctly set to a supported language
                // code or ResourceFlowDirection is set to a value other than LeftToRight
                // or RightToLeft.

                if (Debugger.IsAttached)
                {
                    Debugger.Break();
                }

                // Rethrowing makes a bad ResourceLanguage or ResourceFlowDirection stop the app
                // instead of running with the wrong font or direction.
                throw;
            }
        }
    }
}
