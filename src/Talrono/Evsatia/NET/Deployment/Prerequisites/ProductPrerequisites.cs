/*
 * Runs the prerequisite checks selected by a flags value, in the order OS, runtime, process,
 * network. The OS, process and network checks fail inside static constructors. That failure
 * arrives as TypeInitializationException, so the inner exception is rethrown instead.
 */
using System;
using System.Runtime.CompilerServices;

namespace Talrono.Evsatia.NET.Deployment.Prerequisites
{
    [Flags]
    public enum ProductPrerequisitesOptions
    {
        OS = 1,
        Runtime = 2,
        Network = 4,
        Process = 8,

        /// <summary>
        /// Covers bits 0 to 15 but not External, so the default runs all four checks.
        /// </summary>
        AllPrerequisites = 0xFFFF,

        External = 0x1000000,
    }

    public static class ProductPrerequisites
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Satisfy(ProductPrerequisitesOptions options = ProductPrerequisitesOptions.AllPrerequisites)
        {
            try
            {
                if ((options & ProductPrerequisitesOptions.OS) != 0)
                    OSPrerequisites.Satisfy();

                if ((options & ProductPrerequisitesOptions.Runtime) != 0)
                    RuntimePrerequisites.Satisfy(options);

                // Runs only when Process is set and External is clear. For example,
                // Process|External masks to 0x1000008, not Process, so it is skipped.
                if ((options & (ProductPrerequisitesOptions.Process | ProductPrerequisitesOptions.External)) == ProductPrerequisitesOptions.Process)
                    ProcessPrerequisites.Satisfy();
                if ((options & (ProductPrerequisitesOptions.Network | ProductPrerequisitesOptions.External)) == ProductPrerequisitesOptions.Network)
                    NetworkPrerequisites.Satisfy();
            }
            catch (TypeInitializationException e)
            {
                throw e.InnerException ?? e;
            }
        }
    }
}
