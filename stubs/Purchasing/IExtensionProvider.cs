// Stand-in for UnityEngine.Purchasing.IExtensionProvider (Unity IAP): gives a store's own extensions.
namespace UnityEngine.Purchasing
{
    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }
}
