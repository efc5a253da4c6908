/*
 * Holds a shared UTF-8 encoding and, inside a nested static class, one CustomCrc32 instance with
 * fixed parameters for reuse.
 */
using Talrono.FX.Data.Encoding;
using Talrono.FX.Data.Integrity.Checksum;
using Talrono.FX.Text;
using System.Buffers;
using System.Text;

internal static class Checksums
{
  private static readonly Encoding encoding = Encoding.UTF8;

  private static class Crc32Cache
  {
    public static readonly Talrono.FX.Data.Integrity.Checksum.Crc32 Instance = new CustomCrc32(79764919U, 0U, true, true, 0U);
  }
}
