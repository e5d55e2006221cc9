using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MobileTicket.Forms.Content.Models;
using MobileTicket.Forms.Content.ViewModels;
using Braverix.MTicket.Shared.ConfigVersion;
using Braverix.MTicket.Shared.Transport;

namespace MobileTicket.Forms.ExtensionMethods
{
    public static class ConfigurationVersionExtension
    {
        public static IEnumerable<ProductOrderItem> ToProductOrderItems(this ProductsConfigurationVersion configurationVersion, ProductOrderType type)
        {

            var products = configurationVersion.GetProducts();

            // Keeps products of the requested type whose sale window contains now. A null
            // SaleEndDate means the sale never ends.
            foreach (var product in products.Where(x => x.TypeId == (int)type && (x.SaleEndDate == null || x.SaleEndDate.Value >= DateTimeOffset.UtcNow) && x.SaleStartDate <= DateTimeOffset.UtcNow))
            {
                var p = new ProductOrderItem();
                p.Id = product.Id;
                p.Name = product.Name;
                p.Description = product.Description;
                p.Quantity = 0;
                // Takes the newest price whose ApplicationDate is strictly in the past. With no
                // such price the amount is zero. For example, prices dated last month at 2 and
                // next week at 3 give 2.
                p.Price = product.Prices.OrderByDescending(x => x.ApplicationDate).FirstOrDefault(x => x.ApplicationDate < DateTime.UtcNow)?.Amount ?? decimal.Zero;
                p.Picture = product.ImageContentBytes;
                p.DisplayOrder = product.DisplayOrder;

                // Lazily evaluated, so the culture and the clock are read when the sequence is
                // enumerated, not when this is called.
                yield return p;
            }
        }

        public static IEnumerable<ProductOrderItem> ToDisplayOrderedProductOrderItems(this ProductsConfigurationVersion configurationVersion, ProductOrderType type)
        {
            var items = configurationVersion.ToProductOrderItems(type);

            // Products without a display order are sorted after all numbered ones.
            return items.OrderBy(x => x.DisplayOrder, new ProductDisplayOrderComparer());
        }

        #region GetProductProperties

        /// <summary>
        /// Retrieve porduct name from configuration version
        /// </summary>
        /// <param name="configurationVersion">Products configuration where to retrieve data</param>
        /// <param name="productId">Product identifier</param>
        /// <returns></returns>
        public static string GetProductName(this ProductsConfigurationVersion configurationVersion, int productId)
        {
            // First throws when the id is not in the current-language list.
            var product = (from x in configurationVersion.GetProducts()
                           where x.Id == productId
                           select x).First();

            return product.Name;
        }

        /// <summary>
        /// Retrieve porduct description from configuration version
        /// </summary>
        /// <param name="configurationVersion">Products configuration where to retrieve data</param>
        /// <param name="productId">Product identifier</param>
        /// <returns></returns>
        public static string GetProductDescription(this ProductsConfigurationVersion configurationVersion, int productId)
        {
            // Throws like GetProductName when the id is absent.
            var product = (from x in configurationVersion.GetProducts()
                           where x.Id == productId
                           select x).First();

            return product.Description;
        }

        /// <summary>
        /// Retrieve porduct type from configuration version
        /// </summary>
        /// <param name="configurationVersion">Products configuration where to retrieve data</param>
        /// <param name="productId">Product identifier</param>
        /// <returns></returns>
        public static ProductOrderType? GetProductType(this ProductsConfigurationVersion configurationVersion, int productId)
        {
            var product = (from x in configurationVersion.GetProducts()
                           where x.Id == productId
                           select x).FirstOrDefault();

            // Null when the product is not found. TypeId is cast without checking that it is
            // defined in ProductOrderType.
            return (ProductOrderType?)product?.TypeId;
        }

        /// <summary>
        /// Check if, is is current date-time , the product can be used
        /// /// </summary>
        /// <param name="configurationVersion">Products configuration where to retrieve data</param>
        /// <param name="productId">Product identifier</param>
        /// <returns>True if is date and time whithin usable range</returns>
        public static bool IsProductInUsablePeriod(this ProductsConfigurationVersion configurationVersion, int productId, DateTimeOffset dateTime)
        {
            var product = (from x in configurationVersion.GetProducts()
                           where x.Id == productId
                           select x).FirstOrDefault();

            // An unknown product, or one with no periods, is treated as always usable. Otherwise
            // some period must match the weekday and local time of day, with both ends inclusive.
            return product == null
                || product.UsablePeriods == null
                || !product.UsablePeriods.Any()
                || product.UsablePeriods.Where(x => x.DayOfWeek == dateTime.DayOfWeek)
                    .Where(x => dateTime.ToLocalTime().TimeOfDay >= x.FromTime && dateTime.ToLocalTime().TimeOfDay <= x.ToTime).Any();
        }

        /// <summary>
        /// Retrieve porduct display order from configuration version
        /// <param name="configurationVersion">Products configuration where to retrieve data</param>
        /// <param name="productId">Product identifier</param>
        /// <returns></returns>
        public static int? GetDisplayOrder(this ProductsConfigurationVersion configurationVersion, int productId)
        {
            var product = (from x in configurationVersion.GetProducts()
                           where x.Id == productId
                           select x).FirstOrDefault();

            return product?.DisplayOrder;
        }

        #endregion

        #region PrivateMethods

        /// <summary>
        /// Retrieve product list in current culture language
        /// </summary>
        /// <param name="configurationVersion">Products configuration where to retrieve data</param>
        /// <returns></returns>
        private static IEnumerable<Product> GetProducts(this ProductsConfigurationVersion configurationVersion)
        {
            // load language
            var cultureInfo = CultureInfo.CurrentCulture;

            IEnumerable<Product> products;

            // preventing NRE due to deserialization
            if (configurationVersion.ProductsByCulture != null)
            {
                // if can not found product in current culture, fallback to english
                products = configurationVersion.ProductsByCulture.ContainsKey(cultureInfo.TwoLetterISOLanguageName) ?
                configurationVersion.ProductsByCulture[cultureInfo.TwoLetterISOLanguageName] :
                configurationVersion.ProductsByCulture["en"];
            }
            else
            {
                products = new Product[] { };
            }

            return products;
        }

        #endregion

        private class ProductDisplayOrderComparer : IComparer<int?>
        {
            public int Compare(int? x, int? y)
            {
                // A null sorts after any value, and two nulls also report 1. OrderBy still handles
                // this because its sort is stable.
                if (!x.HasValue) return 1;
                if (!y.HasValue) return -1;

                if (x > y) return 1;
                if (x < y) return -1;

                return 0;
            }
        }
    }
}
