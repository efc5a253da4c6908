/*
 * Derives a settings provider from AssemblySettingsProvider, adding no behaviour beyond a
 * forwarding static Use.
 */
using SELVARIA.Configuration.SettingsProviders;

namespace Talrono.Evsatia.NET.Configuration
{
    public class ProductSettingsProvider : AssemblySettingsProvider
    {
        public ProductSettingsProvider()
        {
        }

        /// <summary>
        /// The new modifier hides the inherited Use, and this one just calls the base method.
        /// </summary>
        public static new void Use() => AssemblySettingsProvider.Use();
    }
}
