// Stand-in for UpdateResultCode of the maker's Enterprise.Configuration library: what an update of one component ends in.
namespace Enterprise.Configuration.Subsets.Updates
{
    public enum UpdateResultCode
    {
        OK,
        NoUpdatesWhereFound,
        LicenseExpired,
        CorruptedBases,
        InvalidFormatUpdate,
        UpdateSourceUnavailable
    }
}
