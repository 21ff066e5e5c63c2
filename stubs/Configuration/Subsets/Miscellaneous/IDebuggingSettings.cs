// Stand-in for IDebuggingSettings of the maker's Enterprise.Configuration library.
namespace Enterprise.Configuration.Subsets.Miscellaneous
{
    public interface IDebuggingSettings
    {
        bool IsDebugModeEnabled { get; set; }

        bool IsSafeScanModeEnabled { get; set; }

        bool IsAllComplianceCategoriesShouldBeUsed { get; set; }

        bool IsAntiPhishingSilentDetectEnabled { get; set; }
    }
}
