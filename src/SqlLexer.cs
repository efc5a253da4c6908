/// <summary>
/// Splits input text into tokens using a hand-written state machine. A static table maps a token's
/// first character to a starting state, and CreateNode then moves between states, appending
/// characters to Buffer until one state accepts a token kind. It recognises identifiers, decimal,
/// hex and real numbers, backtick-quoted text with backslash escapes, one- and two-character
/// operators, and words that begin with '@'. States that can end a token record the last accepted
/// kind and position, so when a longer match fails, Reject cuts the buffer back to that point and
/// calls Rewind. Accepted identifiers then go through OnReset, which gives a new kind to any text
/// that equals one of a fixed set of words from StringTable4.
/// </summary>
internal sealed class SqlLexer : TextScanner
{
	/// <summary>
	/// The kind given to a token when no state accepted. It also marks "nothing recorded yet" for
	/// Reject. Every kind passed to Accept is 70 or lower, so 71 can't be mistaken for a real
	/// match.
	/// </summary>
	private const int ErrorKind = 71;

	/// <summary>
	/// Fills the shared CharTable, keyed by character code, with the state CreateNode starts in for
	/// that first character. Codes missing from the table start in state 0, which produces an error
	/// token.
	/// </summary>
	static SqlLexer()
	{
		// Codes 65-90, 95 and 97-122 all start state 1, the identifier loop.
		for (int i = 65; i <= 90; i++)
		{
			CharTable[i] = 1;
		}
		for (int i = 95; i <= 95; i++)
		{
			CharTable[i] = 1;
		}
		for (int i = 97; i <= 122; i++)
		{
			CharTable[i] = 1;
		}
		// Nonzero digits start state 16, while '0' gets state 17, the only state that also takes
		// an x or X hex prefix.
		for (int i = 49; i <= 57; i++)
		{
			CharTable[i] = 16;
		}
		CharTable[48] = 17;
		// Characters that can begin a two-character token map to states above 147, which look one
		// character further. '@' records nothing first, and the remaining entries map straight to
		// accepting states.
		CharTable[46] = 148;
		CharTable[96] = 14;
		CharTable[63] = 149;
		CharTable[58] = 27;
		CharTable[124] = 150;
		CharTable[38] = 151;
		CharTable[94] = 31;
		CharTable[33] = 152;
		CharTable[61] = 153;
		CharTable[60] = 154;
		CharTable[62] = 155;
		CharTable[43] = 38;
		CharTable[45] = 39;
		CharTable[42] = 40;
		CharTable[47] = 41;
		CharTable[37] = 42;
		CharTable[126] = 43;
		CharTable[40] = 44;
		CharTable[41] = 45;
		CharTable[64] = 156;
		CharTable[44] = 123;
		CharTable[36] = 124;
		CharTable[91] = 125;
		CharTable[93] = 126;
		CharTable[59] = 127;
		// Key 65536 lies outside the char range and maps to state -1, which accepts kind 0.
		CharTable[65536] = -1;
	}

	protected override void OnCharRead()
	{
	}

	protected override void OnAppend()
	{
		// Stores the current character in the next free buffer slot; FinishToken later copies the
		// first BufferLength characters into the token text.
		Buffer[BufferLength++] = (char)CurrentChar;
	}

