using Microsoft.AspNetCore.Components;

namespace Dallatix.Backoffice.SecuritySite.Client.Components;

public partial class FullscreenLoader : ComponentBase
{
    private bool isVisible;

    /// <summary>
    /// Only the first state: later, Show and Hide decide.
    /// </summary>
    [Parameter]
    public bool IsVisible { get; set; }

    protected override void OnInitialized()
    {
        isVisible = IsVisible;
    }

    public void Show()
    {
        isVisible = true;
        StateHasChanged();
    }

    public void Hide()
    {
        isVisible = false;
        StateHasChanged();
    }
}
