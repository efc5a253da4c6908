/// <summary>
/// The element names of the stored trial state, which EncryptedFileStore reads and writes.
/// </summary>
internal sealed partial class EncryptedFileStore
{
    const string stateNodeName = "state";
    const string lastUpdatedNodeName = "lastUpdated";
    const string lastValidatedNodeName = "lastValidated";
    const string runCountNodeName = "runCount";
}
