using System.ComponentModel;

/// <summary>
/// South African (K53) licence codes a vehicle can require. nameScript shows the Description text
/// through GetDescription().
/// </summary>
public enum K53LicenceCode
{
    [Description("Code 8 (B)")] B,
    [Description("Code 8 (EB)")] EB,
    [Description("Code 10 (C1)")] C1,
    [Description("Code 10 (EC1)")] EC1,
    [Description("Code 14 (C)")] C,
    [Description("Code 14 (EC)")] EC
}
