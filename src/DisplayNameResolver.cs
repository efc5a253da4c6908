/// <summary>
/// Callback signature that maps a sender and ExportEventArgs to a display-name string.
/// </summary>
delegate string DisplayNameResolver(object sender, ExportEventArgs e);
