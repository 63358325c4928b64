/*
 * Radio group that carries each option's value through the markup as a JSON string. GetJsonValue
 * serializes an option's Value, and OnInputValueChanged deserializes the chosen string back to T
 * before invoking ValueChanged.
 */
using System.Text.Json;
using Dallatix.Backoffice.SecuritySite.Client.Components.Models;
using Microsoft.AspNetCore.Components;

namespace Dallatix.Backoffice.SecuritySite.Client.Components;
public partial class RadioButtons<T> : ComponentBase
{
    [Parameter]
    public bool Disabled { get; set; }

    [Parameter]
    public IEnumerable<RadioButtonOption<T>> Options { get; set; } = Array.Empty<RadioButtonOption<T>>();

    [Parameter]
    public string Name { get; set; } = string.Empty;

    [Parameter]
    public T Value { get; set; } = default!;

    [Parameter]
    public EventCallback<T> ValueChanged { get; set; }

    private async Task OnInputValueChanged(ChangeEventArgs eventArgs)
    {
        // Change values that are not strings are dropped, so no callback fires.
        if (eventArgs.Value is string json)
        {
            await ValueChanged.InvokeAsync(JsonSerializer.Deserialize<T>(json)!);
        }
    }

    private string GetJsonValue(RadioButtonOption<T> option)
    {
        return JsonSerializer.Serialize(option.Value);
    }
}
