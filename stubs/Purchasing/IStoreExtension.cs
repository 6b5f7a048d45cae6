// Stand-in for UnityEngine.Purchasing.IStoreExtension (Unity IAP): marker of a store's extension.
namespace UnityEngine.Purchasing
{
    public interface IStoreExtension
    {
    }
}
