// Stand-in for IObjectStore of the maker's Enterprise.ObjectStore library.
namespace Enterprise.ObjectStore
{
    public interface IObjectStore
    {
        IStoreObject StoreFile(string path);
    }
}
