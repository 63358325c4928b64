/*
 * Backs a date field that parses the browser's change value as a DateTime, reports it through
 * ValueChanged, and gives the field an invalid CSS class when Validator rejects the current Value.
 * Validation stays off until a parseable date has been entered once, unless ValidateIfUnchanged is
 * set.
 */
using Microsoft.AspNetCore.Components;

namespace Dallatix.Backoffice.SecuritySite.Client.Components;

public partial class DateInput : ComponentBase
{
    private bool startValidating;

    [Parameter]
    public string LabelText { get; set; } = string.Empty;

    [Parameter]
    public string Name { get; set; } = string.Empty;

    [Parameter]
    public bool Disabled { get; set; }

    [Parameter]
    public DateTime Value { get; set; }

    [Parameter]
    public EventCallback<DateTime> ValueChanged { get; set; }

    [Parameter]
    public DateTime Min { get; set; }

    [Parameter]
    public Func<DateTime, bool>? Validator { get; set; }

    [Parameter]
    public bool ValidateIfUnchanged { get; set; }

    private async Task OnInputValueChanged(ChangeEventArgs eventArgs)
    {
        // Null or unparseable input is ignored, so no callback fires and validation does not
        // switch on.
        if (DateTime.TryParse(eventArgs.Value?.ToString(), out DateTime dateValue))
        {
            await ValueChanged.InvokeAsync(dateValue);
            startValidating = true;
        }
    }

    private bool Validate()
    {
        if (startValidating || ValidateIfUnchanged)
        {
            return Validator?.Invoke(Value) ?? true;
        }

        return true;
    }

    private string GetClass()
    {
        if (!Validate())
        {
            return "date-input date-input-invalid";
        }

        return "date-input";
    }
}
