using BADLAND.Resources;

namespace BADLAND
{
    /// <summary>
    /// Provides access to string resources.
    /// </summary>
    public class LocalizedStrings
    {
        /// <summary>
        /// One static AppResources instance backs every LocalizedStrings object, including the one
        /// declared in App.xaml.
        /// </summary>
        private static AppResources _localizedResources = new AppResources();

        public AppResources LocalizedResources { get { return _localizedResources; } }
    }
}
