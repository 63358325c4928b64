/*
 * Binds a checkbox to a bool parameter pair. The change handler reports the new state through
 * ValueChanged. Value is never written here, so the box changes only when the parent passes a new
 * Value.
 */
using Microsoft.AspNetCore.Components;

namespace Dallatix.Backoffice.SecuritySite.Client.Components;

public partial class CheckboxInput : ComponentBase
{
    [Parameter]
    public string Name { get; set; } = string.Empty;

    [Parameter]
    public string LabelText { get; set; } = string.Empty;

    [Parameter]
    public bool Disabled { get; set; }

    [Parameter]
    public bool Value { get; set; }

    [Parameter]
    public EventCallback<bool> ValueChanged { get; set; }

    /// <summary>
    /// A change value that is not a bool is dropped, so the parent hears nothing.
    /// </summary>
    private async Task OnInputValueChanged(ChangeEventArgs eventArgs)
    {
        // The browser reports a checkbox's new state as a bool.
        if (eventArgs.Value is bool isChecked)
        {
            await ValueChanged.InvokeAsync(isChecked);
        }
    }
}