	/// <summary>
	/// Gives a new kind to matching identifier text. It branches on length and one distinguishing
	/// character, so at most two string comparisons run. The kind changes only on an exact,
	/// case-sensitive match; otherwise it stays as it was, which is 1 when called from state 1.
	/// </summary>
	protected override void OnReset()
	{
		string text = CurrentToken.Text;
		// A token that hasn't been finished has no text yet, so there is nothing to compare.
		if (text == null)
		{
			return;
		}
		switch (text.Length)
		{
		case 2:
			// Two-letter words are told apart by their first letter; 'g' and 'l' each have two
			// candidates.
			switch (text[0])
			{
			case 'a':
				if (text == StringTable4.GetString(-662215465))
				{
					CurrentToken.Kind = 28;
				}
				break;
			case 'e':
				if (text == StringTable4.GetString(-662076635))
				{
					CurrentToken.Kind = 18;
				}
				break;
			case 'g':
				if (text == StringTable4.GetString(-662076478))
				{
					CurrentToken.Kind = 22;
				}
				else if (text == StringTable4.GetString(-662076455))
				{
					CurrentToken.Kind = 26;
				}
				break;
			case 'i':
				if (text == StringTable4.GetString(-662076464))
				{
					CurrentToken.Kind = 27;
				}
				break;
			case 'l':
				if (text == StringTable4.GetString(-662076612))
				{
					CurrentToken.Kind = 20;
				}
				else if (text == StringTable4.GetString(-662076469))
				{
					CurrentToken.Kind = 24;
				}
				break;
			case 'n':
				if (text == StringTable4.GetString(-662076626))
				{
					CurrentToken.Kind = 16;
				}
				break;
			case 'o':
				if (text == StringTable4.GetString(-662213909))
				{
					CurrentToken.Kind = 9;
				}
				break;
			}
			break;
		case 3:
			// Three-letter words are told apart by their last character rather than their first.
			switch (text[2])
			{
			case 'd':
				if (text == StringTable4.GetString(-662213923))
				{
					CurrentToken.Kind = 11;
				}
				break;
			case 'l':
				if (text == StringTable4.GetString(-662076433))
				{
					CurrentToken.Kind = 30;
				}
				break;
			case 'r':
				if (text == StringTable4.GetString(-662076443))
				{
					CurrentToken.Kind = 32;
				}
				break;
			}
			break;
		case 4:
			switch (text[0])
			{
			case 't':
				if (text == StringTable4.GetString(-662469244))
				{
					CurrentToken.Kind = 61;
				}
				break;
			case 'n':
				if (text == StringTable4.GetString(-662226501))
				{
					CurrentToken.Kind = 63;
				}
				break;
			}
			break;
		// Six- and five-letter texts each have only one candidate, so no inner switch is needed.
		case 6:
			if (text == StringTable4.GetString(-662076429))
			{
				CurrentToken.Kind = 56;
			}
			break;
		case 5:
			if (text == StringTable4.GetString(-662237033))
			{
				CurrentToken.Kind = 62;
			}
			break;
		}
	}

	protected override int GetErrorKind()
	{
		return ErrorKind;
	}

