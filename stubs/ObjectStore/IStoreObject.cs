// Stand-in for IStoreObject of the maker's Enterprise.ObjectStore library.
using System.IO;

namespace Enterprise.ObjectStore
{
    public interface IStoreObject
    {
        Stream OpenRead();
    }
}
