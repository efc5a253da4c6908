/// <summary>
///   A strongly-typed resource class, for looking up localized strings, etc.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
internal sealed class DialogResources {
    
    private static global::System.Resources.ResourceManager resourceMan;
    
    private static global::System.Globalization.CultureInfo resourceCulture;
    
    internal DialogResources() {
    }
    
    /// <summary>
    ///   Returns the cached ResourceManager instance used by this class.
    /// </summary>
    internal static global::System.Resources.ResourceManager GetResourceManager() {
        if (object.ReferenceEquals(resourceMan, null)) {
            global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Talrono.Components.G1206.DialogResources", typeof(DialogResources).Assembly);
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
    
    internal static string GetOkCaption() {
        return GetResourceManager().GetString("OK", resourceCulture);
    }
    
    internal static string GetCancelCaption() {
        return GetResourceManager().GetString("Cancel", resourceCulture);
    }
    
    internal static string GetRetryCaption() {
        return GetResourceManager().GetString("Retry", resourceCulture);
    }
    
    internal static string GetIgnoreCaption() {
        return GetResourceManager().GetString("Ignore", resourceCulture);
    }
    
    internal static string GetYesCaption() {
        return GetResourceManager().GetString("Yes", resourceCulture);
    }
    
    internal static string GetNoCaption() {
        return GetResourceManager().GetString("No", resourceCulture);
    }
    
    internal static string GetHelpCaption() {
        return GetResourceManager().GetString("Help", resourceCulture);
    }
}
