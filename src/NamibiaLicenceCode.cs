using System.ComponentModel;

/// <summary>
/// Namibian licence codes a vehicle can require. nameScript shows the Description text through
/// GetDescription().
/// </summary>
public enum NamibiaLicenceCode
{
    [Description("Code B")] B,
    [Description("Code C1")] C1,
    [Description("Code C")] C,
    [Description("Code CE")] CE
}
