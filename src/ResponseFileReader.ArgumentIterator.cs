using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

internal static partial class ResponseFileReader
{
	/// <summary>
	/// The arguments that one command-line argument stands for: the argument itself, or, for
	/// <c>@file</c>, the arguments written in that response file, line by line, with blank lines
	/// and lines that start with <c>#</c> skipped and double quotes grouping spaces.
	/// </summary>
	internal sealed class ArgumentIterator : IEnumerable<string>
	{
		// The state the iterator was created in; -2 is a fresh enumerable.
		readonly int m_State;

		public ArgumentIterator(int state)
		{
			m_State = state;
		}

		public string Argument { get; set; }

		public IEnumerator<string> GetEnumerator()
		{
			if (Argument is null)
				throw new InvalidOperationException();
			return Expand(Argument).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

		static IEnumerable<string> Expand(string argument)
		{
			if (argument.Length < 2 || argument[0] != '@')
			{
				yield return argument;
				yield break;
			}

			foreach (var line in File.ReadAllLines(argument.Substring(1)))
			{
				var text = line.Trim();
				if (text.Length == 0 || text[0] == '#')
					continue;

				foreach (var token in SplitLine(text))
				{
					foreach (var expanded in Expand(token))
						yield return expanded;
				}
			}
		}

		static IEnumerable<string> SplitLine(string line)
		{
			var token = new StringBuilder();
			bool quoted = false, any = false;

			foreach (char c in line)
			{
				if (c == '"')
				{
					quoted = !quoted;
					any = true;
				}
				else if (char.IsWhiteSpace(c) && !quoted)
				{
					if (any)
						yield return token.ToString();
					token.Clear();
					any = false;
				}
				else
				{
					token.Append(c);
					any = true;
				}
			}

			if (any)
				yield return token.ToString();
		}
	}
}
