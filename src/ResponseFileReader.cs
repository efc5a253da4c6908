internal static partial class ResponseFileReader {
    /// <summary>
    /// An empty argument list prints usage text and returns exit code 1 without invoking anything.
    /// </summary>
    public static int RunArguments(System.Collections.Generic.IEnumerable<string> arguments) {
        if (!System.Linq.Enumerable.Any<string>(arguments)) {
            System.Console.WriteLine(StringTable2.Get(1681039303));
            return 1;
        }
        // SplitArguments is lazy, so errors raised while expanding arguments surface in ToArray
        // inside this try and are reported like invocation errors: a prefix, the exception
        // message, exit code 1.
        try {
            arguments = SplitArguments(arguments);
            return Invoke(System.Linq.Enumerable.ToArray<string>(arguments));
        } catch (System.Exception exception) {
            System.Console.Write(StringTable2.Get(1681039132));
            System.Console.WriteLine(exception.Message);
            return 1;
        }
    }
    private static int Invoke(string[] arguments) {
        object[] parameters = new object[1];
        // The whole array is stored as one element, so the invoked method receives it as a single
        // string[] parameter, and its result is cast to int as the exit code.
        parameters[0] = arguments;
        return (int)Runtime2.Current().InvokeMethod(Runtime2.GetEntryHandle(), ":j7#(EcZ2C", parameters);
    }
    internal static System.Collections.Generic.IEnumerable<string> SplitArguments(System.Collections.Generic.IEnumerable<string> arguments) {
        // Flattens in order: each input argument is replaced by the strings its iterator yields.
        return System.Linq.Enumerable.SelectMany<string, string>(arguments, ExpandArgument);
    }
    private static System.Collections.Generic.IEnumerable<string> ExpandArgument(string argument) {
        return new ResponseFileReader.ArgumentIterator(-2){Argument = argument};
    }
}
