using System.Diagnostics.CodeAnalysis;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;

/// <summary>
/// Static holder of fifteen gt entries, five public ExpressionNode slots and an initialized flag,
/// none of which the empty static constructor sets; a nested OpcodeFlags class keeps one private
/// flag.
/// </summary>
internal static class OpcodeTables
{
  private static bool initialized;
  private static gt entry1;
  private static gt entry2;
  private static gt entry3;
  private static gt entry4;
  private static gt entry5;
  private static gt entry6;
  private static gt entry7;
  private static gt entry8;
  private static gt entry9;
  private static gt entry10;
  private static gt entry11;
  private static gt entry12;
  private static gt entry13;
  private static gt entry14;
  private static gt entry15;
  public static ExpressionNode expression1;
  public static ExpressionNode expression2;
  public static ExpressionNode expression3;
  public static ExpressionNode expression4;
  public static ExpressionNode expression5;

  static OpcodeTables()
  {
  }

  public static class OpcodeFlags
  {
    /// <summary>
    /// Starts true, unlike the outer initialized flag, which defaults to false.
    /// </summary>
    private static bool enabled = true;
  }
}
