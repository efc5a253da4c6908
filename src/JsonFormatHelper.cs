/*
 * Shared helpers read existing whitespace from a JSON DOM so that new content can match it.
 * EnumerateDepthNodes yields nodes outward from a container, each with a level count.
 * ExtractNestedIndent and CollectLeadingWhitespace gather whitespace text near a node and scale it
 * by that level through NormalizeNewlines. DetectNewline picks the line-ending style. A subclass
 * sets the stored newline, which CreateIndentation then reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Talrono.FX.Data.Json.Dom;

abstract class JsonFormatHelper
{
    string _newLine;

    protected static IEnumerable<DepthNode> EnumerateDepthNodes(JsonContainer container)
    {
        var stack = new Stack<JsonContainer>();
        stack.Push(container);

        int depth = 1;

        while (stack.Count > 0)
        {
            // The stack holds at most one container: each pass pushes back only the parent, so the
            // walk climbs one ancestor per level.
            container = stack.Pop();

            foreach (var node in container.Nodes().Reverse())
                yield return new DepthNode(node, depth);

            foreach (var obj in container.NodesOfFirstContainer().OfType<JsonObject>())
            {
                foreach (var node in obj.Nodes().Reverse())
                    yield return new DepthNode(node, depth);
            }

            foreach (var obj in container.NodesAfterSelf().OfType<JsonObject>())
            {
                foreach (var node in obj.Nodes())
                    yield return new DepthNode(node, depth);
            }

            // Push the parents for further exploring.
            JsonContainer item = null;
            var parent = container.Parent;
            // The loop body runs at most once, because item becomes non-null; depth therefore
            // rises by one per ancestor.
            while (parent != null && item == null)
            {
                depth++;
                item = parent;
                parent = parent.Parent;
            }
            if (item != null)
                stack.Push(item);
        }
    }

    protected static string NormalizeNewlines(StringBuilder sb, int indentCount)
    {
        string s = sb.ToString();
        // Example: the text newline plus two spaces, with indentCount 3, trims to two spaces and
        // gets them appended twice, giving a newline and six spaces; sb itself is changed.
        if (indentCount > 1 && s.Contains('\n'))
        {
            var indent = s.Trim(new[] { '\r', '\n' });
            for (int i = 1; i < indentCount; i++)
                sb.Append(indent);

            s = sb.ToString();
        }
        return s;
    }

    protected static JsonText ExtractNestedIndent<T>(DepthNode node)
    {
        var sb = new StringBuilder();
        bool match = false;
        // Only whitespace JsonText may sit between the node and the first following T; anything
        // else, no T at all, or an empty run gives null.
        foreach (var n in node.Node.NodesAfterSelf())
        {
            if (n is T)
            {
                match = true;
                break;
            }

            if (!(n is JsonText t)) // not whitespace?
                return null;

            if (!t.IsWhitespace)
                return null;

            sb.Append(t.Value);
        }

        if (!match)
            return null;

        if (sb.Length == 0) // a single line mode?
            return null;

        return new JsonText(NormalizeNewlines(sb, node.Depth));
    }

    protected static JsonText CollectLeadingWhitespace(DepthNode node)
    {
        var sb = new StringBuilder();
        // Stops at the first non-text or non-whitespace node; unlike ExtractNestedIndent, no
        // closing node is required.
        foreach (var n in node.Node.NodesOfFirstContainer())
        {
            if (!(n is JsonText t)) // whitespace?
                break;

            if (!t.IsWhitespace)
                break;

            sb.Append(t.Value);
        }

        if (sb.Length == 0) // a single line mode?
            return null;

        return new JsonText(NormalizeNewlines(sb, node.Depth));
    }

    protected static string DetectNewline(IEnumerable<DepthNode> nodes)
    {
        string newLine = null;
        foreach (var text in nodes.Select(x => x.Node).OfType<JsonText>())
        {
            var s = text.Value;
            var pos = s.IndexOf('\n');
            if (pos == -1)
                continue;

            // A newline preceded by anything other than a carriage return leaves newLine null, so
            // scanning moves on to the next text; with no decision, Environment.NewLine is used.
            if (pos == 0)
                newLine = "\n";
            else if (s[pos - 1] == '\r')
                newLine = "\r\n";

            if (newLine != null)
                break;
        }

        return newLine ?? Environment.NewLine;
    }

    public string GetNewLine()
    {
        return _newLine;
    }

    protected void SetNewLine(string value)
    {
        _newLine = value;
    }

    protected JsonText CreateIndentation<T>(T element)
        where T : JsonElement, System.Collections.IEnumerable
    {
        // Only an empty element gets indentation; the nearest ancestor-or-self whose first node is
        // text supplies the style, and non-whitespace text or no such text gives null.
        if (!element.GetEnumerator().MoveNext())
        {
            // Empty collection; determine indentation from ancestors.
            var ancestor = (from n in element.AncestorsAndSelf() select n.FirstNode as JsonText).FirstOrDefault(n => n != null);
            if (ancestor != null && ancestor.IsWhitespace)
            {
                return ancestor.Value.IndexOf('\n') != -1
                    ? new JsonText(GetNewLine() + StringDecoder.Decode(1979807956))
                    : new JsonText(StringDecoder.Decode(1979807796));
            }
        }
        return null;
    }

    protected struct DepthNode
    {
        public JsonNode Node;
        public int Depth;

        public DepthNode(JsonNode node, int depth)
        {
            Node = node;
            Depth = depth;
        }
    }
}
