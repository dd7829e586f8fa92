/// <summary>
/// World axis along which stopCheck measures the distance to its line.
/// </summary>
public enum AxisType
{
    X,
    Y,
    Z
}
