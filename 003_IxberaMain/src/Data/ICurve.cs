/*
 * One-parameter curve with a get-only parameter range and settable symbol, name and unit strings
 * for both parameter and value, plus a tint, each exposed also through a property object.
 */
using Ixbera.Base;
using Ixbera.Base.Binding;

namespace Ixbera.Main.Data
{
    /// <summary>
    /// A function of one parameter.
    /// </summary>
    public interface ICurve : ISharedObject, IEntity
    {
        /// <summary>
        /// ParameterMin and ParameterMax have no setters, so the range is fixed by the implementer,
        /// not by callers of this interface.
        /// </summary>
        double ParameterMin
        {
            get;
        }

        IPropertyReal ParameterMinProperty
        {
            get;
        }

        double ParameterMax
        {
            get;
        }

        IPropertyReal ParameterMaxProperty
        {
            get;
        }

        /// <summary>
        /// Parameter and value each get a symbol, name and unit, giving six settable strings, each
        /// paired with an IPropertyString.
        /// </summary>
        string ParameterSymbol
        {
            get; set;
        }

        IPropertyString ParameterSymbolProperty
        {
            get;
        }

        string ParameterName
        {
            get; set;
        }

        IPropertyString ParameterNameProperty
        {
            get;
        }

        string ParameterUnit
        {
            get; set;
        }

        IPropertyString ParameterUnitProperty
        {
            get;
        }

        string ValueSymbol
        {
            get; set;
        }

        IPropertyString ValueSymbolProperty
        {
            get;
        }

        string ValueName
        {
            get; set;
        }

        IPropertyString ValueNameProperty
        {
            get;
        }

        string ValueUnit
        {
            get; set;
        }

        IPropertyString ValueUnitProperty
        {
            get;
        }

        Color Tint
        {
            get; set;
        }

        IPropertyColor TintProperty
        {
            get;
        }
    }
}
