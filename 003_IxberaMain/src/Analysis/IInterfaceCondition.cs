/*
 * Defines the thermal condition between two domains: the pair FirstDomain and SecondDomain and the
 * heat transfer coefficient across their interface, each with a property object.
 */
using System;
using Ixbera.Base.Binding;

namespace Ixbera.Main.Analysis
{
    public interface IInterfaceCondition : IEntity, ISharedObject, IDisposable
    {
        IDomain FirstDomain
        {
            get; set;
        }

        IPropertyEntity FirstDomainProperty
        {
            get;
        }

        IDomain SecondDomain
        {
            get; set;
        }

        IPropertyEntity SecondDomainProperty
        {
            get;
        }

        /// <summary>
        /// Interface heat transfer coefficient value.
        /// </summary>
        double HeatTransferCoefficient
        {
            get; set;
        }

        /// <summary>
        /// HeatTransferCoefficient is a plain double, with no unit or range stated in this
        /// contract.
        /// </summary>
        IPropertyReal HeatTransferCoefficientProperty
        {
            get;
        }
    }
}
