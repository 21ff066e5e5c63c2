/*
 * Immutable description of one application whose running processes get dumped: its process name,
 * whether the 32-bit dump tool applies, and whether its absence fails the whole dump run.
 */
namespace Enterprise.Melnotec.Commands
{
    public sealed class ApplicationDescription
    {
        public ApplicationDescription(string applicationName, bool is32Bit, bool isMainProductApplication = false)
        {
            ApplicationName = applicationName;
            Is32Bit = is32Bit;
            IsMainProductApplication = isMainProductApplication;
        }

        public string ApplicationName { get; private set; }

        public bool Is32Bit { get; private set; }

        public bool IsMainProductApplication { get; private set; }
    }
}
