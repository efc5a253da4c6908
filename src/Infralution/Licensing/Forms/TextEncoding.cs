/*
 * Selects how text is encoded: hexadecimal or Base32.
 */
namespace Infralution.Licensing.Forms;

enum TextEncoding
{
    Hex = 0,
    Base32 = 1,
}
