/*
 * Holds the lowercase command names, modifiers and key names that the command classes compare
 * parsed input against. Some values repeat under different names: FlagOn and ModeOn are both on,
 * FlagOff and ModeOff are both off, and FlagLicenseModeCheck and ModeCheck are both check. Either
 * member of such a pair matches the same input.
 */
namespace Enterprise.Melnotec.Implementation
{
    public static class CommandLineConstants
    {
        /// <summary>
        /// Values must stay lowercase, because TracesCommandBase and SilentDetectCommand lowercase
        /// the input and then switch on these constants, so an uppercase value would never match.
        /// </summary>
        public const string FlagOn = "on";

        public const string FlagOff = "off";

        public const string FlagClear = "clear";

        public const string FlagScanAv = "av";

        /// <summary>
        /// The only component key that the silentdetect command accepts.
        /// </summary>
        public const string FlagScanAp = "ap";

        public const string FlagScanWmuf = "wmuf";
        
        public const string FlagScanEml = "eml";

        public const string FlagLicenseModeCheck = "check";

        public const string FlagLicenseModeDelete = "del";
        public const string FlagCreate = "create";

        public const string ModeOn = "on";
        public const string ModeOff = "off";
        public const string ModeCheck = "check";

        public const string ScanCommand = "scan";
        public const string UpdateCommand = "update";
        public const string LicenseCommand = "license";
        public const string ProductStateCommand = "productstate";
        public const string TracesCommand = "traces";
        public const string DumpsCommand = "dumps";
        public const string SetSafescanCommand = "safescan";
        public const string CompIdCommand = "compid";
        public const string SilentdetectCommand = "silentdetect";
        public const string ProductInfoCommand = "productinfo";
        public const string ProductStartStopCommand = "product";

        public const string FlagProductStart = "start";        
        public const string FlagProductStop = "stop";
        public const string FlagProductLight = "light"; 

        /// <summary>
        /// The update commands accept this as their only key, and it must have a value naming the
        /// report file.
        /// </summary>
        public const string KeyReportFile = "ra";

        public const string KeyWmufUrl = "url";

        public const string KeyScanFileList = "lst";

        public const string KeyAddLicense = "add";

        /// <summary>
        /// Despite the Key prefix, the traces command expects this as its first positional item,
        /// followed by the destination folder.
        /// </summary>
        public const string KeyCopyTo = "copyto";

        public const string KeyTimeout = "timeout";

        public const string KeyMaxTime = "maxtime";

        /// <summary>
        /// Indicates whether to run AV scan engines in multiple processes.
        /// </summary>
        public const string Parallel = "parallel";

        public const string EnableDebugCommand = "enabledebug";
    }
}
