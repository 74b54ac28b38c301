// Stand-in for Unity IAP's product kinds.
namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable }
}
