using System.Globalization;
using System.Resources;

namespace Talrono.Evsatia.NET.Ceip
{
    /// <summary>
    /// The texts of the CEIP opt-in dialog, from the embedded resources
    /// "Talrono.Evsatia.NET.Ceip.CeipResources".
    /// </summary>
    static class CeipResources
    {
        static ResourceManager? s_ResourceManager;

        internal static ResourceManager ResourceManager =>
            s_ResourceManager ??= new ResourceManager("Talrono.Evsatia.NET.Ceip.CeipResources", typeof(CeipResources).Assembly);

        internal static CultureInfo? Culture { get; set; }

        internal static string? QuestionMarkHeading => ResourceManager.GetString("QuestionMarkHeading", Culture);

        internal static string? Description => ResourceManager.GetString("Description", Culture);

        internal static string? HowHeading => ResourceManager.GetString("HowHeading", Culture);

        internal static string? HowDetail1 => ResourceManager.GetString("HowDetail1", Culture);

        internal static string? HowDetail => ResourceManager.GetString("HowDetail", Culture);

        internal static string? Opt2Label => ResourceManager.GetString("Opt2Label", Culture);

        internal static string? WhyHeading => ResourceManager.GetString("WhyHeading", Culture);

        internal static string? WhyDetail1 => ResourceManager.GetString("WhyDetail1", Culture);

        internal static string? WhyDetail2 => ResourceManager.GetString("WhyDetail2", Culture);

        internal static string? WhyDetail3 => ResourceManager.GetString("WhyDetail3", Culture);

        internal static string? WhyDetail => ResourceManager.GetString("WhyDetail", Culture);

        internal static string? WhatToDo => ResourceManager.GetString("WhatToDo", Culture);

        internal static string? Label6 => ResourceManager.GetString("Label6", Culture);

        internal static string? Opt1Label => ResourceManager.GetString("Opt1Label", Culture);

        internal static string? OkButton => ResourceManager.GetString("OkButton", Culture);

        internal static string? CancelButton => ResourceManager.GetString("CancelButton", Culture);

        internal static string? DialogCaption => ResourceManager.GetString("DialogCaption", Culture);
    }
}
