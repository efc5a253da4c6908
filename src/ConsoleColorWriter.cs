/*
 * Console application base that colors its error, message, detail and header output and highlights
 * the company name inside text. Each writer method sets Console.ForegroundColor only when a check
 * on the target writer returns true. It then writes and resets the color before the trailing
 * newline, so the line break itself is not colored. CreateWriter passes the same check to a
 * ColorTextWriter, so wrapped writers follow the same rule.
 */
using System;
using System.IO;
using Talrono.FX.Console;

internal abstract class ConsoleColorWriter : StandardConsoleApp
{
    protected ConsoleColorWriter()
    {
    }

    public ConsoleColor ErrorColor { get; set; } = ConsoleColor.Red;

    public ConsoleColor InfoColor { get; set; } = ConsoleColor.Green;

    public ConsoleColor DebugColor { get; set; } = ConsoleColor.Blue;

    public ConsoleColor TextColor { get; set; } = ConsoleColor.White;

    protected override void WriteError(Exception exception)
    {
        // A null exception is rejected before any color is set, so the console is not left
        // colored.
        if (exception == null)
            throw new ArgumentNullException(StringTable4.Get(-661680526));

        TextWriter writer = ((ConsoleAppBase)this).GetErrorWriter();
        // Here the check is ShouldSuppressOutput on the error writer, and color applies when it
        // returns true.
        bool useColor = ShouldSuppressOutput(writer);
        if (useColor)
            Console.ForegroundColor = ErrorColor;

        writer.Write(StringTable4.Get(-662491841));
        writer.Write(exception.Message);

        if (useColor)
            Console.ResetColor();

        writer.WriteLine();
    }

    public override void WriteMessage()
    {
        bool useColor = ShouldSuppressError(((ConsoleAppBase)this).GetOutputWriter());
        if (useColor)
            Console.ForegroundColor = InfoColor;

        WriteMessageBody();

        if (useColor)
            Console.ResetColor();

        ((ConsoleAppBase)this).GetOutputWriter().WriteLine();
    }

    protected override void WriteHighlighted(TextWriter writer, string text)
    {
        if (writer == null)
            throw new ArgumentNullException(StringTable4.Get(-661680625));
        if (text == null)
            throw new ArgumentNullException(StringTable4.Get(-661680636));

        string companyName = ((ConsoleAppBase)this).GetAppInformation().CompanyName;
        // With no company name, or no match in the text, the base class writes the text unchanged.
        if (companyName == null)
        {
            base.WriteHighlighted(writer, text);
            return;
        }

        // The ordinal search uses only the first match. For text "ab X cd" and name "X", index is
        // 3, before is "ab " and after is " cd", and only after is followed by the newline.
        int index = text.IndexOf(companyName, StringComparison.Ordinal);
        if (index == -1)
        {
            base.WriteHighlighted(writer, text);
            return;
        }

        string before = text.Substring(0, index);
        int afterIndex = index + companyName.Length;
        string after = text.Substring(afterIndex, text.Length - afterIndex);

        writer.Write(before);
        WriteText(writer, companyName);
        writer.WriteLine(after);
    }

    /// <summary>
    /// Override point for writing the matched company name; this version writes it with no styling.
    /// </summary>
    protected virtual void WriteText(TextWriter writer, string text)
    {
        if (writer == null)
            throw new ArgumentNullException(StringTable4.Get(-661680623));

        writer.Write(text);
    }

    protected override void WriteDetails()
    {
        string details = Details;
        // Null or empty details write nothing at all, not even the blank line.
        if (string.IsNullOrEmpty(details))
            return;

        TextWriter writer = ((ConsoleAppBase)this).GetOutputWriter();
        bool useColor = ShouldSuppressError(writer);
        if (useColor)
            Console.ForegroundColor = DebugColor;

        writer.WriteLine(details);

        if (useColor)
            Console.ResetColor();

        writer.WriteLine();
    }

    protected override void WriteHeader()
    {
        TextWriter writer = ((ConsoleAppBase)this).GetOutputWriter();
        bool useColor = ShouldSuppressError(writer);
        if (useColor)
            Console.ForegroundColor = TextColor;

        writer.Write(StringTable4.Get(-661680594));

        if (useColor)
            Console.ResetColor();

        // The application information and version are formatted into the rest of the header line
        // in the default color.
        writer.WriteLine(
            StringTable4.Get(-662454769),
            ((ConsoleAppBase)this).GetAppInformation(),
            GetVersionInfo());
    }

    protected override MoreTextWriter CreateWriter(TextWriter baseWriter)
    {
        var writer = new ColorTextWriter();
        writer.BaseTextWriter = baseWriter;
        writer.SetSuppressed(ShouldSuppressError(baseWriter));
        return writer;
    }
}
