namespace Enterprise.Melnotec.Interface
{
    // <summary>
    // Defines interface for integration with koskop,
    // as one of its plugins. To get information about melnotec plugin.
    // </summary>
    public interface IShellInfoProvider
    {
        // <summary>
        // Melnotec plugin's commands list.
        // </summary>
        string[] Flags { get; }

        // <summary>
        // Melnotec plugin types name (corresponds to product name in the registry).
        // </summary>
        string SecurityServiceName { get; }
    }
}
