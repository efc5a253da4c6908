/*
 * Yields the master first, then each page from PreviousAndCurrentPages, keeping only those that
 * implement IConfirmationDescriptionsSupplier.
 */
using System.Collections.Generic;

namespace Talrono.Components.G1206.Wizard.BuildingBlocks
{
    public class ConfirmationPage : Page
    {
        /// <summary>
        /// As an iterator, this reads Master and PreviousAndCurrentPages only when enumeration
        /// begins, not when called.
        /// </summary>
        IEnumerable<IConfirmationDescriptionsSupplier> GetConfirmationDescriptionsSuppliers()
        {
            {
                var master = Master as IConfirmationDescriptionsSupplier;
                if (master != null)
                    yield return master;
            }

            foreach (var i in PreviousAndCurrentPages)
            {
                var p = i as IConfirmationDescriptionsSupplier;
                if (p != null)
                    yield return p;
            }
        }
    }
}
