namespace Ixbera.Main.Binding
{
    /// <summary>
    /// The source of an odinate, an axis value.
    /// </summary>
    public enum AxisData : ulong
    {
        ParameterT,
        ValueX,
        ValueY,
        ValueZ,
        ValueW
    }
}
