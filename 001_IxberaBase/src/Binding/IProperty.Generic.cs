/*
 * Typed form of IProperty, adding a typed Value, an optional typed Source property, and typed
 * expiry and change events.
 */
namespace Ixbera.Base.Binding
{
    public interface IProperty<TValue> : IProperty
    {

        event ValueExpiredHandler<TValue>? ValueExpired;

        event ValueChangedHandler<TValue>? ValueChanged;

        TValue Value { get; set; }

        IProperty<TValue>? Source { get; set; }

    }
}