	/// <summary>
	/// Reads one token starting at the current character and returns it. The loop moves between
	/// states until one returns, and acceptKind and acceptPosition track the longest prefix
	/// accepted so far.
	/// </summary>
	protected override MemberSignature CreateNode()
	{
		// Skips spaces, tabs, line feeds and carriage returns before the token. The tab to
		// line-feed range holds only those two characters, so vertical tab and form feed are not
		// skipped.
		while (CurrentChar == ' ' || (CurrentChar >= '\t' && CurrentChar <= '\n') || CurrentChar == '\r')
		{
			ReadChar();
		}
		// Starting with ErrorKind means a failure before any accepting state yields an error token
		// that holds all the text consumed.
		int acceptKind = ErrorKind;
		int acceptPosition = Position;
		// Start is taken before the first character is appended; Reject measures the kept length
		// from it.
		CurrentToken = new MemberSignature();
		CurrentToken.Start = Position;
		CurrentToken.Line = Line;
		CurrentToken.Column = Column;
		CurrentToken.Offset = Offset;
		int state;
		if (CharTable.ContainsKey(CurrentChar))
		{
			state = (int)CharTable[CurrentChar];
		}
		else
		{
			state = 0;
		}
		// The first character is always appended, even when its state is 0, so an unknown
		// character becomes a one-character error token.
		BufferLength = 0;
		AppendChar();
		while (true)
		{
			switch (state)
			{
			case -1:
				return Accept(0);
			case 0:
				return Reject(acceptKind, acceptPosition);
			// Identifier: takes letters, digits and underscores, accepts kind 1, then lets OnReset
			// turn known words into their own kinds.
			case 1:
			{
				while ((CurrentChar >= '0' && CurrentChar <= '9') || (CurrentChar >= 'A' && CurrentChar <= 'Z') || CurrentChar == '_' || (CurrentChar >= 'a' && CurrentChar <= 'z'))
				{
					AppendChar();
				}
				MemberSignature token = Accept(1);
				OnReset();
				return token;
			}
			// Entered after '0x' or '0X'. At least one hex digit must follow; otherwise Reject
			// falls back to the '0' recorded in state 17, so '0xg' yields '0' with kind 2.
			case 2:
				if (!IsHexDigit())
				{
					return Reject(acceptKind, acceptPosition);
				}
				AppendChar();
				state = 3;
				continue;
			// Hex digits may be followed by one U/u and one L/l in either order. States 22-25
			// handle the first suffix letter and state 4 the second.
			case 3:
				while (IsHexDigit())
				{
					AppendChar();
				}
				acceptPosition = Position;
				acceptKind = 2;
				if (Take('U'))
				{
					state = 22;
					continue;
				}
				if (Take('u'))
				{
					state = 23;
					continue;
				}
				if (Take('L'))
				{
					state = 24;
					continue;
				}
				if (Take('l'))
				{
					state = 25;
					continue;
				}
				return Accept(2);
			case 4:
				return Accept(2);
			// Reached after a '.' that follows integer digits, and nothing is recorded here. A
			// digit must come next, so '12.' followed by a space rejects back to '12' with kind 2.
			case 5:
				if (!IsDigit())
				{
					return Reject(acceptKind, acceptPosition);
				}
				AppendChar();
				state = 6;
				continue;
			// Fraction digits. The text so far is a valid real and is recorded as kind 3. It may
			// then end in a D/F/M suffix or go on to an exponent.
			case 6:
				while (IsDigit())
				{
					AppendChar();
				}
				acceptPosition = Position;
				acceptKind = 3;
				if (IsRealSuffix())
				{
					AppendChar();
					state = 13;
					continue;
				}
				if (IsExponent())
				{
					AppendChar();
					state = 7;
					continue;
				}
				return Accept(3);
			// Start of an exponent: a digit or a sign must follow the e/E. States 7 and 10 act
			// alike: 7 is reached after a fraction and 10 straight after integer digits, and each
			// keeps to its own path, 8/9 or 11/12.
			case 7:
			case 10:
				if (IsDigit())
				{
					AppendChar();
					state = state == 7 ? 9 : 12;
					continue;
				}
				// An 'e' with neither a digit nor a sign after it rejects back to the last
				// recorded number, so '1e ' gives '1' with kind 2.
				if (CurrentChar != '+' && CurrentChar != '-')
				{
					return Reject(acceptKind, acceptPosition);
				}
				AppendChar();
				state = state == 7 ? 8 : 11;
				continue;
			case 8:
			case 11:
				if (!IsDigit())
				{
					return Reject(acceptKind, acceptPosition);
				}
				AppendChar();
				state = state == 8 ? 9 : 12;
				continue;
			// Exponent digits, recorded as kind 3. For example, '12.5e-3f' runs through states 16,
			// 5, 6, 7, 8, 9 and 13 and is accepted as kind 3.
			case 9:
			case 12:
				while (IsDigit())
				{
					AppendChar();
				}
				acceptPosition = Position;
				acceptKind = 3;
				if (IsRealSuffix())
				{
					AppendChar();
					state = 13;
					continue;
				}
				return Accept(3);
			case 13:
				return Accept(3);
			// Inside backtick-quoted text. Any character except line feed, backslash and backtick
			// is kept. A backtick closes the token as kind 4, a backslash starts an escape, and
			// anything else fails.
			case 14:
				if (CurrentChar <= '\t' || (CurrentChar >= '\v' && CurrentChar <= '[') || (CurrentChar >= ']' && CurrentChar <= '_') || (CurrentChar >= 'a' && CurrentChar <= '\uffff'))
				{
					AppendChar();
					continue;
				}
				if (Take('`'))
				{
					state = 15;
					continue;
				}
				// Nothing was recorded since the opening backtick, so an unterminated quote
				// becomes an error token holding everything read.
				if (!Take('\\'))
				{
					return Reject(acceptKind, acceptPosition);
				}
				state = 26;
				continue;
			case 15:
				return Accept(4);
			// Decimal integer. Once its digits are read, it is recorded as kind 2, and then it may
			// take integer suffixes (states 18-21), a real suffix, a '.' fraction or an exponent.
			// A longer form that fails falls back to the integer.
			case 16:
				while (IsDigit())
				{
					AppendChar();
				}
				acceptPosition = Position;
				acceptKind = 2;
				if (Take('U'))
				{
					state = 18;
					continue;
				}
				if (Take('u'))
				{
					state = 19;
					continue;
				}
				if (Take('L'))
				{
					state = 20;
					continue;
				}
				if (Take('l'))
				{
					state = 21;
					continue;
				}
				if (IsRealSuffix())
				{
					AppendChar();
					state = 13;
					continue;
				}
				if (Take('.'))
				{
					state = 5;
					continue;
				}
				if (IsExponent())
				{
					AppendChar();
					state = 10;
					continue;
				}
				return Accept(2);
			// A leading '0' is recorded as kind 2 at once. It differs from state 16 only by also
			// allowing the hex prefix, and any digit that follows hands over to state 16.
			case 17:
				acceptPosition = Position;
				acceptKind = 2;
				if (IsDigit())
				{
					AppendChar();
					state = 16;
					continue;
				}
				if (Take('U'))
				{
					state = 18;
					continue;
				}
				if (Take('u'))
				{
					state = 19;
					continue;
				}
				if (Take('L'))
				{
					state = 20;
					continue;
				}
				if (Take('l'))
				{
					state = 21;
					continue;
				}
				if (Take('X') || Take('x'))
				{
					state = 2;
					continue;
				}
				if (IsRealSuffix())
				{
					AppendChar();
					state = 13;
					continue;
				}
				if (Take('.'))
				{
					state = 5;
					continue;
				}
				if (IsExponent())
				{
					AppendChar();
					state = 10;
					continue;
				}
				return Accept(2);
			// After U/u only an L/l may follow, and after L/l only a U/u; both lead to state 4, so
			// at most two suffix letters are taken.
			case 18:
			case 19:
			case 22:
			case 23:
				acceptPosition = Position;
				acceptKind = 2;
				if (Take('L') || Take('l'))
				{
					state = 4;
					continue;
				}
				return Accept(2);
			case 20:
			case 21:
			case 24:
			case 25:
				acceptPosition = Position;
				acceptKind = 2;
				if (Take('U') || Take('u'))
				{
					state = 4;
					continue;
				}
				return Accept(2);
			// Escape after a backslash. The allowed characters are the two quotes, '0', backslash,
			// backtick, a, b, f, n, r, t and v. The escaped character stays in the text and the
			// quoted text resumes.
			case 26:
				if (CurrentChar == '"' || CurrentChar == '\'' || CurrentChar == '0' || CurrentChar == '\\' || (CurrentChar >= '`' && CurrentChar <= 'b') || CurrentChar == 'f' || CurrentChar == 'n' || CurrentChar == 'r' || CurrentChar == 't' || CurrentChar == 'v')
				{
					AppendChar();
					state = 14;
					continue;
				}
				return Reject(acceptKind, acceptPosition);
			// Accepting states, reached directly from CharTable or after a second operator
			// character; each only maps its state to a kind.
			case 27:
				return Accept(6);
			case 28:
				return Accept(7);
			case 29:
				return Accept(8);
			case 30:
				return Accept(10);
			case 31:
				return Accept(13);
			case 32:
				return Accept(15);
			case 33:
				return Accept(17);
			case 34:
				return Accept(23);
			case 35:
				return Accept(25);
			case 36:
				return Accept(29);
			case 37:
				return Accept(31);
			case 38:
				return Accept(33);
			case 39:
				return Accept(34);
			case 40:
				return Accept(35);
			case 41:
				return Accept(36);
			case 42:
				return Accept(37);
			case 43:
				return Accept(38);
			case 44:
				return Accept(40);
			case 45:
				return Accept(41);
			case 46:
				return Accept(42);
			// Chains like this one spell out the rest of an '@' word one character at a time, and
			// MatchChar gives state 0 on a mismatch. '@D' records no match first, so a partial
			// word becomes an error token.
			case 47:
				state = MatchChar('a', 48);
				continue;
			case 48:
				state = MatchChar('t', 49);
				continue;
			case 49:
				state = MatchChar('a', 50);
				continue;
			case 50:
				state = MatchChar('C', 51);
				continue;
			case 51:
				state = MatchChar('o', 52);
				continue;
			case 52:
				state = MatchChar('n', 53);
				continue;
			case 53:
				state = MatchChar('t', 54);
				continue;
			case 54:
				state = MatchChar('e', 55);
				continue;
			case 55:
				state = MatchChar('x', 56);
				continue;
			case 56:
				state = MatchChar('t', 57);
				continue;
			case 57:
				return Accept(43);
			case 58:
				state = MatchChar('l', 59);
				continue;
			case 59:
				state = MatchChar('f', 60);
				continue;
			case 60:
				return Accept(45);
			case 61:
				state = MatchChar('e', 62);
				continue;
			case 62:
				state = MatchChar('m', 63);
				continue;
			case 63:
				state = MatchChar('p', 64);
				continue;
			case 64:
				state = MatchChar('l', 65);
				continue;
			case 65:
				state = MatchChar('a', 66);
				continue;
			case 66:
				state = MatchChar('t', 67);
				continue;
			case 67:
				state = MatchChar('e', 68);
				continue;
			case 68:
				state = MatchChar('d', 69);
				continue;
			case 69:
				state = MatchChar('P', 70);
				continue;
			case 70:
				state = MatchChar('a', 71);
				continue;
			case 71:
				state = MatchChar('r', 72);
				continue;
			case 72:
				state = MatchChar('e', 73);
				continue;
			case 73:
				state = MatchChar('n', 74);
				continue;
			case 74:
				state = MatchChar('t', 75);
				continue;
			case 75:
				return Accept(47);
			case 76:
				return Accept(48);
			case 77:
				state = MatchChar('l', 78);
				continue;
			case 78:
				state = MatchChar('e', 79);
				continue;
			case 79:
				state = MatchChar('m', 80);
				continue;
			case 80:
				state = MatchChar('e', 81);
				continue;
			case 81:
				state = MatchChar('n', 82);
				continue;
			case 82:
				state = MatchChar('t', 83);
				continue;
			case 83:
				state = MatchChar('N', 84);
				continue;
			case 84:
				state = MatchChar('a', 85);
				continue;
			case 85:
				state = MatchChar('m', 86);
				continue;
			case 86:
				state = MatchChar('e', 87);
				continue;
			case 87:
				return Accept(49);
			case 88:
				return Accept(50);
			case 89:
				state = MatchChar('a', 90);
				continue;
			case 90:
				state = MatchChar('t', 91);
				continue;
			case 91:
				state = MatchChar('i', 92);
				continue;
			case 92:
				state = MatchChar('c', 93);
				continue;
			case 93:
				state = MatchChar('R', 94);
				continue;
			case 94:
				state = MatchChar('e', 95);
				continue;
			case 95:
				state = MatchChar('s', 96);
				continue;
			case 96:
				state = MatchChar('o', 97);
				continue;
			case 97:
				state = MatchChar('u', 98);
				continue;
			case 98:
				state = MatchChar('r', 99);
				continue;
			case 99:
				state = MatchChar('c', 100);
				continue;
			case 100:
				state = MatchChar('e', 101);
				continue;
			case 101:
				return Accept(51);
			case 102:
				state = MatchChar('e', 103);
				continue;
			case 103:
				state = MatchChar('f', 104);
				continue;
			case 104:
				state = MatchChar('e', 105);
				continue;
			case 105:
				state = MatchChar('r', 106);
				continue;
			case 106:
				state = MatchChar('e', 107);
				continue;
			case 107:
				state = MatchChar('n', 108);
				continue;
			case 108:
				state = MatchChar('c', 109);
				continue;
			case 109:
				state = MatchChar('e', 110);
				continue;
			case 110:
				return Accept(52);
			case 111:
				state = MatchChar('i', 112);
				continue;
			case 112:
				state = MatchChar('n', 113);
				continue;
			case 113:
				state = MatchChar('d', 114);
				continue;
			case 114:
				state = MatchChar('A', 115);
				continue;
			case 115:
				state = MatchChar('n', 116);
				continue;
			case 116:
				state = MatchChar('c', 117);
				continue;
			case 117:
				state = MatchChar('e', 118);
				continue;
			case 118:
				state = MatchChar('s', 119);
				continue;
			case 119:
				state = MatchChar('t', 120);
				continue;
			case 120:
				state = MatchChar('o', 121);
				continue;
			case 121:
				state = MatchChar('r', 122);
				continue;
			case 122:
				return Accept(54);
			case 123:
				return Accept(55);
			case 124:
				return Accept(58);
			case 125:
				return Accept(59);
			case 126:
				return Accept(60);
			case 127:
				return Accept(64);
			case 128:
				state = MatchChar('l', 129);
				continue;
			case 129:
				state = MatchChar('u', 130);
				continue;
			case 130:
				state = MatchChar('e', 131);
				continue;
			case 131:
				return Accept(67);
			case 132:
				state = MatchChar('r', 133);
				continue;
			case 133:
				state = MatchChar('a', 134);
				continue;
			case 134:
				state = MatchChar('m', 135);
				continue;
			case 135:
				state = MatchChar('e', 136);
				continue;
			case 136:
				state = MatchChar('t', 137);
				continue;
			case 137:
				state = MatchChar('e', 138);
				continue;
			case 138:
				state = MatchChar('r', 139);
				continue;
			case 139:
				return Accept(68);
			case 140:
				state = MatchChar('n', 141);
				continue;
			case 141:
				state = MatchChar('d', 142);
				continue;
			case 142:
				state = MatchChar('e', 143);
				continue;
			case 143:
				state = MatchChar('r', 144);
				continue;
			case 144:
				return Accept(69);
			case 145:
				state = MatchChar('g', 146);
				continue;
			case 146:
				state = MatchChar('s', 147);
				continue;
			case 147:
				return Accept(70);
			// A lone '.' is kind 57. A digit after it goes straight to the fraction state, so '.5'
			// is a real of kind 3.
			case 148:
				acceptPosition = Position;
				acceptKind = 57;
				if (IsDigit())
				{
					AppendChar();
					state = 6;
					continue;
				}
				return Accept(57);
			// Operator states record the one-character kind and then try a second character. '??',
			// '||', '&&', '!=', '==', '<=', '<<', '>=' and '>>' each reach their own accepting
			// state.
			case 149:
				acceptPosition = Position;
				acceptKind = 5;
				if (Take('?'))
				{
					state = 28;
					continue;
				}
				return Accept(5);
			case 150:
				acceptPosition = Position;
				acceptKind = 12;
				if (Take('|'))
				{
					state = 29;
					continue;
				}
				return Accept(12);
			case 151:
				acceptPosition = Position;
				acceptKind = 14;
				if (Take('&'))
				{
					state = 30;
					continue;
				}
				return Accept(14);
			case 152:
				acceptPosition = Position;
				acceptKind = 39;
				if (Take('='))
				{
					state = 32;
					continue;
				}
				return Accept(39);
			case 153:
				acceptPosition = Position;
				acceptKind = 65;
				if (Take('='))
				{
					state = 33;
					continue;
				}
				return Accept(65);
			case 154:
				acceptPosition = Position;
				acceptKind = 19;
				if (Take('='))
				{
					state = 34;
					continue;
				}
				if (Take('<'))
				{
					state = 36;
					continue;
				}
				return Accept(19);
			case 155:
				acceptPosition = Position;
				acceptKind = 21;
				if (Take('='))
				{
					state = 35;
					continue;
				}
				if (Take('>'))
				{
					state = 37;
					continue;
				}
				return Accept(21);
			// After '@', the second character picks a path. '@c', '@e' and '@r' accept at once,
			// while '@s', '@p', '@a' and '@v' record their own kinds but may go on. Other listed
			// letters must finish their word, and any other character gives an error token holding
			// only '@'.
			case 156:
				if (Take('c'))
				{
					state = 46;
				}
				else if (Take('D'))
				{
					state = 47;
				}
				else if (Take('s'))
				{
					state = 157;
				}
				else if (Take('S'))
				{
					state = 158;
				}
				else if (Take('p'))
				{
					state = 159;
				}
				else if (Take('T'))
				{
					state = 61;
				}
				else if (Take('e'))
				{
					state = 76;
				}
				else if (Take('E'))
				{
					state = 77;
				}
				else if (Take('r'))
				{
					state = 88;
				}
				else if (Take('R'))
				{
					state = 102;
				}
				else if (Take('a'))
				{
					state = 160;
				}
				else if (Take('F'))
				{
					state = 111;
				}
				else if (Take('v'))
				{
					state = 161;
				}
				else
				{
					state = 0;
				}
				continue;
			// '@s' is recorded as kind 44. '@se' must then finish its word, and a mismatch rejects
			// back to '@s', so '@sea' yields '@s'.
			case 157:
				acceptPosition = Position;
				acceptKind = 44;
				if (Take('e'))
				{
					state = 140;
					continue;
				}
				return Accept(44);
			// '@S' is not a token on its own; it must go on with 'e' or 't', or the result is an
			// error token.
			case 158:
				if (Take('e'))
				{
					state = 58;
					continue;
				}
				if (Take('t'))
				{
					state = 89;
					continue;
				}
				return Reject(acceptKind, acceptPosition);
			case 159:
				acceptPosition = Position;
				acceptKind = 46;
				if (Take('a'))
				{
					state = 132;
					continue;
				}
				return Accept(46);
			case 160:
				acceptPosition = Position;
				acceptKind = 53;
				if (Take('r'))
				{
					state = 145;
					continue;
				}
				return Accept(53);
			case 161:
				acceptPosition = Position;
				acceptKind = 66;
				if (Take('a'))
				{
					state = 128;
					continue;
				}
				return Accept(66);
			// A state number with no case finishes the token without setting a kind here.
			default:
				return FinishToken();
			}
		}
	}

