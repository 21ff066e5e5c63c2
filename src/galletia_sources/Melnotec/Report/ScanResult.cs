/*
 * Lowercase status texts for scan reports. Because they are constants, their values are copied
 * into compiled callers, so other assemblies see a changed value only after they are rebuilt.
 */
namespace Enterprise.Melnotec.Report
{
    public static class ScanResult
    {
        public const string Detected = "detected";
        public const string Ok = "ok";
        public const string ProcessingError = "processing error";
        public const string Timeout = "timeout";
        public const string PasswordProtected = "password protected";
        public const string Cancelled = "cancelled";
        public const string Undefined = "undefined";
    }
}
