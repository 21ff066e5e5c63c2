// Stand-in for AttachmentStream of the maker's Enterprise.Common library: a mail attachment with its content.
namespace Enterprise.Common.Mailing
{
    public sealed class AttachmentStream<T>
    {
        public AttachmentStream(string name, string contentType, T stream)
        {
            Name = name;
            ContentType = contentType;
            Stream = stream;
        }

        public string Name { get; }

        public string ContentType { get; }

        public T Stream { get; }
    }
}
