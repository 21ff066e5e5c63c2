/*
 * Merges two update result codes into one overall outcome, checking rules in a fixed order so the
 * first matching rule wins. Both results must report no updates found to give NothingToUpdate; for
 * example OK with NoUpdatesWhereFound gives Ok. Otherwise a failure decides the outcome: an
 * expired license on either side wins over corrupted bases, and any other mix falls to
 * UpdateFailed. Combine never returns RebootIsNeeded.
 */
using Enterprise.Configuration.Subsets.Updates;

namespace Enterprise.Melnotec.Interface
{
    public static class UpdateResultCodeExtension
    {
        public static UpdateOperationResult Combine(this UpdateResultCode thisResult, UpdateResultCode otherResult)
        {
            if (IsNothingToUpdate(thisResult) && IsNothingToUpdate(otherResult))
            {
                return UpdateOperationResult.NothingToUpdate;
            }

            if (IsOk(thisResult) && IsOk(otherResult))
            {
                return UpdateOperationResult.Ok;
            }

            // Runs before the corrupted-bases check, so LicenseExpired with CorruptedBases yields
            // LicensingError.
            if (IsLicenseExpired(thisResult) || IsLicenseExpired(otherResult))
            {
                return UpdateOperationResult.LicensingError;
            }

            if (IsCorruptedBases(thisResult) || IsCorruptedBases(otherResult))
            {
                return UpdateOperationResult.BasesCorrupted;
            }

            return UpdateOperationResult.UpdateFailed;
        }

        private static bool IsNothingToUpdate(UpdateResultCode? updateStatus)
        {
            return updateStatus == UpdateResultCode.NoUpdatesWhereFound;
        }

        private static bool IsOk(UpdateResultCode? updateStatus)
        {
            // A run that found no updates still counts as a success, which lets OK plus
            // NoUpdatesWhereFound combine to Ok.
            return updateStatus == UpdateResultCode.OK || IsNothingToUpdate(updateStatus);
        }

        private static bool IsLicenseExpired(UpdateResultCode? updateStatus)
        {
            return updateStatus == UpdateResultCode.LicenseExpired;
        }

        private static bool IsCorruptedBases(UpdateResultCode? updateStatus)
        {
            return updateStatus == UpdateResultCode.CorruptedBases || updateStatus == UpdateResultCode.InvalidFormatUpdate;
        }
    }
}
