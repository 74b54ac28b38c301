// Stand-in for Unity IAP's store: it lists the products with a price per tier and answers every purchase unpaid.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine.Purchasing
{
    public interface IStore
    {
        string Price(string productId);
        bool Purchase(string productId);
    }

    public class StandInStore : IStore
    {
        Dictionary<string, string> prices = new Dictionary<string, string>();

        // Tier 5 costs $4.99.
        public void AddProduct(string productId, int priceTier)
        {
            prices[productId] = "$" + (priceTier - 0.01).ToString("0.00", CultureInfo.InvariantCulture);
        }

        public string Price(string productId)
        {
            string price;
            return prices.TryGetValue(productId, out price) ? price : "";
        }

        public bool Purchase(string productId)
        {
            return false;
        }
    }
}
