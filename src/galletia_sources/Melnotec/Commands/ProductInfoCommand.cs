/*
 * Supplies the product-specific values that the product info base reports: the identifier, the OS
 * architecture and two component lists. The declared updated components are always both ids. The
 * real ones are only the ids that have a matching text file in the bases folder.
 */
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Enterprise.Common.Collections;
using Enterprise.Configuration;

namespace Enterprise.Melnotec.Commands
{
    public sealed class ProductInfoCommand : ProductInfoCommandBase
    {
        public ProductInfoCommand(IConfigurationLoader configurationLoader)
            : base(configurationLoader)
        {
        }

        public static string FormatComponentIds()
        {
            return GalletiaProduct.ComponentIds.JoinToString(", ");
        }

        protected override string GetBasesArch()
        {
            // Lowercases the OS architecture enum name, so X64 becomes "x64".
            return RuntimeInformation.OSArchitecture.ToString().ToLowerInvariant();
        }

        protected override string GetProductIdentifier()
        {
            return GalletiaProduct.ServiceName;
        }

        protected override string GetUpdatedComponents()
        {
            return FormatComponentIds();
        }

        protected override string GetRealUpdatedComponents()
        {
            // Keeps an id only if "<id>.txt" exists in the bases folder. For example, with only
            // av.txt present the result is "av".
            return GalletiaProduct.ComponentIds
                .Where(componentId => File.Exists(Path.Combine(GalletiaProduct.BasesFolder, componentId + ".txt")))
                .JoinToString(", ");
        }
    }
}
