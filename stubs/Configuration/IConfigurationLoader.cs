// Stand-in for IConfigurationLoader of the maker's Enterprise.Configuration library.
namespace Enterprise.Configuration
{
    public interface IConfigurationLoader
    {
        T Load<T>();
    }
}
