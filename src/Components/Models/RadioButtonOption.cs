/*
 * Pairs a display label with a value of any type; the parameterless constructor leaves Label empty
 * and Value at its default.
 */
namespace Dallatix.Backoffice.SecuritySite.Client.Components.Models;


public class RadioButtonOption<T>
    {
        public string Label { get; set; } = string.Empty;

        public RadioButtonOption()
        {
        }

        public RadioButtonOption(string label, T value)
        {
            Label = label;
            Value = value;
        }

        public T? Value { get; set; }
    }
