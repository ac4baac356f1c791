namespace Ixbera.Base.Binding
{
    /// <summary>
    /// Typed expiry event signature, taking the sender and a ValueExpiredArgs for the value type.
    /// </summary>
    public delegate void ValueExpiredHandler<TValue>(object sender, ValueExpiredArgs<TValue> e);
}
