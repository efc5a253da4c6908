using System.Security.Cryptography;

namespace Talrono.FX.Security.Cryptography
{
    /// <summary>
    /// Represents the abstract base class from which all implementations 
    /// of positional symmetric algorithms derive.
    /// </summary>
    public abstract class PositionalSymmetricAlgorithmBase : SymmetricAlgorithm
    {
        /// <summary>
        /// When overriden in a derived class, creates a symmetric positional encryptor object.
        /// </summary>
        /// <param name="rgbKey">The key to use for the symmetric algorithm.</param>
        /// <param name="rgbIV">The IV to use for the symmetric algorithm.</param>
  	    protected abstract IPositionalCryptoTransform CreatePositionalEncryptor(byte[] rgbKey, byte[] rgbIV);

        /// <summary>
        /// When overriden in a derived class, creates a symmetric positional decryptor object.
        /// </summary>
        /// <param name="rgbKey">The key to use for the symmetric algorithm.</param>
        /// <param name="rgbIV">The IV to use for the symmetric algorithm.</param>
  	    protected abstract IPositionalCryptoTransform CreatePositionalDecryptor(byte[] rgbKey, byte[] rgbIV);

        /// <summary>
        /// Initializes a new instance of the <see cref="PositionalSymmetricAlgorithmBase"/> class.
        /// </summary>  
  	    protected PositionalSymmetricAlgorithmBase()
  	    {
  	    }

        /// <summary>
        /// When overriden in a derived class, creates a symmetric encryptor object with the specified 
        /// <paramref name="rgbKey"/> and initialization vector (<paramref name="rgbIV"/>).
        /// </summary>
        /// <param name="rgbKey">The key to use for the symmetric algorithm.</param>
        /// <param name="rgbIV">The IV to use for the symmetric algorithm.</param>
        /// <returns>A symmetric encryptor object.</returns>
  	    public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
  	    {
    		// Routes the standard SymmetricAlgorithm API to the positional factory, so every
    		// transform created is seekable.
    		return CreatePositionalEncryptor(rgbKey, rgbIV);
  	    }

        /// <summary>
        /// When overriden in a derived class, creates a symmetric decryptor object with the specified 
        /// <paramref name="rgbKey"/> and initialization vector (<paramref name="rgbIV"/>).
        /// </summary>
        /// <param name="rgbKey">The key to use for the symmetric algorithm.</param>
        /// <param name="rgbIV">The IV to use for the symmetric algorithm.</param>
  	    public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
  	    {
    		// Decryptors take the same path, so stream wrappers built on ICryptoTransform also get
    		// positional transforms.
    		return CreatePositionalDecryptor(rgbKey, rgbIV);
  	    }
    }
}
