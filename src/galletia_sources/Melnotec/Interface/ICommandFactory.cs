/*
 * Declares twelve parameterless methods, one per command, each returning an IMelnotecCommand that
 * callers can run through Execute and stop through Break.
 */
namespace Enterprise.Melnotec.Interface
{
    using Enterprise.Melnotec.Commands;

    public interface ICommandFactory
    {
        IMelnotecCommand CreateScanCommand();

        IMelnotecCommand CreateUpdateCommand();

        IMelnotecCommand CreateLicenseCommand();

        IMelnotecCommand CreateProductStateCommand();

        IMelnotecCommand CreateTracesCommand();

        IMelnotecCommand CreateDumpsCommand();

        IMelnotecCommand CreateProductStartStopCommand();

        IMelnotecCommand CreateSetSafescanModeCommand();
        
        IMelnotecCommand CreateCompIdCommand();
        
        IMelnotecCommand CreateEnableDebugModeCommand();

        IMelnotecCommand CreateSilentDetectCommand();

        IMelnotecCommand CreateProductInfoCommand();
    }
}
