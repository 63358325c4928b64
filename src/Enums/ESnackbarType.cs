/*
 * Snackbar kinds; Error is explicitly 3, leaving 2 unnamed.
 */
namespace Dallatix.Backoffice.SecuritySite.Client.Enums;
public enum ESnackbarType
{
    Info,
    Success,
    Error = 3
}
