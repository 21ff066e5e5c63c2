/*
 * Reports the product's state by asking the subclass for a ProductStateOperationResult and
 * converting it to a ResultCode through a fixed five-entry table. Parameters are validated against
 * a key list that holds only the empty string.
 */
using Enterprise.Common.Helpers;
using Enterprise.Melnotec.Implementation;
using Enterprise.Melnotec.Interface;

namespace Enterprise.Melnotec.Commands
{
    public abstract class ProductStateCommandBase : MelnotecCommandBase
    {
        /// <summary>
        /// Each state maps to the ResultCode of the same name.
        /// </summary>
        private static readonly OneToOneMapper<ProductStateOperationResult, ResultCode>
            ProductStateResultMapper = new OneToOneMapper<ProductStateOperationResult, ResultCode>
                                       {
                                           { ProductStateOperationResult.Ok, ResultCode.Ok },
                                           { ProductStateOperationResult.Fail, ResultCode.Fail },
                                           { ProductStateOperationResult.ProductNotReady, ResultCode.ProductNotReady },
                                           { ProductStateOperationResult.ComponentOff, ResultCode.ComponentOff },
                                           { ProductStateOperationResult.ProcessCrash, ResultCode.ProcessCrash }
                                       };

        protected override void ValidateParameters(CommandLineParameters parameters)
        {
            parameters.CheckThatContainsOnlySpecifiedKeys(string.Empty);
        }

        protected override MelnotecCommandResult InternalExecute(CommandLineParameters parameters)
        {
            // Map applies the table above to whatever ProductState returns, so this command never
            // returns a day count or any other raw integer.
            return new MelnotecCommandResult(ProductStateResultMapper.Map(ProductState()));
        }

        protected abstract ProductStateOperationResult ProductState();
    }
}
