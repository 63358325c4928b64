namespace Dallatix.Backoffice.SecuritySite.Shared;

/// <summary>
/// The signed-in user, as the server answers at authentication/me.
/// </summary>
public class Me
{
    public string Name { get; set; } = string.Empty;

    public string EmailAddress { get; set; } = string.Empty;
}
