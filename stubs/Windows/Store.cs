// Stands in for the phone's store (billing): a catalogue the host side fills, answering unpaid.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Windows.ApplicationModel.Store
{
    public static class CurrentApp
    {
        private static readonly Dictionary<string, ProductListing> catalogue = new Dictionary<string, ProductListing>();

        public static LicenseInformation LicenseInformation { get; } = new LicenseInformation();

        // Host-side: the store lists a product under its key; its licence starts inactive.
        public static void AddProduct(string key, string productId, string name, string formattedPrice, string description, bool isConsumable)
        {
            catalogue[key] = new ProductListing { ProductId = productId, Name = name, FormattedPrice = formattedPrice, Description = description };
            LicenseInformation.Licenses[key] = new ProductLicense { IsConsumable = isConsumable };
        }

        public static Task<ListingInformation> LoadListingInformationAsync()
        {
            // Completes at once with a copy of whatever AddProduct has listed so far, where the
            // platform's call fetches the listing from the store.
            return Task.FromResult(new ListingInformation { ProductListings = new Dictionary<string, ProductListing>(catalogue) });
        }

        // Unpaid: the request completes and activates nothing.
        public static Task<string> RequestProductPurchaseAsync(string productId, bool includeReceipt)
        {
            return Task.FromResult(string.Empty);
        }

        public static void ReportProductFulfillment(string key)
        {
            ProductLicense license = LicenseInformation.Licenses[key];
            if (license.IsConsumable)
                license.IsActive = false;
        }
    }

    public class ListingInformation
    {
        public IReadOnlyDictionary<string, ProductListing> ProductListings { get; internal set; }
    }

    public class ProductListing
    {
        public string ProductId { get; internal set; }
        public string Name { get; internal set; }
        public string FormattedPrice { get; internal set; }
        public string Description { get; internal set; }
    }

    public class LicenseInformation
    {
        internal readonly Dictionary<string, ProductLicense> Licenses = new Dictionary<string, ProductLicense>();

        public IReadOnlyDictionary<string, ProductLicense> ProductLicenses { get { return Licenses; } }
    }

    public class ProductLicense
    {
        public bool IsConsumable { get; internal set; }

        // Host-side set: only a test's own call activates a licence.
        public bool IsActive { get; set; }
    }
}