	/// <summary>
	/// Falls back to the last accepting point: it cuts the buffer to acceptPosition minus Start
	/// characters, calls Rewind, and then applies the recorded kind. With ErrorKind nothing was
	/// recorded, so the text read so far is kept unchanged.
	/// </summary>
	private MemberSignature Reject(int acceptKind, int acceptPosition)
	{
		if (acceptKind != ErrorKind)
		{
			BufferLength = acceptPosition - CurrentToken.Start;
			Rewind();
		}
		return Accept(acceptKind);
	}

	private MemberSignature Accept(int kind)
	{
		CurrentToken.Kind = kind;
		return FinishToken();
	}

	private MemberSignature FinishToken()
	{
		CurrentToken.Text = new string(Buffer, 0, BufferLength);
		return CurrentToken;
	}

	/// <summary>
	/// Returning 0 sends the loop to state 0, which calls Reject.
	/// </summary>
	private int MatchChar(char expected, int nextState)
	{
		if (!Take(expected))
		{
			return 0;
		}
		return nextState;
	}

	/// <summary>
	/// Consumes the character only when it matches, so a run of failed Take calls leaves the input
	/// in place for the next test.
	/// </summary>
	private bool Take(char expected)
	{
		if (CurrentChar != expected)
		{
			return false;
		}
		AppendChar();
		return true;
	}

	private bool IsDigit()
	{
		return CurrentChar >= '0' && CurrentChar <= '9';
	}

	private bool IsHexDigit()
	{
		return (CurrentChar >= '0' && CurrentChar <= '9') || (CurrentChar >= 'A' && CurrentChar <= 'F') || (CurrentChar >= 'a' && CurrentChar <= 'f');
	}

	/// <summary>
	/// Real-number suffix letters D, F and M in either case; after one of them, state 13 accepts
	/// without reading further.
	/// </summary>
	private bool IsRealSuffix()
	{
		return CurrentChar == 'D' || CurrentChar == 'F' || CurrentChar == 'M' || CurrentChar == 'd' || CurrentChar == 'f' || CurrentChar == 'm';
	}

	private bool IsExponent()
	{
		return CurrentChar == 'E' || CurrentChar == 'e';
	}
}
