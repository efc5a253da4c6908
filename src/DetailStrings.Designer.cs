/// <summary>
///   A strongly-typed resource class, for looking up localized strings, etc.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
internal sealed class DetailStrings {
    
    private static global::System.Resources.ResourceManager resourceMan;
    
    private static global::System.Globalization.CultureInfo resourceCulture;
    
    internal DetailStrings() {
    }
    
    /// <summary>
    ///   Returns the cached ResourceManager instance used by this class.
    /// </summary>
    internal static global::System.Resources.ResourceManager GetResourceManager() {
        if (object.ReferenceEquals(resourceMan, null)) {
            global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Talrono.Components.G1206.ErrorVisualization.DetailStrings", typeof(DetailStrings).Assembly);
            resourceMan = temp;
        }
        return resourceMan;
    }
    
    /// <summary>
    ///   Gets the culture used for all resource lookups using this strongly typed resource class.
    /// </summary>
    internal static global::System.Globalization.CultureInfo GetCulture() {
        return resourceCulture;
    }
    
    /// <summary>
    ///   Overrides the current thread's CurrentUICulture property for all
    ///   resource lookups using this strongly typed resource class.
    /// </summary>
    internal static void SetCulture(global::System.Globalization.CultureInfo value) {
        resourceCulture = value;
    }
    
    internal static string GetCompanyLabel() {
        return GetResourceManager().GetString("ErrorVisualization_ExceptionControl_ApplicationCompanySection_Title", resourceCulture);
    }
    
    internal static string GetApplicationNameLabel() {
        return GetResourceManager().GetString("ErrorVisualization_ExceptionControl_ApplicationNameSection_Title", resourceCulture);
    }
    
    internal static string GetVersionLabel() {
        return GetResourceManager().GetString("ErrorVisualization_ExceptionControl_ApplicationVersionSection_Title", resourceCulture);
    }
    
    internal static string GetErrorHeading() {
        return GetResourceManager().GetString("ErrorVisualization_ExceptionControl_MainDescriptionText", resourceCulture);
    }
    
    internal static string GetExceptionHeading() {
        return GetResourceManager().GetString("ErrorVisualization_ExceptionControl_ExceptionMessageSection_Title", resourceCulture);
    }
    
    internal static string GetStackTraceHeading() {
        return GetResourceManager().GetString("ErrorVisualization_ExceptionControl_AdditionalDetailsSection_Title", resourceCulture);
    }
    
    internal static string GetSystemHeading() {
        return GetResourceManager().GetString("ErrorVisualization_ExceptionControl_SystemVersionSection_Title", resourceCulture);
    }
}
