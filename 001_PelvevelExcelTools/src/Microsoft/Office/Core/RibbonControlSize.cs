/*
 * Two size values for ribbon controls: regular as 0, large as 1.
 */
namespace Microsoft.Office.Core
{
    public enum RibbonControlSize
    {
        RibbonControlSizeRegular = 0,
        RibbonControlSizeLarge = 1,
    }
}
