/*
 * Snackbar whose message, type and visibility are set by callers through ShowSnackbar and
 * HideSnackbar. Each of these calls StateHasChanged so the new state renders, and GetClass derives
 * the CSS class from that state.
 */
using Dallatix.Backoffice.SecuritySite.Client.Enums;
using Microsoft.AspNetCore.Components;

namespace Dallatix.Backoffice.SecuritySite.Client.Components;

public partial class Snackbar : ComponentBase
{
    private string className = string.Empty;
    private string message = string.Empty;
    private bool isVisible;
    private ESnackbarType type;

    public void ShowSnackbar(string message, ESnackbarType type = ESnackbarType.Info)
    {
        this.message = message;
        this.type = type;
        isVisible = true;
        StateHasChanged();
    }

    public void HideSnackbar()
    {
        isVisible = false;
        StateHasChanged();
    }

    private string GetClass()
    {
        // A visible Success snackbar gives "show success", while a hidden Error one keeps only
        // "error".
        return isVisible ? $"show {GetTypeClass()}" : GetTypeClass() ?? "";
    }

    private string GetTypeClass()
    {
        // Info and any unnamed value map to no type class.
        return type switch
        {
            ESnackbarType.Success => "success",
            ESnackbarType.Error => "error",
            _ => string.Empty
        };
    }
}
