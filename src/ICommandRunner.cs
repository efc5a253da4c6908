/// <summary>
/// Runs a command string, optionally with arguments and an int result.
/// </summary>
interface ICommandRunner
{
    void Run(string command);
    int RunWithArgs(string command, string[] args);
}
