namespace Talrono.Evsatia.NET.Ceip
{
    /// <summary>
    /// Names that the CEIP user interface shares across processes.
    /// </summary>
    static class ReadertCeipStrings
    {
        /// <summary>
        /// The named mutex that keeps one opt-in dialog open at a time.
        /// </summary>
        public const string OptInRequestDialogUniqueMutexName = "Talrono.Evsatia.NET.Ceip.OptInRequestDialog";
    }
}
