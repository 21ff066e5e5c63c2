namespace Enterprise.Melnotec.Implementation
{
    public enum ResultCode
    {
        // Used in many commands
        Ok = 0,
        /// <summary>
        /// NoLicense, HasDumps and Dump share Ok's value 0, so they compare equal to Ok, and
        /// ToString of 0 may give any of the four names.
        /// </summary>
        NoLicense = 0,
        HasDumps = 0,
        Dump = 0,

        /// <summary>
        /// Every name set to 1 here and below is one value, so a switch can hold a case for only
        /// one of them.
        /// </summary>
        HasNoDumps = 1,
        NothingToUpdate = 1,

        // Used in traces command
        ComponentOff = 1,

        // Used in scan command
        AllDetection = 2,
        UpdateNeedReboot = 2,
        FilesHaveNotCopied = 2,

        PartialDetection = 3,

        ProcessingErrors = 5,

        UncategorizedFiles = 7,

        // Used in silent detect command
        ModeIsOn = 9,
        ModeIsOff = 10,

        // Used in many commands
        CommandNotSupported = -1,

        // Commands: All (?).
        InvalidSyntax = -2,
        IllegalArguments = InvalidSyntax,
        Fail = -3,

        LicenseError = -4,

        UpdateFailed = -5,

        BasesCorrupted = -6,

        KeyInBlst = -7,

        KeyCorrupted = -8,

        // Commands: PState, Scan
        ProductNotReady = -9,

        // We use this result code on scan action when specified file path is not valid.
        InvalidPath = -10,
        KeyNotMatch = -13,

        // We use this result code on scan action when executing operations take too long and timeout passed.
        Timeout = -14,

        // We use this result code on scan action when scanner process crashes.
        ProcessCrash = -20,

        /// <summary>
        /// UserAbort is BreakOk, 240, so a test for either also matches the other.
        /// </summary>
        BreakOk = 240,
        UserAbort = BreakOk,

        // We use this result code only if scanner cannot execute command because invalid scan results made product inconsistent.
        BreakFailed = 239,
        CommandTimeout = BreakFailed,

        // This result code is only used to notify caller that command could not be executed because another facade instance is running.
        // In such case we just notify caller to retry later.
        FacadeAlreadyRunning = 238
    }
}
