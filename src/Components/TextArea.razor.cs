/*
 * Backs a text area that reports each change through ValueChanged and switches to the invalid CSS
 * class when Validator rejects Value. Validation begins after the first change, or at once when
 * ValidateIfUnchanged is set.
 */
using Microsoft.AspNetCore.Components;

namespace Dallatix.Backoffice.SecuritySite.Client.Components;

public partial class TextArea : ComponentBase
{
    private bool startValidating;

    [Parameter]
    public EventCallback<string> ValueChanged { get; set; }

    [Parameter]
    public string AreaText { get; set; } = string.Empty;

    [Parameter]
    public string TextAreaName { get; set; } = string.Empty;

    [Parameter]
    public string Value { get; set; } = string.Empty;

    [Parameter]
    public bool Disabled { get; set; }

    [Parameter]
    public Func<string, bool>? Validator { get; set; }

    [Parameter]
    public bool ValidateIfUnchanged { get; set; }

    private async Task OnInputValueChanged(ChangeEventArgs eventArgs)
    {
        // Every change turns validation on, even one that leaves the text empty.
        startValidating = true;
        await ValueChanged.InvokeAsync((eventArgs.Value as string)!);
    }

    private bool Validate()
    {
        if (startValidating || ValidateIfUnchanged)
        {
            // Without a Validator, any value counts as valid.
            return Validator?.Invoke(Value) ?? true;
        }

        return true;
    }

    private string GetClass()
    {
        if (!Validate())
        {
            return "text-input text-input-invalid";
        }

        return "text-input";
    }
}
