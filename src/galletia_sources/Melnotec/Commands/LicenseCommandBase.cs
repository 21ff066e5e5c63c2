/*
 * Implements a license command that takes one of the add, check or del keys and turns the outcome
 * into a command result. Subclasses supply the actual check, add and remove operations, and this
 * class only routes by key and translates codes. An add result passes through two tables: a status
 * code from the licensing layer becomes a Melnotec result code, which then becomes the
 * process-level ResultCode. A successful add or check returns the days left until expiration as
 * the integer result instead of a ResultCode. Break requests are ignored while the add key is
 * present.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Enterprise.Common;
using Enterprise.Common.Collections;
using Enterprise.Common.ExtensionAlgorithms;
using Enterprise.Eka.Interfaces.Licensing;
using Enterprise.Melnotec.Implementation;
using Enterprise.Melnotec.Interface;

using LicenseOperationResult = Enterprise.Melnotec.Interface.LicenseOperationResult;

namespace Enterprise.Melnotec.Commands
{
    public abstract class LicenseCommandBase : MelnotecCommandBase
    {
        private const string AddKeyName = "add";
        private const string CheckKeyName = "check";
        private const string DeleteKeyName = "del";

        /// <summary>
        /// Translates licensing-layer status codes into Melnotec result codes. A status missing
        /// from this table falls back to Fail in ToMelnotecLicenseOperationResult. A missing or
        /// empty license file and a missing license both map to NoLicense.
        /// </summary>
        private static readonly IDictionary<LicenseOperationStatusCode,
                LicenseOperationResultCode>
            LicenseStatusMapper =
                new Dictionary<LicenseOperationStatusCode,
                    LicenseOperationResultCode>
                      {
                          {
                              LicenseOperationStatusCode.LicenseFileNotFoundOrEmpty,
                              LicenseOperationResultCode.NoLicense
                              },
                          {
                              LicenseOperationStatusCode.LicenseDoesntExist,
                              LicenseOperationResultCode
                              .NoLicense
                              },
                          {
                              LicenseOperationStatusCode.KeyMismatch,
                              LicenseOperationResultCode.KeyNotMatch
                              },
                          {
                              LicenseOperationStatusCode.InvalidSignature,
                              LicenseOperationResultCode.KeyCorrupted
                              },
                          {
                              LicenseOperationStatusCode.ActivationKeyCorrupted,
                              LicenseOperationResultCode.
                              KeyCorrupted
                              },
                          {
                              LicenseOperationStatusCode.LicenseKeyCorrupted,
                              LicenseOperationResultCode.KeyCorrupted
                              },
                          {
                              LicenseOperationStatusCode.ActivationKeyBlacklisted,
                              LicenseOperationResultCode
                              .KeyIsBlacklisted
                              }
                      };

        /// <summary>
        /// Final translation to ResultCode. It is indexed directly, so a result code absent from
        /// the table throws KeyNotFoundException. NoLicense maps to ResultCode.Ok, so a check or
        /// del that reports no license still yields Ok rather than an error code.
        /// </summary>
        private static readonly IDictionary<LicenseOperationResultCode,
            ResultCode> LicenseResultMapper =
                new Dictionary<LicenseOperationResultCode, ResultCode>
                    {
                        { LicenseOperationResultCode.Ok, ResultCode.Ok },
                        { LicenseOperationResultCode.NoLicense, ResultCode.Ok },
                        { LicenseOperationResultCode.CommandNotSupported, ResultCode.CommandNotSupported },
                        { LicenseOperationResultCode.Fail, ResultCode.Fail },
                        { LicenseOperationResultCode.KeyCorrupted, ResultCode.KeyCorrupted },
                        { LicenseOperationResultCode.KeyIsBlacklisted, ResultCode.KeyInBlst },
                        { LicenseOperationResultCode.KeyNotMatch, ResultCode.KeyNotMatch },
                        { LicenseOperationResultCode.InvalidPath, ResultCode.InvalidPath }
                        };


        protected abstract LicenseOperationResult CheckLicense();

        /// <summary>
        /// Returns the licensing layer's own LicenseOperationResult type, not the Melnotec one
        /// aliased above; ToMelnotecLicenseOperationResult converts between the two.
        /// </summary>
        protected abstract Eka.Interfaces.Licensing.LicenseOperationResult AddLicense(
            LicenseOperationParameters parameters);

        protected abstract LicenseOperationResultCode RemoveLicense();

        /// <summary>
        /// Returns false whenever the add key is present, so Break does nothing during an add. With
        /// no keys, or with check or del, the command is breakable.
        /// </summary>
        protected override bool IsBreakable(CommandLineParameters parameters)
        {
            return !parameters.Keys.Any() ||
                   !parameters.Keys.ContainsKey(AddKeyName);
        }

        protected override MelnotecCommandResult InternalExecute(
            CommandLineParameters parameters)
        {
            // Keys are tested in the order add, check, del, and the first one found decides the
            // operation.
            if (parameters.Keys.ContainsKey(AddKeyName))
            {
                LicenseOperationResult addOperationResult;
                try
                {
                    // The add key's value is handed to the subclass along with the whole parameter
                    // set.
                    Eka.Interfaces.Licensing.LicenseOperationResult result =
                        AddLicense(
                            new LicenseOperationParameters(
                                parameters,
                                parameters.Keys[AddKeyName]));
                    // When the key was added, this re-runs CheckLicense, so the reported day count
                    // comes from the license as it is now installed.
                    addOperationResult = ToMelnotecLicenseOperationResult(result);
                }
                catch (Exception exception)
                {
                    // Only directory, drive, file-not-found and path-too-long exceptions become
                    // InvalidPath. Anything else is rethrown to the handler that Execute in the
                    // base class wraps around InternalExecute.
                    if (!IsPathInvalidException(exception))
                    {
                        throw;
                    }
                    addOperationResult =
                        new LicenseOperationResult(LicenseOperationResultCode.InvalidPath);
                }

                if (addOperationResult.ResultCode != LicenseOperationResultCode.Ok)
                {
                    // For example, a status of InvalidSignature became KeyCorrupted, which maps
                    // here to ResultCode.KeyCorrupted.
                    return new MelnotecCommandResult(LicenseResultMapper[addOperationResult.ResultCode]);
                }
                // Success returns the raw day count instead of a ResultCode; for example, 30 days
                // left yields a Result of 30.
                return new MelnotecCommandResult(addOperationResult.DayTillExpiration);
            }
            if (parameters.Keys.ContainsKey(CheckKeyName))
            {
                LicenseOperationResult resultingObject = CheckLicense();
                if (resultingObject.ResultCode != LicenseOperationResultCode.Ok)
                {
                    return new MelnotecCommandResult(LicenseResultMapper[resultingObject.ResultCode]);
                }
                return new MelnotecCommandResult(resultingObject.DayTillExpiration);
            }
            if (parameters.Keys.ContainsKey(DeleteKeyName))
            {
                // Removal yields only a code, so del never returns a day count.
                return new MelnotecCommandResult(LicenseResultMapper[RemoveLicense()]);
            }
            // Reached when none of add, check or del is present.
            throw new ArgumentException("Unknown key for license command has been found.");
        }

        /// <summary>
        /// Restricts the keys to add, check and del and rejects combinations of them.
        /// </summary>
        protected override void ValidateParameters(CommandLineParameters parameters)
        {
            parameters.CheckThatContainsOnlySpecifiedKeys(
                AddKeyName,
                CheckKeyName,
                DeleteKeyName);
            parameters.CheckThatContainsOnlyOneFromMutuallyExclusiveKeys(
                AddKeyName,
                CheckKeyName,
                DeleteKeyName);
        }

        private LicenseOperationResult ToMelnotecLicenseOperationResult(
            Eka.Interfaces.Licensing.LicenseOperationResult result)
        {
            // Only KeyAdded triggers a fresh check. Every other status goes through
            // LicenseStatusMapper with Fail as the fallback, so an unlisted status code yields
            // Fail.
            if (result.Status == LicenseOperationStatus.KeyAdded)
            {
                return CheckLicense();
            }
            return new LicenseOperationResult(
                LicenseStatusMapper.Get(result.StatusCode,
                                         LicenseOperationResultCode.Fail));
        }

        /// <summary>
        /// Classifies the System.IO exceptions that signal a bad path rather than a licensing
        /// problem.
        /// </summary>
        private static bool IsPathInvalidException(Exception exception)
        {
            return exception is System.IO.DirectoryNotFoundException ||
                   exception is System.IO.DriveNotFoundException ||
                   exception is System.IO.FileNotFoundException ||
                   exception is System.IO.PathTooLongException;
        }
    }
}
