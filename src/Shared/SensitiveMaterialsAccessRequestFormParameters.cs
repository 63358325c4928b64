namespace Dallatix.Backoffice.SecuritySite.Shared;

/// <summary>
/// A request for access to sensitive materials, as the page posts it to
/// SensitiveMaterialsAccess/SendRequestMail.
/// </summary>
public class SensitiveMaterialsAccessRequestFormParameters
{
    public string FullName { get; set; } = string.Empty;

    public string Email { get; set; } = string.Empty;

    public string RequestedMaterials { get; set; } = string.Empty;

    public bool DatabaseConnectionStringRequested { get; set; }

    public bool BlobContainerSASTokenRequested { get; set; }

    public bool DownloadDatasetRequested { get; set; }

    public bool OtherRequestSelected { get; set; }

    public string OtherRequest { get; set; } = string.Empty;

    public string StatedPurpose { get; set; } = string.Empty;

    public bool ProofOfConsentFilesProvided { get; set; }

    public List<FileData> ProofOfConsentFiles { get; set; } = new List<FileData>();

    public string ProofOfConsentNotRequiredReasoning { get; set; } = string.Empty;

    public DateTime StartDate { get; set; } = DateTime.Today;

    public DateTime EndDate { get; set; } = DateTime.Today;

    /// <summary>
    /// The rules that the page's validators show. The files are not looked at: the page attaches
    /// them only after this passes.
    /// </summary>
    public bool IsValid()
    {
        bool otherRequestFilled = OtherRequestSelected && !string.IsNullOrWhiteSpace(OtherRequest);
        bool anyFormSelected = DatabaseConnectionStringRequested || BlobContainerSASTokenRequested ||
            DownloadDatasetRequested || otherRequestFilled;

        return !string.IsNullOrWhiteSpace(RequestedMaterials) &&
            !string.IsNullOrWhiteSpace(StatedPurpose) &&
            anyFormSelected &&
            (!OtherRequestSelected || otherRequestFilled) &&
            (ProofOfConsentFilesProvided || !string.IsNullOrWhiteSpace(ProofOfConsentNotRequiredReasoning)) &&
            EndDate > StartDate;
    }
}
