namespace Talrono.Components.G1206.Wizard
{
    /// <summary>
    /// Decides whether closing the wizard first asks the user for confirmation.
    /// </summary>
    public enum AllowClose
    {
        /// <summary>
        /// Ask a user whether they want to close the wizard.
        /// </summary>
        Ask,
        /// <summary>
        /// Always allow closing the wizard without asking the user.
        /// </summary>
        AlwaysAllow
    };
}
