// Stand-in for the object store of the maker's Enterprise.ObjectStore library: keeps each stored file's content in memory.
using System.IO;

namespace Enterprise.ObjectStore
{
    public sealed class MemoryObjectStore : IObjectStore
    {
        public IStoreObject StoreFile(string path)
        {
            return new StoreObject(File.ReadAllBytes(path));
        }

        private sealed class StoreObject : IStoreObject
        {
            private readonly byte[] _content;

            public StoreObject(byte[] content)
            {
                _content = content;
            }

            public Stream OpenRead()
            {
                return new MemoryStream(_content, false);
            }
        }
    }
}
