namespace Dallatix.Backoffice.SecuritySite.Shared;

/// <summary>
/// One attached proof-of-consent file.
/// </summary>
public class FileData
{
    public string Name { get; set; } = string.Empty;

    public byte[] Content { get; set; } = Array.Empty<byte>();
}
