using System;

namespace Talrono.FX.Security.Cryptography
{
    /// <summary>
    /// The generalized crytographically security mode.
    /// </summary>
    [Flags]
    public enum CryptographySecurityMode
    {
        /// <summary>
        /// Certified cryptographically security.
        /// </summary>
        /// <remarks>
        /// The algorithm was certified as cryptographically good by an
        /// accredited NDS rated by a CAPS or CASPER system.
        /// </remarks>
		CertifiedSecurity = 0x01,

        /// <summary>
        /// Alleged cryptographically security (untested).
        /// </summary>
		AllegedSecurity = 0x02,

        /// <summary>
        /// Local cryptographically security.
        /// </summary>
        /// <remarks>
        /// For example, security scheme that uses local configuration
        /// which potentially allows to achieve higher cryptographically
        /// security. 
        /// </remarks>
		Local = 0x04,

        /// <summary>
        /// Any cryptographically security mode.
        /// </summary>
		Any = CertifiedSecurity | AllegedSecurity | Local,

        /// <summary>
        /// User-configurable cryptographically security mode.
        /// </summary>
        Reliable = AllegedSecurity | Local,

        /// <summary>
        /// Conspiracy-proof cryptographically security mode.
        /// </summary>
        Secure = CertifiedSecurity | AllegedSecurity,
    }
}
