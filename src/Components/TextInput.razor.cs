/*
 * A text field that reports edits through ValueChanged and shows validity through its CSS class.
 * GetClass calls Validate, which runs Validator on Value only after an edit or when
 * ValidateIfUnchanged forces it. Otherwise the field counts as valid.
 */
using Microsoft.AspNetCore.Components;

namespace Dallatix.Backoffice.SecuritySite.Client.Components;

public partial class TextInput : ComponentBase
{
    /// <summary>
    /// Set by the first edit and never reset, so the field stays checked after that.
    /// </summary>
    private bool startValidating;

    [Parameter]
    public string LabelText { get; set; } = string.Empty;

    [Parameter]
    public string Name { get; set; } = string.Empty;

    [Parameter]
    public bool Disabled { get; set; }

    [Parameter]
    public bool ValidateIfUnchanged { get; set; }

    [Parameter]
    public string Value { get; set; } = string.Empty;

    [Parameter]
    public EventCallback<string> ValueChanged { get; set; }

    [Parameter]
    public Func<string, bool>? Validator { get; set; }

    private async Task OnInputValueChanged(ChangeEventArgs eventArgs)
    {
        startValidating = true;
        // A null or non-string value reaches the parent as an empty string.
        await ValueChanged.InvokeAsync(eventArgs.Value as string ?? string.Empty);
    }

    private bool Validate()
    {
        // As TextArea: an untouched input shows no error unless ValidateIfUnchanged is set.
        if (startValidating || ValidateIfUnchanged)
        {
            // With no Validator, any value passes.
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
