// The strongly-typed class of AppResources.resx, in the form its designer generates.

namespace BADLAND.Resources
{
    using System.Resources;

    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public class AppResources
    {
        private static ResourceManager resourceMan;

        /// <summary>
        ///   Public so that LocalizedStrings can create an instance for binding.
        /// </summary>
        public AppResources()
        {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        public static ResourceManager ResourceManager
        {
            get
            {
                if (ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new ResourceManager("BADLAND.Resources.AppResources", typeof(AppResources).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to LeftToRight.
        /// </summary>
        public static string ResourceFlowDirection
        {
            get { return ResourceManager.GetString("ResourceFlowDirection"); }
        }

        /// <summary>
        ///   Looks up a localized string similar to en-US.
        /// </summary>
        public static string ResourceLanguage
        {
            get { return ResourceManager.GetString("ResourceLanguage"); }
        }
    }
}
