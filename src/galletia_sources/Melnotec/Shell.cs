/*
 * Console entry logic. It prints a caption, parses the arguments, picks a command by name, and
 * runs it with Ctrl+C handling in place. Errors are mapped to result codes, which are printed and
 * returned. _command holds the running command, and the CancelKeyPress handler reads it to forward
 * a break. After execution the shell waits on IBreakSignalHandler before clearing _command, so a
 * break that is already running can finish its critical work. The main thread and a break thread
 * coordinate only through this wait and the shared _command field.
 */
using System;
using System.Linq;
using System.Reflection;

using Enterprise.Melnotec.Commands;
using Enterprise.Melnotec.Implementation;
using Enterprise.Melnotec.Interface;

namespace Enterprise.Melnotec
{
    public sealed class Shell
    {
        /// <summary>
        /// Interface version printed in the caption.
        /// </summary>
        private const string FacadeRequirementsVersion = "1.7";

        /// <summary>
        /// Non-null only while a command is being set up or executed; read from the Ctrl+C handler
        /// thread.
        /// </summary>
        private IMelnotecCommand _command;
        private readonly ICommandFactory _commandFactory;
        private readonly IBreakSignalHandler _breakSignalHandler;
        private readonly IShellInfoProvider _shellInfoProvider;

        public Shell(IShellInfoProvider shellInfoProvider, ICommandFactory commandFactory, IBreakSignalHandler breakSignalHandler)
        {
            _shellInfoProvider = shellInfoProvider;
            _commandFactory = commandFactory;
            _breakSignalHandler = breakSignalHandler;
        }

        public int Run(string[] arguments)
        {
            WriteCaption();

            MelnotecCommandResult result = RunInternal(arguments);
            Console.WriteLine($"Result code: {result.Result}");
            return result.Result;
        }

        private MelnotecCommandResult RunInternal(string[] arguments)
        {
            try
            {
                // Exceptions from parsing or from resolving the command are caught below just like
                // those from Execute, so an ArgumentException raised here becomes InvalidSyntax.
                CommandLineParameters parameters = new CommandLineParameters(arguments, _shellInfoProvider.Flags);

                _command = ResolveCommand(parameters);
                try
                {
                    // The Ctrl+C handler is installed only after _command is assigned, so a break
                    // always finds a command to forward to.
                    SetupAbortionInfrastructure(parameters);
                    return _command.Execute(parameters);
                }
                finally
                {
                    // Runs whether Execute returns or throws. It blocks while a break is holding
                    // the handler's lock, and only then is _command cleared.
                    _breakSignalHandler.WaitForCriticalOperationsToComplete();
                    // Clearing the command makes any later Ctrl+C do nothing except cancel the
                    // default termination.
                    _command = null;
                }
            }
            catch (ArgumentException exception)
            {
                Console.WriteLine($"Invalid syntax: {exception.Message}");
                return new MelnotecCommandResult(ResultCode.InvalidSyntax);
            }
            catch (NotSupportedException exception)
            {
                Console.WriteLine($"Command not supported: {exception.Message}");
                return new MelnotecCommandResult(ResultCode.CommandNotSupported);
            }
            catch (ProductIsNotReadyException exception)
            {
                Console.WriteLine($"Product is not ready: {exception.Message}");
                return new MelnotecCommandResult(ResultCode.ProductNotReady);
            }
            catch (Exception exception)
            {
                Console.WriteLine($"Unspecified error occurred: {exception}");
                return new MelnotecCommandResult(ResultCode.Fail);
            }
        }

        private IMelnotecCommand ResolveCommand(CommandLineParameters parameters)
        {
            // Names are matched exactly and case-sensitively. Any other name, including a null
            // command, reaches the default branch and becomes CommandNotSupported.
            switch (parameters.Command)
            {
                case "scan":
                    {
                        try
                        {
                            return _commandFactory.CreateScanCommand();
                        }
                        catch (System.ServiceModel.CommunicationException)
                        {
                            throw new ProductIsNotReadyException("service is not available");
                        }
                    }
                case "update":
                    return _commandFactory.CreateUpdateCommand();
                case "license":
                    return _commandFactory.CreateLicenseCommand();
                case "productstate":
                    return _commandFactory.CreateProductStateCommand();
                case "traces":
                    return _commandFactory.CreateTracesCommand();
                case "dumps":
                    return _commandFactory.CreateDumpsCommand();
                case "product":
                    return _commandFactory.CreateProductStartStopCommand();
                case "safescan":
                    return _commandFactory.CreateSetSafescanModeCommand();
                case "compid":
                    return _commandFactory.CreateCompIdCommand();
                case "productinfo":
                    return _commandFactory.CreateProductInfoCommand();
                case "enabledebug":
                    return _commandFactory.CreateEnableDebugModeCommand();
                case "silentdetect":
                    return _commandFactory.CreateSilentDetectCommand();
                default:
                    throw new NotSupportedException("Command " + parameters.Command + " is not supported.");
            }
        }

        // This method installs CancelKeyPress handler. The handler handles termination of the command.
        // The handler can be invoked only when Execute method is executing
        private void SetupAbortionInfrastructure(CommandLineParameters parameters)
        {
            Console.CancelKeyPress += (sender, args) =>
            {
                // The field is copied into a local first, because the main thread may set it to
                // null between the check and the call.
                var command = _command;
                command?.Break(_breakSignalHandler, parameters);

                // Setting Cancel stops the runtime from terminating the process at once, so the
                // command and break handler decide how and when to exit.
                args.Cancel = true;
            };
        }

        private static T GetSingleAssemblyAttribute<T>()
        {
            // Single throws unless exactly one attribute of type T is present, so a missing
            // attribute makes the caption fail.
            return (T)Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(T), false).Single();
        }

        private static void WriteCaption()
        {
            AssemblyProductAttribute assemblyProductAttribute = GetSingleAssemblyAttribute<AssemblyProductAttribute>();
            AssemblyFileVersionAttribute assemblyFileVersionAttribute = GetSingleAssemblyAttribute<AssemblyFileVersionAttribute>();

            // Written before argument parsing, so the caption is printed even for invalid syntax.
            Console.WriteLine($"Facade for {assemblyProductAttribute.Product} {assemblyFileVersionAttribute.Version} testing supports interface version {FacadeRequirementsVersion}");
        }
    }
}
