/*
 * Declares an empty, sealed attribute type that carries no data.
 */
namespace Microsoft.CodeAnalysis
{
    sealed class EmbeddedAttribute : System.Attribute
    {
    }
}
