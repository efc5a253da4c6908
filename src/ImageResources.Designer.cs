/// <summary>
///   A strongly-typed resource class, for looking up localized strings, etc.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
internal sealed class ImageResources {
    
    private static global::System.Resources.ResourceManager resourceMan;
    
    private static global::System.Globalization.CultureInfo resourceCulture;
    
    internal ImageResources() {
    }
    
    /// <summary>
    ///   Returns the cached ResourceManager instance used by this class.
    /// </summary>
    internal static global::System.Resources.ResourceManager GetResourceManager() {
        if (object.ReferenceEquals(resourceMan, null)) {
            global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Talrono.Components.G1206.ImageResources", typeof(ImageResources).Assembly);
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
    
    internal static global::System.Drawing.Bitmap GetCopyIcon() {
        return (global::System.Drawing.Bitmap)GetResourceManager().GetObject("Copy", resourceCulture);
    }
    
    internal static global::System.Drawing.Bitmap GetErrorIcon() {
        return (global::System.Drawing.Bitmap)GetResourceManager().GetObject("Error", resourceCulture);
    }
    
    internal static global::System.Drawing.Bitmap GetSmallIcon() {
        return (global::System.Drawing.Bitmap)GetResourceManager().GetObject("Small", resourceCulture);
    }
    
    internal static global::System.Drawing.Bitmap GetLargeIcon() {
        return (global::System.Drawing.Bitmap)GetResourceManager().GetObject("Large", resourceCulture);
    }
    
    internal static global::System.Drawing.Bitmap GetWarningIcon() {
        return (global::System.Drawing.Bitmap)GetResourceManager().GetObject("Warning", resourceCulture);
    }
    
    internal static global::System.Drawing.Bitmap GetInfoIcon() {
        return (global::System.Drawing.Bitmap)GetResourceManager().GetObject("Information", resourceCulture);
    }
    
    internal static global::System.Drawing.Bitmap GetBannerImage() {
        return (global::System.Drawing.Bitmap)GetResourceManager().GetObject("Banner", resourceCulture);
    }
    
    internal static global::System.Drawing.Bitmap GetBackgroundImage() {
        return (global::System.Drawing.Bitmap)GetResourceManager().GetObject("Background", resourceCulture);
    }
    
    internal static global::System.Drawing.Bitmap GetSaveIcon() {
        return (global::System.Drawing.Bitmap)GetResourceManager().GetObject("Save", resourceCulture);
    }
    
    internal static global::System.Drawing.Bitmap GetFolderIcon() {
        return (global::System.Drawing.Bitmap)GetResourceManager().GetObject("Folder", resourceCulture);
    }
    
    internal static global::System.Drawing.Bitmap GetHelpIcon() {
        return (global::System.Drawing.Bitmap)GetResourceManager().GetObject("Help", resourceCulture);
    }
    
    internal static global::System.Drawing.Bitmap GetArrowIcon() {
        return (global::System.Drawing.Bitmap)GetResourceManager().GetObject("Arrow", resourceCulture);
    }
    
    internal static global::System.Drawing.Bitmap GetCloseIcon() {
        return (global::System.Drawing.Bitmap)GetResourceManager().GetObject("Close", resourceCulture);
    }
}
