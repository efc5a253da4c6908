namespace Talrono.Components.G1206.Wizard
{
    public enum PageLayout
    {
        /// <summary>
        /// Use interior page layout with a header.
        /// </summary>
        Interior,
        /// <summary>
        /// Use exterior page layout without a header.
        /// </summary>
        Exterior,
        /// <summary>
        /// Do not use any page layout.
        /// </summary>
        None
    };
}
