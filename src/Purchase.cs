/*
 * Wraps the phone store's in-app product API: it loads product listings, exposes each product's
 * name, price and description, buys or restores products, and keeps a per-product purchase count
 * in isolated storage settings. updateProducts must finish before the getters return real values,
 * before restoreProduct succeeds and before purchaseItem can find a product id. Both purchaseItem
 * and restoreProduct record ownership through addPurchase. purchaseItem is async void, so callers
 * read its outcome through GetLastPurchaseResult instead of awaiting it.
 */
using System;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Info;
using Microsoft.Phone.Shell;
using Windows.ApplicationModel.Store;

namespace BADLAND
{
    public class Purchase
    {
        public const int PURCHASE_FAILED = 0;
        public const int PURCHASE_SUCCESS = 1;	    //purchase had succeeded
        public const int PURCHASE_ALREADY_OWNED = 2;	    //purchase failed because the item was already owned

        /// <summary>
        /// Stays null until the first successful load; the getters then hit a null reference, catch
        /// it and return an empty string.
        /// </summary>
        private ListingInformation mListings = null;
        private int mLastPurchaseResult;
        /// <summary>
        /// Set only once a listing load completes, and it gates restoreProduct.
        /// </summary>
        private bool productsUpdated = false;

        /// <summary>
        /// Async void, so the caller continues at the first await with no completion signal. If the
        /// load throws, the exception is swallowed and mListings keeps its previous value.
        /// </summary>
        public async void updateProducts()
        {
            try
            {
                mListings = await CurrentApp.LoadListingInformationAsync();

                try
                {
                    foreach (var product in mListings.ProductListings)
                    {
                    }
                    productsUpdated = true;
                }
                catch (Exception e)
                {
                    return;
                }
            }
            catch (Exception e)
            {
            }
        }

        public Purchase()
        {
        }

        public string getProductName(String key)
        {
            try
            {
                // An unknown key makes the indexer throw, which the catch turns into an empty
                // string.
                return mListings.ProductListings[key].Name;
            }
            catch (Exception e)
            {
                return String.Empty;
            }
        }

        public string getProductPrice(String key)
        {
            try
            {
                return mListings.ProductListings[key].FormattedPrice;
            }
            catch (Exception e)
            {
                return String.Empty;
            }
        }

        public string getProductDescription(String key)
        {
            try
            {
                return mListings.ProductListings[key].Description;
            }
            catch (Exception e)
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Returns false until listings have loaded. After that, the license check inside
        /// addPurchase decides the result, and any exception it throws becomes false.
        /// </summary>
        public bool restoreProduct(string key)
        {
            if (productsUpdated)
            {
                try
                {
                    return addPurchase(key);
                }
                catch (Exception e)
                {
                    return false;
                }
            }
            else
                return false;
        }

        /// <summary>
        /// Keys never recorded count as 0.
        /// </summary>
        public int getPurchaseCount(string key)
        {
            IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
            if (!settings.Contains(key))
                return 0;

            return (int)settings[key];
        }

        /// <summary>
        /// A consumable whose stored count is 2 becomes 3, while a durable product is always stored
        /// as 1. The count is saved before a consumable is reported as fulfilled. An unknown key
        /// throws, and both callers catch that.
        /// </summary>
        private bool addPurchase(string key)
        {
            var license = CurrentApp.LicenseInformation.ProductLicenses[key];
            if (!license.IsActive)
                return false;

            IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
            if(license.IsConsumable && settings.Contains(key))
                settings[key] = (int)settings[key] + 1;
            else
                settings[key] = 1;
            settings.Save();

            if (license.IsConsumable)
                CurrentApp.ReportProductFulfillment(key);

            return true;
        }
         
        public async void purchaseItem(string key)
        {
            bool purchase_flag = false;
            // Reset first, so a poll made while the store dialog is pending reads PURCHASE_FAILED.
            mLastPurchaseResult = PURCHASE_FAILED;
            try
            {
                var license = CurrentApp.LicenseInformation.ProductLicenses[key];
                if (!license.IsActive)
                {
                    string productId = mListings.ProductListings[key].ProductId;
                    await CurrentApp.RequestProductPurchaseAsync(productId, false);

                    // The license is checked again after the dialog; if it is still inactive, the
                    // result stays PURCHASE_FAILED.
                    purchase_flag = addPurchase(key);
                    mLastPurchaseResult = (purchase_flag ? PURCHASE_SUCCESS : PURCHASE_FAILED);
                }
                else
                {
                    // An already active consumable is counted again without opening the store.
                    if (license.IsConsumable)
                    {
                        purchase_flag = addPurchase(key);
                        mLastPurchaseResult = (purchase_flag ? PURCHASE_SUCCESS : PURCHASE_FAILED);
                    }
                    else
                        mLastPurchaseResult = PURCHASE_ALREADY_OWNED;
                }

                // Listings are reloaded only after a recorded purchase.
                if (purchase_flag)
                    updateProducts();
            }
            catch (Exception e)
            {
                mLastPurchaseResult = PURCHASE_FAILED;
            }
        }

        /// <summary>
        /// Returns 0, 1 or 2 as defined by the constants above, and is meant to be polled after
        /// purchaseItem.
        /// </summary>
        public int GetLastPurchaseResult()
        {
            return mLastPurchaseResult;
        }
    }
}
