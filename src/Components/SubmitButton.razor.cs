/*
 * Holds only parameters: a click callback and a flag that hides the button.
 */
using Microsoft.AspNetCore.Components;

namespace Dallatix.Backoffice.SecuritySite.Client.Components;

public partial class SubmitButton : ComponentBase
{
    [Parameter]
    public EventCallback OnClick { get; set; }

    [Parameter]
    public bool Hidden { get; set; }
}
