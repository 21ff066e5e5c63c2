/*
 * Reports the product as ready when at least one process named "galletia" is running.
 */
using System.Diagnostics;
using Enterprise.Common.Collections;
using Enterprise.Melnotec.Interface;

namespace Enterprise.Melnotec.Commands
{
    public sealed class ProductStateCommand : ProductStateCommandBase
    {
        protected override ProductStateOperationResult ProductState()
        {
            // The using block disposes the collection on exit, after the count has been read.
            using (var processes = new DisposableCollection<Process>(Process.GetProcessesByName(GalletiaProduct.ServiceName)))
            {
                return processes.Count > 0 ? ProductStateOperationResult.Ok : ProductStateOperationResult.ProductNotReady;
            }
        }
    }
}
