/*
 * Defines the command contract: a flag saying whether a break was requested, execution on parsed
 * command-line parameters that returns a result, and a break request given a signal handler.
 */
namespace Enterprise.Melnotec.Commands
{
    using Enterprise.Melnotec.Implementation;

    public interface IAbortionRequestIndicator
    {
        bool IsBreakRequested { get; }
    }

    public interface IMelnotecCommand : IAbortionRequestIndicator
    {
        MelnotecCommandResult Execute(CommandLineParameters parameters);

        void Break(IBreakSignalHandler breakSignalHandler, CommandLineParameters parameters);
    }
}
