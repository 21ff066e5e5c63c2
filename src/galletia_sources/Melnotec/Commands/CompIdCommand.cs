/*
 * Prints the product's component identifiers and accepts no keys or items.
 */
using System;
using System.Linq;
using Enterprise.Common;
using Enterprise.Melnotec.Implementation;

namespace Enterprise.Melnotec.Commands
{
    public sealed class CompIdCommand : MelnotecCommandBase
    {
        protected override void ValidateParameters(CommandLineParameters parameters)
        {
            // The condition is true when any key or any item is present. The lambda only supplies
            // the exception and its message.
            Guard.CheckFalse<ArgumentException>(
                parameters.Keys.Any() || parameters.Items.Any(),
                () => new ArgumentException("CompId command doesn't support any keys or modifiers."));
        }

        protected override MelnotecCommandResult InternalExecute(CommandLineParameters parameters)
        {
            // Reuses ProductInfoCommand's formatting, so the output reads "ComponentID: [av, ap]".
            Console.WriteLine("ComponentID: [" + ProductInfoCommand.FormatComponentIds() + "]");
            return new MelnotecCommandResult(ResultCode.Ok);
        }
    }
}
