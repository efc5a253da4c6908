/*
 * Builds an expression tree from a token stream by recursive descent, where each Parse method
 * handles one grammar rule and returns its result through an out or ref ChildNode3. OnReset starts
 * the parse: it runs ParseRoot, which uses the state field to pick one of five top-level
 * sequences, and then requires the end-of-input token. Binary operators pass through a fixed chain
 * of methods from conditional down to unary. Each method parses its operands with the next,
 * tighter-binding one and folds repeated operators to the left. The same state also decides, in
 * ParseExpression, which primary forms are accepted, such as literals, constant values, extensions
 * or name references. Top-level results are collected in a NodeList2, and the file also holds a
 * resolver base whose members resolve nothing and a provider that creates a FeatureChecker.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Token look-ahead, consumption and error reporting come from ParserBase. currentState is the
/// token being examined, and previousState is the token that Advance or ReportOrAdvance just
/// consumed, whose Value is read throughout. ReportOrAdvance is given the token kind expected next,
/// as in the paired 40 and 41 around parenthesized parts.
/// </summary>
internal sealed class FormulaParser : ParserBase {
    /// <summary>
    /// Selects both the top-level sequence that ParseRoot runs and the primary rule that
    /// ParseExpression uses at every nesting depth, so it has to be set before parsing starts.
    /// </summary>
    private TokenKind state;
    /// <summary>
    /// Each top-level sequence method replaces this with a fresh list. If state matches no mode,
    /// ParseRoot assigns nothing and the field keeps whatever it held before.
    /// </summary>
    private NodeList2 nodes;

    protected override int GetLimit() {
        return 71;
    }

    /// <summary>
    /// Kind 0 marks end of input; ParseRoot and OnReset pass 0 to ReportOrAdvance to require that
    /// all tokens were consumed.
    /// </summary>
    protected override bool IsEndOfInput(int kind) {
        return kind == 0;
    }

    /// <summary>
    /// Gets the evaluation mode for the expression being parsed.
    /// </summary>
    public TokenKind GetState() {
        return state;
    }

    /// <summary>
    /// Sets the evaluation mode for the expression being parsed.
    /// </summary>
    public void SetState(TokenKind value) {
        state = value;
    }

    public NodeList2 GetNodes() {
        return nodes;
    }

    /// <summary>
    /// A function call starts with an identifier token (kind 1) followed by one particular string
    /// token. Every caller passes 1, the offset the callers treat as the token in currentState, and
    /// nothing is consumed.
    /// </summary>
    private bool IsFunctionCallAt(int offset) {
        if (!MatchIntsAt(offset, new int[] { 1 })) {
            return false;
        }
        return MatchStringsAt(offset + 1, new string[] { StringTable4.Get(-662455262) });
    }

    /// <summary>
    /// Checks, without consuming anything, for the opening string at offset, then a type specifier,
    /// then the closing string. The closing string is looked for right after the specifier's
    /// measured length, so with a one-token specifier and offset 1 it must be at offset 3.
    /// </summary>
    private bool IsEnclosedTypeAt(int offset, string opening, string closing) {
        if (!MatchStringsAt(offset, new string[] { opening })) {
            return false;
        }
        int length;
        if (!TryMatchTypeSpecifier(offset + 1, out length)) {
            return false;
        }
        if (!MatchStringsAt(offset + 1 + length, new string[] { closing })) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Discards the token count when only a yes or no is needed, as when choosing the variable form
    /// over other primaries.
    /// </summary>
    private bool IsTypeSpecifierAt(int offset) {
        int length;
        return TryMatchTypeSpecifier(offset, out length);
    }

    /// <summary>
    /// Measures how many tokens a type specifier spans from offset without consuming them; length
    /// is 0 whenever the result is false.
    /// </summary>
    private bool TryMatchTypeSpecifier(int offset, out int length) {
        length = 0;
        // First form: one token from ProxyMethod.Names, optionally followed by a particular string
        // token, giving length 1 or 2.
        if (MatchStringsAt(offset + length, ProxyMethod.Names)) {
            length = length + 1;
            if (MatchStringsAt(offset + length, new string[] { StringTable4.Get(-662076607) })) {
                length = length + 1;
            }
            return true;
        }
        // Second form: a particular string token followed by an identifier (kind 1), giving length
        // 2. Input that fits neither form is not a type specifier.
        if (MatchStringsAt(offset + length, new string[] { StringTable4.Get(-662216327) }) &&
            MatchIntsAt(offset + length + 1, new int[] { 1 })) {
            length = length + 2;
        } else {
            length = 0;
            return false;
        }
        // An optional pair of a separator string and another identifier extends the length to 4,
        // and only then may the trailing string token follow, giving 5. The longest second form
        // spans offset through offset + 4.
        if (MatchStringsAt(offset + length, new string[] { StringTable4.Get(-662220238) }) &&
            MatchIntsAt(offset + length + 1, new int[] { 1 })) {
            length = length + 2;
            if (MatchStringsAt(offset + length, new string[] { StringTable4.Get(-662076607) })) {
                length = length + 1;
            }
        }
        return true;
    }

    /// <summary>
    /// The base class obtains its report writer here; this parser supplies a MessageTable over the
    /// given source.
    /// </summary>
    protected override ReportWriter CreateReportWriter(Source source) {
        return new MessageTable(source);
    }

    protected override void OnCompleted() {
    }

    /// <summary>
    /// Each mode has its own top-level sequence. An unknown mode reports error 72 and parses
    /// nothing, but the end-of-input check below still runs.
    /// </summary>
    private void ParseRoot() {
        if (GetState() == TokenKind.SingleExpression) {
            ParseSingleExpression();
        } else if (GetState() == TokenKind.MultipleExpressions) {
            ParseMultipleExpressions();
        } else if (GetState() == TokenKind.ArgumentSeparated) {
            ParseArgumentSeparatedExpressions();
        } else if (GetState() == TokenKind.ArgumentSeparatedOrDefault) {
            ParseArgumentSeparatedExpressionsOrDefault();
        } else if (GetState() == TokenKind.NamedArgumentSeparated) {
            ParseNamedArgumentSeparatedExpressions();
        } else
            ReportError(72);
        ReportOrAdvance(0);
    }

    /// <summary>
    /// Parse rule SequenceSingleExpression
    /// </summary>
    private void ParseSingleExpression() {
        // Exactly one expression is parsed and stored, so nodes holds one item on this path.
        nodes = new NodeList2();
        ChildNode3 node;
        ParseExpressionOrDefault(out node);
        nodes.GetItems().Add(node);
    }

    /// <summary>
    /// Parse rule SequenceMultipleExpressions
    /// </summary>
    private void ParseMultipleExpressions() {
        // Two shapes are accepted. If ScanStrings finds a particular string token, the input is a
        // list of named arguments. Otherwise it must be a single ordinary expression.
        nodes = new NodeList2();
        ChildNode3 node;
        if (ScanStrings(0, new string[] { StringTable4.Get(-662459247) })) {
            // The loop repeats while the token at offset 0 matches the separator string and the
            // token at offset 1 is not kind 0. A separator right before end of input therefore
            // ends the list instead of starting another argument.
            do {
                ParseCommandArgumentNamedExpression(out node);
                // Tokens of kind 64 after each argument are skipped before the separator check.
                while (currentState.Kind == 64) {
                    Advance();
                }
                nodes.GetItems().Add(node);
            } while (MatchStringsAt(0, new string[] { StringTable4.Get(-662460395) }) && !MatchIntsAt(1, new int[1]));
        } else {
            // Transition set 1 is the test used before a full expression is parsed here and in the
            // function-argument and parenthesized forms.
            if (HasTransition(1)) {
                ParseExpressionOrDefault(out node);
                nodes.GetItems().Add(node);
                return;
            }
            // Neither shape matched, so nodes stays the new empty list.
            ReportError(73);
        }
    }

    /// <summary>
    /// Parse rule SequenceArgumentSeparatedExpressions
    /// </summary>
    private void ParseArgumentSeparatedExpressions() {
        // Holds one or more references, each parsed with function calls and constant values
        // allowed. The separator loop matches named-argument mode, and kind 64 tokens are skipped
        // after every item.
        nodes = new NodeList2();
        ChildNode3 node;
        ParseVariableReferenceAllowExtensions(out node);
        while (currentState.Kind == 64) {
            Advance();
        }
        nodes.GetItems().Add(node);
        while (MatchStringsAt(0, new string[] { StringTable4.Get(-662460395) }) && !MatchIntsAt(1, new int[1])) {
            ParseVariableReferenceAllowExtensions(out node);
            while (currentState.Kind == 64) {
                Advance();
            }
            nodes.GetItems().Add(node);
        }
    }

    /// <summary>
    /// Parse rule SequenceArgumentSeparatedExpressionsOrDefault
    /// </summary>
    private void ParseArgumentSeparatedExpressionsOrDefault() {
        // Shares the single-expression sequence, so this mode differs from SingleExpression only
        // in the primary rule that ParseExpression selects.
        ParseSingleExpression();
    }

    /// <summary>
    /// Parse rule SequenceNamedArgumentSeparatedExpressions
    /// </summary>
    private void ParseNamedArgumentSeparatedExpressions() {
        // Same list shape as ParseArgumentSeparatedExpressions, but each item may also be a name
        // reference of kind 69 or 70.
        nodes = new NodeList2();
        ChildNode3 node;
        ParseVariableReferenceAllowExtensionsAllowReferences(out node);
        while (currentState.Kind == 64) {
            Advance();
        }
        nodes.GetItems().Add(node);
        while (MatchStringsAt(0, new string[] { StringTable4.Get(-662460395) }) && !MatchIntsAt(1, new int[1])) {
            ParseVariableReferenceAllowExtensionsAllowReferences(out node);
            while (currentState.Kind == 64) {
                Advance();
            }
            nodes.GetItems().Add(node);
        }
    }

    /// <summary>
    /// Parse rule ExpressionOrDefault
    /// </summary>
    private void ParseExpressionOrDefault(out ChildNode3 node) {
        // Entry for a full expression. Every nested position, such as arguments, list items,
        // parenthesized parts and conditional branches, returns here, so each starts the
        // precedence chain at its loosest level.
        ParseConditionalExpression(out node);
    }

    /// <summary>
    /// Parse rule ConditionalExpressionOrDefault
    /// </summary>
    private void ParseConditionalExpression(out ChildNode3 node) {
        // Kind 5 after the condition starts a conditional, and kind 6 must separate the branches.
        // Both branches restart at ParseExpressionOrDefault, so a, 5, b, 6, c, 5, d, 6, e nests as
        // Ternary(a, b, Ternary(c, d, e)).
        node = null;
        ChildNode3 whenTrue = null;
        ChildNode3 whenFalse = null;
        ParseOrExpression(out node);
        if (currentState.Kind == 5) {
            Advance();
            ParseExpressionOrDefault(out whenTrue);
            ReportOrAdvance(6);
            ParseExpressionOrDefault(out whenFalse);
            node = new ConditionalNode(ConditionalNode.ConditionalKind.Ternary, node, whenTrue, whenFalse);
        }
    }

    /// <summary>
    /// Parse rule OrExpressionOrDefault
    /// </summary>
    private void ParseOrExpression(out ChildNode3 node) {
        // The left operand is parsed first, then each kind 7 adds one operand, folding to the
        // left: a, 7, b, 7, c becomes Or(Or(a, b), c). Operands come from ParseAndExpression, so
        // And binds tighter than Or.
        node = null;
        ChildNode3 right = null;
        ParseAndExpression(out node);
        while (currentState.Kind == 7) {
            Advance();
            ParseAndExpression(out right);
            node = new BinaryNode(BinaryNode.BinaryOperator.Or, node, right);
        }
    }

    /// <summary>
    /// Parse rule AndExpressionOrDefault
    /// </summary>
    private void ParseAndExpression(out ChildNode3 node) {
        node = null;
        ChildNode3 right = null;
        ParseOverlappedOrExpression(out node);
        // Kinds 8 and 9 both produce an And node; the two branches consume the token the same way.
        while (currentState.Kind == 8 || currentState.Kind == 9) {
            if (currentState.Kind == 8) {
                Advance();
            } else {
                Advance();
            }
            ParseOverlappedOrExpression(out right);
            node = new BinaryNode(BinaryNode.BinaryOperator.And, node, right);
        }
    }

    /// <summary>
    /// Parse rule OverlappedOrExpressionOrDefault
    /// </summary>
    private void ParseOverlappedOrExpression(out ChildNode3 node) {
        node = null;
        ChildNode3 right = null;
        ParseXorExpression(out node);
        // Kinds 10 and 11 both produce OverlappedOr, one level tighter than And.
        while (currentState.Kind == 10 || currentState.Kind == 11) {
            if (currentState.Kind == 10) {
                Advance();
            } else {
                Advance();
            }
            ParseXorExpression(out right);
            node = new BinaryNode(BinaryNode.BinaryOperator.OverlappedOr, node, right);
        }
    }

    /// <summary>
    /// Parse rule XorExpressionOrDefault
    /// </summary>
    private void ParseXorExpression(out ChildNode3 node) {
        node = null;
        ChildNode3 right = null;
        ParseEquivalenceExpression(out node);
        // Kind 12 builds Xor between OverlappedOr and Equivalence in precedence, folding left like
        // the other levels.
        while (currentState.Kind == 12) {
            Advance();
            ParseEquivalenceExpression(out right);
            node = new BinaryNode(BinaryNode.BinaryOperator.Xor, node, right);
        }
    }

    /// <summary>
    /// Parse rule EquivalenceExpressionOrDefault
    /// </summary>
    private void ParseEquivalenceExpression(out ChildNode3 node) {
        node = null;
        ChildNode3 right = null;
        ParseImplicationExpression(out node);
        // Kind 13 builds Equivalence from implication-level operands.
        while (currentState.Kind == 13) {
            Advance();
            ParseImplicationExpression(out right);
            node = new BinaryNode(BinaryNode.BinaryOperator.Equivalence, node, right);
        }
    }

    /// <summary>
    /// Parse rule ImplicationExpressionOrDefault
    /// </summary>
    private void ParseImplicationExpression(out ChildNode3 node) {
        node = null;
        ChildNode3 right = null;
        ParseEqualityExpression(out node);
        // Kind 14 builds Implication. Because the loop folds left, a, 14, b, 14, c becomes
        // Implication(Implication(a, b), c).
        while (currentState.Kind == 14) {
            Advance();
            ParseEqualityExpression(out right);
            node = new BinaryNode(BinaryNode.BinaryOperator.Implication, node, right);
        }
    }

    /// <summary>
    /// Parse rule EqualityExpressionOrDefault
    /// </summary>
    private void ParseEqualityExpression(out ChildNode3 node) {
        node = null;
        ChildNode3 right = null;
        ParseComparisonExpression(out node);
        // Transition set 2 decides whether another equality operator follows. Kinds 15 and 16 give
        // Equal, and any other token admitted by the set is consumed as NotEqual.
        while (HasTransition(2)) {
            if (currentState.Kind == 15 || currentState.Kind == 16) {
                if (currentState.Kind == 15) {
                    Advance();
                } else {
                    Advance();
                }
                ParseComparisonExpression(out right);
                node = new BinaryNode(BinaryNode.BinaryOperator.Equal, node, right);
            } else {
                if (currentState.Kind == 17) {
                    Advance();
                } else {
                    Advance();
                }
                ParseComparisonExpression(out right);
                node = new BinaryNode(BinaryNode.BinaryOperator.NotEqual, node, right);
            }
        }
    }

    /// <summary>
    /// Parse rule ComparisonExpressionOrDefault
    /// </summary>
    private void ParseComparisonExpression(out ChildNode3 node) {
        node = null;
        ChildNode3 right = null;
        ParseShiftExpression(out node);
        // Relational kinds come in pairs with one meaning each: 19/20 LessThan, 21/22 GreaterThan,
        // 23/24 LessThanOrEqual and 25/26 GreaterThanOrEqual. Each takes a shift expression on the
        // right.
        while (HasTransition(3)) {
            switch (currentState.Kind) {
                default:
                    break;
                case 19:
                case 20:
                    if (currentState.Kind == 19) {
                        Advance();
                    } else {
                        Advance();
                    }
                    ParseShiftExpression(out right);
                    node = new BinaryNode(BinaryNode.BinaryOperator.LessThan, node, right);
                    break;
                case 21:
                case 22:
                    if (currentState.Kind == 21) {
                        Advance();
                    } else {
                        Advance();
                    }
                    ParseShiftExpression(out right);
                    node = new BinaryNode(BinaryNode.BinaryOperator.GreaterThan, node, right);
                    break;
                case 23:
                case 24:
                    if (currentState.Kind == 23) {
                        Advance();
                    } else {
                        Advance();
                    }
                    ParseShiftExpression(out right);
                    node = new BinaryNode(BinaryNode.BinaryOperator.LessThanOrEqual, node, right);
                    break;
                case 25:
                case 26:
                    if (currentState.Kind == 25) {
                        Advance();
                    } else {
                        Advance();
                    }
                    ParseShiftExpression(out right);
                    node = new BinaryNode(BinaryNode.BinaryOperator.GreaterThanOrEqual, node, right);
                    break;
                // Kinds 27 and 28 take a type instead of an expression on the right and wrap the
                // left side in an Is or As node carrying that ProxyMethod. The loop continues, so
                // a further operator applies to the wrapped node.
                case 27:
                    Advance();
                    ParseMixinSpecifier(out right);
                    node = new UnaryNode(UnaryNode.Operation.Is, node, (ProxyMethod)right);
                    break;
                case 28:
                    Advance();
                    ParseMixinSpecifier(out right);
                    node = new UnaryNode(UnaryNode.Operation.As, node, (ProxyMethod)right);
                    break;
            }
        }
    }

    /// <summary>
    /// Parse rule ShiftExpressionOrDefault
    /// </summary>
    private void ParseShiftExpression(out ChildNode3 node) {
        node = null;
        ChildNode3 right = null;
        ParseAdditionExpression(out node);
        // Kinds 29 and 30 give ShiftLeft, and any other token admitted by transition set 4 is
        // consumed as ShiftRight. Addition operands bind tighter than shifts.
        while (HasTransition(4)) {
            if (currentState.Kind == 29 || currentState.Kind == 30) {
                if (currentState.Kind == 29) {
                    Advance();
                } else {
                    Advance();
                }
                ParseAdditionExpression(out right);
                node = new BinaryNode(BinaryNode.BinaryOperator.ShiftLeft, node, right);
            } else {
                if (currentState.Kind == 31) {
                    Advance();
                } else {
                    Advance();
                }
                ParseAdditionExpression(out right);
                node = new BinaryNode(BinaryNode.BinaryOperator.ShiftRight, node, right);
            }
        }
    }

    /// <summary>
    /// Parse rule MixinSpecifier
    /// </summary>
    private void ParseMixinSpecifier(out ChildNode3 node) {
        // Reads a type name into a ProxyMethod. A name from ProxyMethod.Names is taken as one
        // identifier token. Otherwise kind 58 must come first, then an identifier, then optionally
        // kind 6 and a second identifier, joined into one name with a fixed separator string. The
        // signature is always the first identifier token.
        node = null;
        string name = string.Empty;
        MemberSignature signature = null;
        if (MatchStringsAt(1, ProxyMethod.Names)) {
            ReportOrAdvance(1);
            signature = previousState;
            name = previousState.Value;
        } else if (currentState.Kind == 58) {
            Advance();
            ReportOrAdvance(1);
            signature = previousState;
            name = previousState.Value;
            if (currentState.Kind == 6) {
                Advance();
                ReportOrAdvance(1);
                name = name + StringTable4.Get(-662220238) + previousState.Value;
            }
        } else
            ReportError(74);
        // When neither form matched, name is still empty and signature null at this point.
        node = new ProxyMethod(name, null, ProxyMethod.ProxyOwner.None, null, signature);
        // A trailing kind 5 marks the type optional. After an Is or As, this consumes a kind 5
        // that ParseConditionalExpression would otherwise take as the start of a conditional.
        if (currentState.Kind == 5) {
            Advance();
            ((ProxyMethod)node).SetOptional(true);
        }
    }

    /// <summary>
    /// Parse rule AdditionExpressionOrDefault
    /// </summary>
    private void ParseAdditionExpression(out ChildNode3 node) {
        node = null;
        ChildNode3 right = null;
        ParseMultiplicativeExpression(out node);
        // Kind 33 adds and kind 34 subtracts, folding left: a, 34, b, 34, c gives
        // Subtract(Subtract(a, b), c). Operands come from the multiplicative level, so a, 33, b,
        // 35, c gives Add(a, Multiply(b, c)).
        while (currentState.Kind == 33 || currentState.Kind == 34) {
            if (currentState.Kind == 33) {
                Advance();
                ParseMultiplicativeExpression(out right);
                node = new BinaryNode(BinaryNode.BinaryOperator.Add, node, right);
            } else {
                Advance();
                ParseMultiplicativeExpression(out right);
                node = new BinaryNode(BinaryNode.BinaryOperator.Subtract, node, right);
            }
        }
    }

    /// <summary>
    /// Parse rule MultiplicativeExpressionOrDefault
    /// </summary>
    private void ParseMultiplicativeExpression(out ChildNode3 node) {
        node = null;
        ChildNode3 right = null;
        ParseUnaryExpression(out node);
        // Kinds 35, 36 and 37 map to Multiply, Divide and Modulo, all at one precedence level and
        // folded left.
        while (currentState.Kind == 35 || (currentState.Kind == 36 || currentState.Kind == 37)) {
            if (currentState.Kind == 35) {
                Advance();
                ParseUnaryExpression(out right);
                node = new BinaryNode(BinaryNode.BinaryOperator.Multiply, node, right);
            } else if (currentState.Kind == 36) {
                Advance();
                ParseUnaryExpression(out right);
                node = new BinaryNode(BinaryNode.BinaryOperator.Divide, node, right);
            } else {
                Advance();
                ParseUnaryExpression(out right);
                node = new BinaryNode(BinaryNode.BinaryOperator.Modulo, node, right);
            }
        }
    }

    /// <summary>
    /// Parse rule UnaryExpressionOrDefault
    /// </summary>
    private void ParseUnaryExpression(out ChildNode3 node) {
        node = null;
        // Prefix operators and casts are collected first, in source order, and linked into a chain
        // only after the operand has been parsed.
        List<OperatorNode> operators = new List<OperatorNode>();
        // The loop stops when transition set 1 rejects the token, or when the token is none of the
        // prefix kinds and does not open an enclosed type.
        while (HasTransition(1)) {
            if (currentState.Kind == 33) {
                Advance();
                operators.Add(new PrefixNode(PrefixNode.PrefixOperator.Plus, null));
            } else if (currentState.Kind == 34) {
                Advance();
                operators.Add(new PrefixNode(PrefixNode.PrefixOperator.Negate, null));
            } else if (currentState.Kind == 38) {
                Advance();
                operators.Add(new PrefixNode(PrefixNode.PrefixOperator.Not, null));
            } else if (currentState.Kind == 39) {
                Advance();
                operators.Add(new PrefixNode(PrefixNode.PrefixOperator.Not, null));
            } else {
                // This is a cast only when the opening token, a complete type specifier and the
                // closing token are all ahead. Otherwise the loop ends and the opening token is
                // left for ParseExpression, where every mode handles kind 40 as a parenthesized
                // form.
                if (!IsEnclosedTypeAt(1, StringTable4.Get(-662455262), StringTable4.Get(-662455238))) {
                    break;
                }
                ReportOrAdvance(40);
                ChildNode3 type;
                ParseMixinSpecifier(out type);
                operators.Add(new UnaryNode(UnaryNode.Operation.Cast, null, (ProxyMethod)type));
                ReportOrAdvance(41);
            }
        }
        ParseExpression(out node);
        // Each operator takes the next one as its operand and the last takes the parsed
        // expression, so the first operator becomes the root: 34, 38, x gives Negate(Not(x)). With
        // no operators, the parsed expression is returned unchanged.
        for (int i = 0; i < operators.Count - 1; i++) {
            operators[i].SetOperand(operators[i + 1]);
        }
        if (operators.Count > 0) {
            Enumerable.Last(operators).SetOperand(node);
            node = Enumerable.First(operators);
        }
    }

    /// <summary>
    /// Parse rule Expression
    /// </summary>
    private void ParseExpression(out ChildNode3 node) {
        // The primary rule is chosen by mode. Because the chain re-enters here at every depth, a
        // parenthesized or argument expression accepts the same primaries as the top level.
        node = null;
        if (GetState() == TokenKind.SingleExpression) {
            ParseExpressionImportAll(out node);
        } else if (GetState() == TokenKind.MultipleExpressions) {
            ParseExpressionImport(out node);
        } else if (GetState() == TokenKind.ArgumentSeparated) {
            ParseExpressionImportAllowExtensions(out node);
        } else if (GetState() == TokenKind.ArgumentSeparatedOrDefault) {
            ParseExpressionImportAllowExtensionsAllowReferences(out node);
        } else if (GetState() == TokenKind.NamedArgumentSeparated) {
            ParseNamedExpressionImportAllowExtensions(out node);
        } else
            ReportError(75);
    }

    /// <summary>
    /// Parse rule ExpressionImportAll
    /// </summary>
    private void ParseExpressionImportAll(out ChildNode3 node) {
        // Test order matters. A type specifier and a function call can both begin with an
        // identifier, so these longer forms are tried before a bare name of kind 1.
        node = null;
        if (HasTransition(5)) {
            ParseLiteral(out node);
        } else if (HasTransition(6)) {
            ParseConstantValue(out node);
        } else if (currentState.Kind == 56) {
            ParseVariableInnerTypeReference(out node);
        } else if (IsTypeSpecifierAt(1)) {
            ParseVariable(out node, true);
        } else if (IsFunctionCallAt(1)) {
            ParseFunctionOrVariable(out node);
        } else if (currentState.Kind == 1) {
            ParseVariableInnerName(out node);
        } else if (currentState.Kind == 59) {
            ParseExpressionList(out node);
        } else if (currentState.Kind == 40) {
            // Inside parentheses, a type specifier means a variable whose target may not be a
            // function call, marked Parenthesized. Otherwise a whole nested expression is parsed.
            // Kind 41 must close either form.
            Advance();
            if (IsTypeSpecifierAt(1)) {
                ParseVariable(out node, false);
                ((ProxyMethod)node).SetOwner(ProxyMethod.ProxyOwner.Parenthesized);
            } else if (HasTransition(1)) {
                ParseExpressionOrDefault(out node);
            } else
                ReportError(76);
            ReportOrAdvance(41);
        } else
            ReportError(77);
        // Lists and kind 57 suffixes may follow any primary, with function calls allowed after
        // kind 57.
        ParseSuffixSet(ref node, true);
    }

    /// <summary>
    /// Parse rule ExpressionImport
    /// </summary>
    private void ParseExpressionImport(out ChildNode3 node) {
        // A narrower primary set for MultipleExpressions mode. It has no constant values, bare
        // names, function calls or lists, but does accept raw strings of kind 66 or 67, and its
        // parentheses always hold a full expression.
        node = null;
        if (HasTransition(5)) {
            ParseLiteral(out node);
        } else if (currentState.Kind == 66 || currentState.Kind == 67) {
            ParseRawStringLiteral(out node);
        } else if (currentState.Kind == 56) {
            ParseVariableInnerTypeReference(out node);
        } else if (IsTypeSpecifierAt(1)) {
            ParseVariable(out node, true);
        } else if (currentState.Kind == 40) {
            Advance();
            ParseExpressionOrDefault(out node);
            ReportOrAdvance(41);
        } else
            ReportError(78);
        ParseSuffixSet(ref node, true);
    }

    /// <summary>
    /// Parse rule ExpressionImportAllowExtensions
    /// </summary>
    private void ParseExpressionImportAllowExtensions(out ChildNode3 node) {
        // Like ParseExpressionImportAll, except that transition set 7 admits extension values
        // through ParseExtension where constant values would be.
        node = null;
        if (HasTransition(5)) {
            ParseLiteral(out node);
        } else if (HasTransition(7)) {
            ParseExtension(out node);
        } else if (currentState.Kind == 56) {
            ParseVariableInnerTypeReference(out node);
        } else if (IsTypeSpecifierAt(1)) {
            ParseVariable(out node, true);
        } else if (IsFunctionCallAt(1)) {
            ParseFunctionOrVariable(out node);
        } else if (currentState.Kind == 1) {
            ParseVariableInnerName(out node);
        } else if (currentState.Kind == 59) {
            ParseExpressionList(out node);
        } else if (currentState.Kind == 40) {
            Advance();
            if (IsTypeSpecifierAt(1)) {
                ParseVariable(out node, false);
                ((ProxyMethod)node).SetOwner(ProxyMethod.ProxyOwner.Parenthesized);
            } else if (HasTransition(1)) {
                ParseExpressionOrDefault(out node);
            } else
                ReportError(79);
            ReportOrAdvance(41);
        } else
            ReportError(80);
        ParseSuffixSet(ref node, true);
    }

    /// <summary>
    /// Parse rule ExpressionImportAllowExtensionsAllowReferences
    /// </summary>
    private void ParseExpressionImportAllowExtensionsAllowReferences(out ChildNode3 node) {
        // Delegates wholly, so the ArgumentSeparated and ArgumentSeparatedOrDefault modes accept
        // the same primaries.
        ParseExpressionImportAllowExtensions(out node);
    }

    /// <summary>
    /// Parse rule NamedExpressionImportAllowExtensions
    /// </summary>
    private void ParseNamedExpressionImportAllowExtensions(out ChildNode3 node) {
        // Like ParseExpressionImportAll, except that transition set 8 admits name references,
        // which cover constant values and kinds 69 and 70.
        node = null;
        if (HasTransition(5)) {
            ParseLiteral(out node);
        } else if (HasTransition(8)) {
            ParseNameReference(out node);
        } else if (currentState.Kind == 56) {
            ParseVariableInnerTypeReference(out node);
        } else if (IsTypeSpecifierAt(1)) {
            ParseVariable(out node, true);
        } else if (IsFunctionCallAt(1)) {
            ParseFunctionOrVariable(out node);
        } else if (currentState.Kind == 1) {
            ParseVariableInnerName(out node);
        } else if (currentState.Kind == 59) {
            ParseExpressionList(out node);
        } else if (currentState.Kind == 40) {
            Advance();
            if (IsTypeSpecifierAt(1)) {
                ParseVariable(out node, false);
                ((ProxyMethod)node).SetOwner(ProxyMethod.ProxyOwner.Parenthesized);
            } else if (HasTransition(1)) {
                ParseExpressionOrDefault(out node);
            } else
                ReportError(81);
            ReportOrAdvance(41);
        } else
            ReportError(82);
        ParseSuffixSet(ref node, true);
    }

    /// <summary>
    /// Parse rule Literal
    /// </summary>
    private void ParseLiteral(out ChildNode3 node) {
        // Kinds 2, 3 and 4 give integer, floating-point and string literals converted by
        // ValueHelpers from the token text. Kinds 61 and 62 both give Boolean literals whose value
        // ParseBool takes from the text. Kind 63 gives a null literal with no value.
        node = null;
        switch (currentState.Kind) {
            case 2:
                Advance();
                node = new LiteralNode(LiteralNode.LiteralKind.Integer, ValueHelpers.ParseInteger(previousState.Value));
                return;
            case 3:
                Advance();
                node = new LiteralNode(LiteralNode.LiteralKind.FloatingPoint, ValueHelpers.ParseFloatingPoint(previousState.Value));
                return;
            case 4:
                Advance();
                node = new LiteralNode(LiteralNode.LiteralKind.String, ValueHelpers.ParseQuoted(previousState.Value));
                return;
            case 61:
                Advance();
                node = new LiteralNode(LiteralNode.LiteralKind.Boolean, ValueHelpers.ParseBool(previousState.Value));
                return;
            case 62:
                Advance();
                node = new LiteralNode(LiteralNode.LiteralKind.Boolean, ValueHelpers.ParseBool(previousState.Value));
                return;
            case 63:
                Advance();
                node = new LiteralNode(LiteralNode.LiteralKind.Null, null);
                return;
            default:
                ReportError(83);
                return;
        }
    }

    /// <summary>
    /// Parse rule ConstantValue
    /// </summary>
    private void ParseConstantValue(out ChildNode3 node) {
        // Keyword kinds come in pairs that share one entry kind, except Tagged, which uses kind 52
        // alone. Each entry keeps the keyword token's own text as its value. Named, Keyed and
        // Tagged entries then need an identifier in parentheses (kinds 40, 1, 41) stored as name,
        // key or tag.
        node = null;
        switch (currentState.Kind) {
            default:
                break;
            case 42:
            case 43:
                if (currentState.Kind == 42) {
                    Advance();
                } else {
                    Advance();
                }
                node = new ConfiguredEntry(previousState.Value, null, ConfiguredEntry.EntryKind.Plain);
                return;
            case 44:
            case 45:
                if (currentState.Kind == 44) {
                    Advance();
                } else {
                    Advance();
                }
                node = new ConfiguredEntry(previousState.Value, null, ConfiguredEntry.EntryKind.Alternate);
                return;
            case 46:
            case 47:
                if (currentState.Kind == 46) {
                    Advance();
                } else {
                    Advance();
                }
                node = new ConfiguredEntry(previousState.Value, null, ConfiguredEntry.EntryKind.Special);
                return;
            case 48:
            case 49:
                if (currentState.Kind == 48) {
                    Advance();
                } else {
                    Advance();
                }
                node = new ConfiguredEntry(previousState.Value, null, ConfiguredEntry.EntryKind.Named);
                ReportOrAdvance(40);
                ReportOrAdvance(1);
                ((ConfiguredEntry)node).SetName(previousState.Value);
                ReportOrAdvance(41);
                return;
            case 50:
            case 51:
                if (currentState.Kind == 50) {
                    Advance();
                } else {
                    Advance();
                }
                node = new ConfiguredEntry(previousState.Value, null, ConfiguredEntry.EntryKind.Keyed);
                ReportOrAdvance(40);
                ReportOrAdvance(1);
                ((ConfiguredEntry)node).SetKey(previousState.Value);
                ReportOrAdvance(41);
                return;
            case 52:
                Advance();
                node = new ConfiguredEntry(previousState.Value, null, ConfiguredEntry.EntryKind.Tagged);
                ReportOrAdvance(40);
                ReportOrAdvance(1);
                ((ConfiguredEntry)node).SetTag(previousState.Value);
                ReportOrAdvance(41);
                return;
            case 53:
            case 54:
                if (currentState.Kind == 53) {
                    Advance();
                } else {
                    Advance();
                }
                // Typed entries hold a type in parentheses. It may be followed by kind 55 and an
                // integer token (kind 2) that becomes the index, narrowed to int by a cast.
                node = new ConfiguredEntry(previousState.Value, null, ConfiguredEntry.EntryKind.Typed);
                ReportOrAdvance(40);
                ChildNode3 type;
                ParseMixinSpecifier(out type);
                ((ConfiguredEntry)node).SetType((ProxyMethod)type);
                if (currentState.Kind == 55) {
                    Advance();
                    ReportOrAdvance(2);
                    ((ConfiguredEntry)node).SetIndex(new int?((int)ValueHelpers.ParseInteger(previousState.Value)));
                }
                ReportOrAdvance(41);
                return;
        }
        // Reached only when the token is none of the listed kinds, because every case returns.
        ReportError(84);
    }

    /// <summary>
    /// Parse rule VariableInnerTypeReference
    /// </summary>
    private void ParseVariableInnerTypeReference(out ChildNode3 node) {
        // A kind 56 keyword followed by a parenthesized type yields that type's ProxyMethod
        // itself, marked with the TypeReference owner.
        ReportOrAdvance(56);
        ReportOrAdvance(40);
        ParseMixinSpecifier(out node);
        ReportOrAdvance(41);
        ((ProxyMethod)node).SetOwner(ProxyMethod.ProxyOwner.TypeReference);
    }

    /// <summary>
    /// Parse rule Variable
    /// </summary>
    private void ParseVariable(out ChildNode3 node, bool allowFunctions) {
        // Expects a type specifier, then kind 57, then a target. The result is the type's
        // ProxyMethod with the target attached. When allowFunctions is false, the target is
        // limited to a plain name, as in parenthesized forms and in ParseCall.
        node = null;
        ChildNode3 target = null;
        ParseMixinSpecifier(out node);
        ReportOrAdvance(57);
        ((ProxyMethod)node).SetOwner(ProxyMethod.ProxyOwner.Variable);
        if (allowFunctions) {
            if (IsFunctionCallAt(1)) {
                ParseFunctionOrVariable(out target);
            } else if (currentState.Kind == 1) {
                ParseVariableInnerName(out target);
            } else
                ReportError(85);
        } else {
            if (currentState.Kind == 1) {
                ParseVariableInnerName(out target);
            } else
                ReportError(85);
        }
        ((ProxyMethod)node).SetTarget((TreeNode5)target);
    }

    /// <summary>
    /// Parse rule FunctionOrVariable
    /// </summary>
    private void ParseFunctionOrVariable(out ChildNode3 node) {
        // Expects an identifier, then a parenthesized argument list separated by kind 55. When set
        // 1 rejects the token after the opening, the call has no arguments. The identifier token
        // is kept on the EntryCollection2 alongside its text.
        node = null;
        ReportOrAdvance(1);
        node = new EntryCollection2(previousState.Value, null, previousState, null);
        ReportOrAdvance(40);
        if (HasTransition(1)) {
            ChildNode3 argument;
            ParseExpressionOrDefault(out argument);
            ((EntryCollection2)node).GetItems().Add(argument);
            while (currentState.Kind == 55) {
                Advance();
                ParseExpressionOrDefault(out argument);
                ((EntryCollection2)node).GetItems().Add(argument);
            }
        }
        ReportOrAdvance(41);
    }

    /// <summary>
    /// Parse rule VariableInnerName
    /// </summary>
    private void ParseVariableInnerName(out ChildNode3 node) {
        // A single identifier becomes a ReferenceNode that keeps both its text and its token.
        node = null;
        ReportOrAdvance(1);
        node = new ReferenceNode(previousState.Value, null, previousState);
    }

    /// <summary>
    /// Parse rule ExpressionList
    /// </summary>
    private void ParseExpressionList(out ChildNode3 node) {
        // Kind 59 opens and kind 60 closes the list, which always has at least one expression,
        // with further ones after kind 55. The items are passed to ItemGroup2 as an array.
        node = null;
        List<ChildNode3> items = new List<ChildNode3>();
        ChildNode3 item = null;
        ReportOrAdvance(59);
        ParseExpressionOrDefault(out item);
        items.Add(item);
        while (currentState.Kind == 55) {
            Advance();
            ParseExpressionOrDefault(out item);
            items.Add(item);
        }
        ReportOrAdvance(60);
        node = new ItemGroup2(null, items.ToArray());
    }

    /// <summary>
    /// Parse rule SuffixSet
    /// </summary>
    private void ParseSuffixSet(ref ChildNode3 node, bool allowFunctions) {
        // Suffixes are linked in a chain from the primary: SetParent attaches each parsed suffix
        // to the one before, and node stays the head of the chain. If the primary is not a
        // TreeNode5, or is null, it is first wrapped in a TargetContext, which then becomes node.
        TreeNode5 current = node as TreeNode5;
        ChildNode3 item = null;
        TargetContext target;
        TreeNode5 next;
        while (currentState.Kind == 59) {
            ParseExpressionList(out item);
            if (current == null) {
                target = new TargetContext(node, null);
                node = target;
                current = (TreeNode5)target;
            }
            current.SetParent(next = (TreeNode5)item);
            current = next;
        }
        // Lists directly after the primary are handled above. After that, each kind 57 call may be
        // followed by any number of lists. Primary, list, call, list thus links the primary to the
        // first list, that list to the call and the call to the second list.
        while (currentState.Kind == 57) {
            ParseCall(out item, allowFunctions);
            if (current == null) {
                target = new TargetContext(node, null);
                node = target;
                current = (TreeNode5)target;
            }
            current.SetParent(next = (TreeNode5)item);
            current = next;
            while (currentState.Kind == 59) {
                ParseExpressionList(out item);
                current.SetParent(next = (TreeNode5)item);
                current = next;
            }
        }
    }

    /// <summary>
    /// Parse rule Call
    /// </summary>
    private void ParseCall(out ChildNode3 node, bool allowFunctions) {
        // After kind 57 comes one of three forms: a parenthesized variable marked Parenthesized, a
        // function call if allowed, or a plain name. allowFunctions comes from ParseSuffixSet, so
        // suffixes under ParseVariableReference never contain function calls.
        node = null;
        ReportOrAdvance(57);
        if (currentState.Kind == 40) {
            Advance();
            ParseVariable(out node, false);
            ReportOrAdvance(41);
            ((ProxyMethod)node).SetOwner(ProxyMethod.ProxyOwner.Parenthesized);
            return;
        }
        if (allowFunctions && IsFunctionCallAt(1)) {
            ParseFunctionOrVariable(out node);
            return;
        }
        if (currentState.Kind == 1) {
            ParseVariableInnerName(out node);
            return;
        }
        ReportError(86);
    }

    /// <summary>
    /// Parse rule CommandArgumentNamedExpression
    /// </summary>
    private void ParseCommandArgumentNamedExpression(out ChildNode3 node) {
        // Name and value are separated by kind 65. The name may carry its own suffixes, parsed
        // without function calls, and is cast to TreeNode5 for the NamedArgumentNode.
        node = null;
        ChildNode3 name;
        ParseVariableReference(out name);
        ReportOrAdvance(65);
        ChildNode3 value;
        ParseExpressionOrDefault(out value);
        node = new NamedArgumentNode((TreeNode5)name, value);
    }

    /// <summary>
    /// Parse rule VariableReference
    /// </summary>
    private void ParseVariableReference(out ChildNode3 node) {
        // A restricted primary for argument names: a constant value, a name, a list or a
        // parenthesized variable. The suffixes after it exclude function calls.
        node = null;
        if (HasTransition(6)) {
            ParseConstantValue(out node);
        } else if (currentState.Kind == 1) {
            ParseVariableInnerName(out node);
        } else if (currentState.Kind == 59) {
            ParseExpressionList(out node);
        } else if (currentState.Kind == 40) {
            Advance();
            ParseVariable(out node, false);
            ((ProxyMethod)node).SetOwner(ProxyMethod.ProxyOwner.Parenthesized);
            ReportOrAdvance(41);
        } else
            ReportError(87);
        ParseSuffixSet(ref node, false);
    }

    /// <summary>
    /// Parse rule RawStringLiteral
    /// </summary>
    private void ParseRawStringLiteral(out ChildNode3 node) {
        // Kinds 66 and 67 both give a RawString entry holding the token text without passing it
        // through ValueHelpers.
        node = null;
        if (currentState.Kind == 66) {
            Advance();
        } else if (currentState.Kind == 67) {
            Advance();
        } else
            ReportError(88);
        node = new ConfiguredEntry(previousState.Value, null, ConfiguredEntry.EntryKind.RawString);
    }

    /// <summary>
    /// Parse rule VariableReferenceAllowExtensions
    /// </summary>
    private void ParseVariableReferenceAllowExtensions(out ChildNode3 node) {
        // The item rule in ArgumentSeparated mode accepts a constant value, a variable, a function
        // call, a name, a list or a parenthesized variable. Suffixes follow, with function calls
        // allowed.
        node = null;
        if (HasTransition(6)) {
            ParseConstantValue(out node);
        } else if (IsTypeSpecifierAt(1)) {
            ParseVariable(out node, true);
        } else if (IsFunctionCallAt(1)) {
            ParseFunctionOrVariable(out node);
        } else if (currentState.Kind == 1) {
            ParseVariableInnerName(out node);
        } else if (currentState.Kind == 59) {
            ParseExpressionList(out node);
        } else if (currentState.Kind == 40) {
            Advance();
            ParseVariable(out node, false);
            ((ProxyMethod)node).SetOwner(ProxyMethod.ProxyOwner.Parenthesized);
            ReportOrAdvance(41);
        } else
            ReportError(89);
        ParseSuffixSet(ref node, true);
    }

    /// <summary>
    /// An extension value is a constant value when set 6 admits the token. Otherwise it is a kind
    /// 68 token kept as an Extension entry.
    /// </summary>
    private void ParseExtension(out ChildNode3 node) {
        node = null;
        if (HasTransition(6)) {
            ParseConstantValue(out node);
            return;
        }
        if (currentState.Kind == 68) {
            Advance();
            node = new ConfiguredEntry(previousState.Value, null, ConfiguredEntry.EntryKind.Extension);
            return;
        }
        ReportError(90);
    }

    /// <summary>
    /// Parse rule VariableReferenceAllowExtensionsAllowReferences
    /// </summary>
    private void ParseVariableReferenceAllowExtensionsAllowReferences(out ChildNode3 node) {
        // Same as ParseVariableReferenceAllowExtensions, except that name references through
        // transition set 8 take the place of constant values. ParseNameReference still accepts
        // constant values itself.
        node = null;
        if (HasTransition(8)) {
            ParseNameReference(out node);
        } else if (IsTypeSpecifierAt(1)) {
            ParseVariable(out node, true);
        } else if (IsFunctionCallAt(1)) {
            ParseFunctionOrVariable(out node);
        } else if (currentState.Kind == 1) {
            ParseVariableInnerName(out node);
        } else if (currentState.Kind == 59) {
            ParseExpressionList(out node);
        } else if (currentState.Kind == 40) {
            Advance();
            ParseVariable(out node, false);
            ((ProxyMethod)node).SetOwner(ProxyMethod.ProxyOwner.Parenthesized);
            ReportOrAdvance(41);
        } else
            ReportError(91);
        ParseSuffixSet(ref node, true);
    }

    /// <summary>
    /// Parse rule NameReference
    /// </summary>
    private void ParseNameReference(out ChildNode3 node) {
        // Constant values are tried first. Kind 69 gives a Name entry and kind 70 a QualifiedName
        // entry, each keeping the token text.
        node = null;
        if (HasTransition(6)) {
            ParseConstantValue(out node);
            return;
        }
        if (currentState.Kind == 69) {
            Advance();
            node = new ConfiguredEntry(previousState.Value, null, ConfiguredEntry.EntryKind.Name);
            return;
        }
        if (currentState.Kind == 70) {
            Advance();
            node = new ConfiguredEntry(previousState.Value, null, ConfiguredEntry.EntryKind.QualifiedName);
            return;
        }
        ReportError(92);
    }

    /// <summary>
    /// Parses all grammar rules.
    /// </summary>
    protected override void OnReset() {
        // State must already be set, because ParseRoot reads it before consuming any token.
        ParseRoot();
        ReportOrAdvance(0);
    }
}

/// <summary>
/// Ordered top-level parse results. GetItems returns the live list, so items added through it are
/// seen by every holder of this object.
/// </summary>
internal sealed class NodeList2 {
    private List<ChildNode3> items = new List<ChildNode3>();

    public NodeList2() { }

    public List<ChildNode3> GetItems() {
        return items;
    }

    /// <summary>
    /// Replaces the held list reference; a list obtained earlier from GetItems is no longer the one
    /// held.
    /// </summary>
    public void SetItems(List<ChildNode3> value) {
        items = value;
    }

    /// <summary>
    /// Uses Enumerable.First, so it throws InvalidOperationException when the list is empty.
    /// </summary>
    public ChildNode3 First() {
        return Enumerable.First(GetItems());
    }
}

/// <summary>
/// An instance of this type resolves nothing. Both Resolve methods return null, and TryResolve
/// returns null with resolved set to false. All three are virtual, so a derived type can supply
/// real lookups.
/// </summary>
internal class BindingResolver {
    public virtual Hook Resolve(ContextSource context, DependencyNode2 dependency) {
        return null;
    }

    public virtual Hook ResolveSimple(CompositeFilter filter) {
        return null;
    }

    public virtual ScopedItem TryResolve(InitContext initContext, ContextSource context, BindingKey key, out bool resolved) {
        resolved = false;
        return null;
    }
}

internal sealed class FeatureSet : ProviderBase2 {
    /// <summary>
    /// Each call returns a new FeatureChecker as an IRowSource.
    /// </summary>
    public IRowSource CreateDefault() {
        return new FeatureChecker();
    }

    public int Priority => -777;
}
