/*
 * Static holder for scanner state: a text span, quoting and nesting level, a builder, collected
 * tokens and a position.
 */
using System.Collections.Generic;
using System.Text;

#nullable disable
internal static class ScanSettings
{
	private sealed class ScanState
	{
		public int Start;
		public int End;
		public string Text;
		public bool IsQuoted;
		public int Level;
		public StringBuilder Builder;
		public List<string> Tokens;
		public int Position;
	}
}
