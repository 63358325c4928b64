/*
 * Passes a file input's selection to the parent as a read-only list through OnInputFilesChange,
 * and keeps no files itself.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;

namespace Dallatix.Backoffice.SecuritySite.Client.Components;

public partial class CustomFileInput : ComponentBase
{
    [Parameter]
    public bool Multiple { get; set; }

    [Parameter]
    public bool Disabled { get; set; }

    [Parameter]
    public EventCallback<IReadOnlyList<IBrowserFile>> OnInputFilesChange { get; set; }

    /// <summary>
    /// FileCount serves as the limit, so GetMultipleFiles cannot exceed it, and an empty selection
    /// gives an empty list.
    /// </summary>
    private async Task OnInputValueChanged(InputFileChangeEventArgs eventArgs)
    {
        // Every chosen file is handed on, however many there are.
        await OnInputFilesChange.InvokeAsync(eventArgs.GetMultipleFiles(eventArgs.FileCount));
    }
}
