/*
 * Checks the in-app purchase callbacks against the test store. Trial state follows the marketplace
 * licence and is read again on activation. Product texts, purchases and restores depend on
 * UpdateProducts having loaded the listing first. A paid consumable is counted and then reported
 * fulfilled, while an owned durable is not bought again. The test store never activates a licence
 * on a purchase request, so a test sets IsActive itself wherever a paid purchase is wanted.
 */
using BADLAND;
using BadlandComponent;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using Windows.ApplicationModel.Store;
using Xunit;

namespace AppTests
{
    public class StoreTests
    {
        /// <summary>
        /// Taken when xUnit builds the class for each test; the calls below use it only after
        /// Phone.Start has bound the callbacks to the new page.
        /// </summary>
        private readonly WP8IappInterface iap = WP8IappInterface.GetInstance();

        [Fact]
        public void TrialFollowsTheLicenceAndBuyOpensTheStorePage()
        {
            Phone.Start();
            Assert.True(iap.IsTrialVersion());
            // TimesShown keeps rising across tests, so only the rise of one is checked.
            int shown = MarketplaceDetailTask.TimesShown;
            iap.BuyFullVersion();
            Assert.Equal(shown + 1, MarketplaceDetailTask.TimesShown);

            Microsoft.Phone.Marketplace.LicenseInformation.Trial = false;
            try
            {
                // Activation makes the app read the licence again; without it the trial flag would
                // keep its earlier value.
                PhoneApplicationService.Current.RaiseActivated();
                Assert.False(iap.IsTrialVersion());
            }
            finally
            {
                // Other tests expect a trial, so the flag is restored even if the assertion fails.
                Microsoft.Phone.Marketplace.LicenseInformation.Trial = true;
            }
        }

        [Fact]
        public void ProductInformationComesFromTheListingOnceLoaded()
        {
            // The catalogue is static and keyed, so each test lists products under keys of its
            // own; listing a key again resets its licence to inactive.
            CurrentApp.AddProduct("info", "id.info", "Clone pack", "$0.99", "Ten clones", true);
            Phone.Start();
            // Before the listing is loaded, every text is an empty string rather than an error.
            Assert.Equal("", iap.GetProductName("info"));
            Assert.Equal("", iap.GetProductPrice("info"));
            Assert.Equal("", iap.GetProductDescription("info"));

            iap.UpdateProducts();
            Assert.Equal("Clone pack", iap.GetProductName("info"));
            Assert.Equal("$0.99", iap.GetProductPrice("info"));
            Assert.Equal("Ten clones", iap.GetProductDescription("info"));
            // A key that is not in the listing also gives an empty string.
            Assert.Equal("", iap.GetProductName("unknown"));
        }

        [Fact]
        public void PurchaseCountsPaidConsumablesAndLeavesOwnedDurables()
        {
            CurrentApp.AddProduct("consumable", "id.consumable", "Clones", "$0.99", "", true);
            CurrentApp.AddProduct("durable", "id.durable", "Levels", "$1.99", "", false);
            Phone.Start();
            iap.UpdateProducts();
            // The test compares against the count it finds rather than against zero.
            int consumables = iap.GetPurchaseCount("consumable");

            // Without an active licence the request counts as failed and adds nothing.
            Assert.Equal(Purchase.PURCHASE_FAILED, iap.PurchaseItem("consumable"));
            Assert.Equal(consumables, iap.GetPurchaseCount("consumable"));

            ProductLicense licence = CurrentApp.LicenseInformation.ProductLicenses["consumable"];
            // Each paid round adds one: the count becomes consumables + 1, then + 2.
            for (int i = 1; i <= 2; i++)
            {
                licence.IsActive = true;
                Assert.Equal(Purchase.PURCHASE_SUCCESS, iap.PurchaseItem("consumable"));
                Assert.Equal(consumables + i, iap.GetPurchaseCount("consumable"));
                // The licence is inactive again, which the test store does only when fulfilment is
                // reported for a consumable, so the next purchase is not seen as owned.
                Assert.False(licence.IsActive);
            }

            CurrentApp.LicenseInformation.ProductLicenses["durable"].IsActive = true;
            int durables = iap.GetPurchaseCount("durable");
            // An active durable licence gives already-owned, and the count does not change.
            Assert.Equal(Purchase.PURCHASE_ALREADY_OWNED, iap.PurchaseItem("durable"));
            Assert.Equal(durables, iap.GetPurchaseCount("durable"));
            Assert.Equal(Purchase.PURCHASE_FAILED, iap.PurchaseItem("unknown"));
        }

        [Fact]
        public void RestoreCountsAnActiveLicenceOnlyAfterTheListingLoads()
        {
            CurrentApp.AddProduct("owned", "id.owned", "Levels", "$1.99", "", false);
            CurrentApp.AddProduct("unowned", "id.unowned", "Missions", "$1.99", "", false);
            CurrentApp.LicenseInformation.ProductLicenses["owned"].IsActive = true;
            Phone.Start();
            // Before UpdateProducts, restore gives false even though the licence is active.
            Assert.False(iap.RestoreProduct("owned"));

            iap.UpdateProducts();
            // Restoring twice leaves the count at 1, so a restore does not add to it.
            for (int i = 0; i < 2; i++)
            {
                Assert.True(iap.RestoreProduct("owned"));
                Assert.Equal(1, iap.GetPurchaseCount("owned"));
            }
            Assert.False(iap.RestoreProduct("unowned"));
            Assert.Equal(0, iap.GetPurchaseCount("unowned"));
        }
    }
}
