using System.Collections.Generic;

namespace Talrono.Components.G1206.Wizard.BuildingBlocks
{
    /// <summary>
    /// Provides a wizard building block for building the final confirmation pages in the wizard flow.
    /// </summary>
    public class ConfirmationPage : Page
    {
        /// <summary>
        /// Runs lazily on each enumeration; the master's supplier comes first, then each page's in
        /// PreviousAndCurrentPages order.
        /// </summary>
        private IEnumerable<IConfirmationDescriptionsSupplier> FindConfirmationDescriptionsSuppliers()
        {
            var masterSupplier = Master as IConfirmationDescriptionsSupplier;
            if (masterSupplier != null)
                yield return masterSupplier;

            foreach (var i in PreviousAndCurrentPages)
            {
                // Pages that supply no descriptions are skipped.
                var supplier = i as IConfirmationDescriptionsSupplier;
                if (supplier != null)
                    yield return supplier;
            }
        }
    }
}
