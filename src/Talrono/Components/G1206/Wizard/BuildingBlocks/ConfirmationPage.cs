using System.Collections.Generic;
using System.Windows.Forms;

namespace Talrono.Components.G1206.Wizard.BuildingBlocks
{
    /// <summary>
    /// Represents the confirmation user interface that prompts the user to confirm an operation
    /// before executing it later on.
    /// </summary>
    public class ConfirmationPage : Page
    {
        /// <summary>
        /// Lazy: nothing is checked until enumerated. Yields the master first, then pages in wizard
        /// order, skipping anything that does not implement the supplier interface.
        /// </summary>
        IEnumerable<IConfirmationDescriptionsSupplier> FindConfirmationDescriptionSuppliers()
        {
            {
                var master = Master as IConfirmationDescriptionsSupplier;
                if (master != null)
                    yield return master;
            }

            foreach (var i in PreviousAndCurrentPages)
            {
                var page = i as IConfirmationDescriptionsSupplier;
                if (page != null)
                    yield return page;
            }
        }
    }
}
