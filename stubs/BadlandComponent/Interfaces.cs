// Stands in for the native game's callback interfaces: the game calls the page through these delegates.
namespace BadlandComponent
{
    public delegate bool IsTrialVersion();
    public delegate void BuyFullVersion();
    public delegate void UpdateProducts();
    public delegate string GetProductName(string key);
    public delegate string GetProductPrice(string key);
    public delegate string GetProductDescription(string key);
    public delegate bool RestoreProduct(string key);
    public delegate int PurchaseItem(string key);
    public delegate int GetPurchaseCount(string key);

    public delegate bool IsLowMemoryDevice();
    public delegate string GetCurrentLanguage();
    public delegate string GetVersionString();
    public delegate void UserDidSignificantEvent(int times);
    public delegate void CheckIfConditionsMetAndRate();

    public delegate bool YesNoReturn(string caption, string content);

    public delegate void LogEvent(string eventName, string[] eventParams);
    public delegate void LogTimedEvent(string eventName, string[] eventParams);
    public delegate void EndTimedEvent(string eventName);

    public sealed class WP8IappInterface
    {
        private static readonly WP8IappInterface instance = new WP8IappInterface();

        public static WP8IappInterface GetInstance() { return instance; }

        public IsTrialVersion IsTrialVersion { get; set; }
        public BuyFullVersion BuyFullVersion { get; set; }
        public UpdateProducts UpdateProducts { get; set; }
        public GetProductName GetProductName { get; set; }
        public GetProductPrice GetProductPrice { get; set; }
        public GetProductDescription GetProductDescription { get; set; }
        public RestoreProduct RestoreProduct { get; set; }
        public PurchaseItem PurchaseItem { get; set; }
        public GetPurchaseCount GetPurchaseCount { get; set; }
    }

    public sealed class WP8SystemInterface
    {
        private static readonly WP8SystemInterface instance = new WP8SystemInterface();

        public static WP8SystemInterface GetInstance() { return instance; }

        public IsLowMemoryDevice IsLowMemoryDevice { get; set; }
        public GetCurrentLanguage GetCurrentLanguage { get; set; }
        public GetVersionString GetVersionString { get; set; }
        public UserDidSignificantEvent UserDidSignificantEvent { get; set; }
        public CheckIfConditionsMetAndRate CheckIfConditionsMetAndRate { get; set; }
    }

    public sealed class WP8MessageBoxHandler
    {
        private static readonly WP8MessageBoxHandler instance = new WP8MessageBoxHandler();

        public static WP8MessageBoxHandler GetInstance() { return instance; }

        public YesNoReturn ShowYesNoMessageBox { get; set; }
    }

    public sealed class WP8FlurryHandler
    {
        private static readonly WP8FlurryHandler instance = new WP8FlurryHandler();

        public static WP8FlurryHandler GetInstance() { return instance; }

        public LogEvent LogEvent { get; set; }
        public LogTimedEvent LogTimedEvent { get; set; }
        public EndTimedEvent EndTimedEvent { get; set; }
    }
}
