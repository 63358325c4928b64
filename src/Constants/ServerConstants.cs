/*
 * Shared string constants: a client name and a relative endpoint path for client settings.
 */
namespace Dallatix.Backoffice.SecuritySite.Client.Constants;

public static class ServerConstants
{
    public const string CLIENT_NAME = "CommandCenter.Client.ServerAPI";
    public const string APP_SETTINGS_ENDPOINT = "authentication/client-settings";
}
