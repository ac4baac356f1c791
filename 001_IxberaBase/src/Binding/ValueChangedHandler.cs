namespace Ixbera.Base.Binding
{
    /// <summary>
    /// Typed change event signature, taking the sender and a ValueChangedArgs for the value type.
    /// </summary>
    public delegate void ValueChangedHandler<TValue>(object sender, ValueChangedArgs<TValue> e);
}
