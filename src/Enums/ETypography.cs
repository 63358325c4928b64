/*
 * Text styles for Typography, numbered from zero in declared order.
 */
namespace Dallatix.Backoffice.SecuritySite.Client.Enums;

public enum ETypography
{
    Body1,
    Body2,
    Heading1,
    Heading2,
    Heading3,
    Subtitle1,
    Subtitle2
}
