/*
 * The result of a checksum check: the hex hash computed from the file and whether it matched. The
 * checksum must not be null.
 */
namespace DORNEVAN.Bussiness.Api.AppUpdate;

public sealed class ChecksumUpdateFileResponse
{
    public string Checksum { get; }
    
    public bool IsValid { get; }

    public ChecksumUpdateFileResponse(string checksum, bool isValid)
    {
        Checksum = checksum ?? throw new ArgumentNullException(nameof(checksum));
        IsValid = isValid;
    }
}
