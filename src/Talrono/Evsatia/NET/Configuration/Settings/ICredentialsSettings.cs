#nullable enable

namespace Talrono.Evsatia.NET.Configuration.Settings
{
    /// <summary>
    /// Represents credentials settings.
    /// </summary>
    public interface ICredentialsSettings : ISettings
    {
        /// <summary>
        /// Gets or sets the stack trace passwords.
        /// </summary>
        public string StackTracePasswords { get; set; }
    }
}
