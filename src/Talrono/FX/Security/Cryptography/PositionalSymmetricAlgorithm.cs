using System.Security.Cryptography;

namespace Talrono.FX.Security.Cryptography
{
    /// <summary>
    /// Represents the abstract base class from which all implementations
    /// of positional block ciphers must derive.
    /// </summary>
    public abstract class PositionalSymmetricAlgorithm : 
        PositionalSymmetricAlgorithmBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PositionalSymmetricAlgorithm"/> class.
        /// </summary>
        protected PositionalSymmetricAlgorithm()
  	    {
  	    }

        /// <summary>
        /// Creates a symmetric positional encryptor object using the current <see cref="Key"/> and <see cref="IV"/> property values.
        /// </summary>
        /// <returns>A symmetric positional encryptor object.</returns>
        public IPositionalCryptoTransform CreateEncryptor()
  	    {
    		// The parameterless form uses the Key and IV properties of the base class, which may
    		// generate them on first read.
    		return CreatePositionalEncryptor(Key, IV);
  	    }

        /// <summary>
        /// Creates a symmetric positional encryptor object using the specified <paramref name="rgbKey"/> and initialization vector (<paramref name="rgbIV"/>).
        /// </summary>
  	    public IPositionalCryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
  	    {
    		// Hides the base method to give the positional return type; callers using the base
    		// type still reach the same factory.
    		return CreatePositionalEncryptor(rgbKey, rgbIV);
  	    }

        /// <summary>
        /// Creates a symmetric positional decryptor object using the current <see cref="Key"/> and <see cref="IV"/> property values.
        /// </summary>
  	    public IPositionalCryptoTransform CreateDecryptor()
  	    {
    		// Same factory path as the override in the base class, so both views produce identical
    		// transforms.
    		return CreatePositionalDecryptor(Key, IV);
  	    }

        /// <summary>
        /// Creates a symmetric positional decryptor object using the specified <paramref name="rgbKey"/> and initialization vector (<paramref name="rgbIV"/>).
        /// </summary>
  	    public IPositionalCryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
  	    {
    		return CreatePositionalDecryptor(rgbKey, rgbIV);
  	    }
    }
}
