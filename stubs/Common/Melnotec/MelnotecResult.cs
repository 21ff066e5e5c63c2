// Stand-in for MelnotecResult of the maker's Enterprise.Common library: what a scan of one object ends in.
namespace Enterprise.Common.Melnotec
{
    public enum MelnotecResult
    {
        OK,
        FatalError,
        ThreateningError,
        Interrupted,
        ArchivePassword,
        VirusDetected,
        SpamDetected,
        RiskDetected,
        PhishingOffline,
        PhishingHeuristicOffline,
        WebThreatMitigationOffline,
        BlstCorrupted,
        Detected,
        Disinfected,
        KnownVirus,
        PasswordProtected,
        Suspicious,
        Undefined
    }
}
