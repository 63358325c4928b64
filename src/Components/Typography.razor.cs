/*
 * Takes rendered content and a style from ETypography; Typo defaults to Body1, the enum's first
 * member.
 */
using Dallatix.Backoffice.SecuritySite.Client.Enums;
using Microsoft.AspNetCore.Components;

namespace Dallatix.Backoffice.SecuritySite.Client.Components;

public partial class Typography : ComponentBase
{
    [Parameter, EditorRequired]
    public RenderFragment ChildContent { get; set; } = default!;

    [Parameter]
    public ETypography Typo { get; set; }
}
