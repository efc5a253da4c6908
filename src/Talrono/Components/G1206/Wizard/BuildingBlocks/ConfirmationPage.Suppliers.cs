/*
 * Gathers the confirmation page's description suppliers and declares the contracts wizard pages
 * implement to supply descriptions, actions, progress reporting and execution priority. The
 * supplier sequence is built lazily with yield, so it reflects the pages at the moment it is
 * enumerated.
 */
using System.Collections.Generic;

namespace Talrono.Components.G1206.Wizard.BuildingBlocks
{
    public partial class ConfirmationPage : Page
    {
        private IEnumerable<IConfirmationDescriptionsSupplier> ConfirmationDescriptionSuppliers
        {
            get
            {
                // The master is yielded before any page, so its descriptions come first.
                if (Master is IConfirmationDescriptionsSupplier descriptionSupplier)
                    yield return descriptionSupplier;

                foreach (var page in PreviousAndCurrentPages)
                {
                    if (page is IConfirmationDescriptionsSupplier descriptionSupplier2)
                        yield return descriptionSupplier2;
                }
            }
        }
    }

    public interface IConfirmationDescriptionsSupplier
    {
        string[] ConfirmationDescriptions { get; }
    }

    public interface IActionsSupplier
    {
        IAction[] Actions { get; }
    }

    public interface IAction
    {
        string Description { get; }
        /// <summary>
        /// The action can report progress and its current description through the notification
        /// object it is given.
        /// </summary>
        void Perform(IActionProgressNotification p);
    }

    public interface IActionProgressNotification
    {
        double Progress { get; set; }
        string Description { set; }
    }

    public interface IActionExecutionPrioritySupplier
    {
        int ActionExecutionPriority { get; }
    }
}
