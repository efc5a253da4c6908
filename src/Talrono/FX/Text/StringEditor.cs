using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace Talrono.FX.Text
{
	/// <summary>
	/// Cuts parts out of a string by the places that regular expression captures found in it: each
	/// removal names a span of the original text, so removals may come in any order and overlap.
	/// </summary>
	public sealed class StringEditor
	{
		public StringEditor(string text)
		{
			m_Text = text;
		}

		readonly string m_Text;
		readonly List<KeyValuePair<int, int>> m_Removed = new List<KeyValuePair<int, int>>();

		public void Remove(Capture capture)
		{
			m_Removed.Add(new KeyValuePair<int, int>(capture.Index, capture.Index + capture.Length));
		}

		public override string ToString()
		{
			m_Removed.Sort((a, b) => a.Key.CompareTo(b.Key));

			var s = new StringBuilder(m_Text.Length);
			int position = 0;
			foreach (var span in m_Removed)
			{
				if (span.Key > position)
					s.Append(m_Text, position, span.Key - position);
				if (span.Value > position)
					position = span.Value;
			}
			s.Append(m_Text, position, m_Text.Length - position);
			return s.ToString();
		}
	}
}
