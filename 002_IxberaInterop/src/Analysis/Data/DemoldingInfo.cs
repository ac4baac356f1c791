using Ixbera.Base.Binding;

namespace Ixbera.Interop.Analysis.Data
{
    using System;
    using System.Runtime.InteropServices;

    using Ixbera.Base;
    using Ixbera.Base.Data.Persistence;
    using Ixbera.Base.Math;

    using Ixbera.Main;
    using Ixbera.Main.Analysis;

    using Ixbera.Interop.Common;
    using Ixbera.Interop.Common.Binding;

    /// <summary>
    /// Für jeden Gussgut-Gegenstand müssen Trennrichtung und Zugriffsklasse angegeben werden. Beide Arten von Information
    /// bestimmen zusammen den in der abkühlenden Kokille wirksamen Schrumpfspannungszustand.
    /// </summary>
    public sealed class DemoldingInfo
      : Entity, IDemoldingInfo
    {
        /// <summary>
        /// Adresszeiger der unterliegenden nativen Instanz.
        /// </summary>
        public IntPtr NativeHandle { get; }

        /// <summary>
        /// Selektor für den Gussgutgegenstand, auf welchen sich diese Entnahmeinformation bezieht.
        /// </summary>
        public UniqueId Part
        {
            // Part only holds an identifier of the casting item, not a reference to the item
            // itself.
            get => PartProperty.Value;
            set => PartProperty.Value = value;
        }

        /// <summary>
        /// Zugriffsklasse für den Gussgutgegenstand.
        /// </summary>
        public PartCategory Category
        {
            // The enumeration property stores its value as ulong. Values are cast both ways, so
            // every PartCategory member must fit into ulong without loss.
            get => (PartCategory)CategoryProperty.Value;
            set => CategoryProperty.Value = (ulong)value;
        }

        /// <summary>
        /// Trennrichtung für die Entnahme des Gussgutgegenstandes aus der Kokille.
        /// </summary>
        public Real3 Direction
        {
            // The direction vector is stored as given. Nothing in this class normalizes it or
            // rejects a zero vector.
            get => DirectionProperty.Value;
            set => DirectionProperty.Value = value;
        }

        /// <summary>
        /// Selektor für den Gussgutgegenstand, auf welchen sich diese Entnahmeinformation bezieht.
        /// </summary>
        public IPropertyUniqueId PartProperty { get; }

        /// <summary>
        /// Zugriffsklasse für den Gussgutgegenstand.
        /// </summary>
        public IPropertyEnumeration CategoryProperty { get; }

        /// <summary>
        /// Trennrichtung für die Entnahme des Gussgutgegenstandes aus der Kokille.
        /// </summary>
        public IPropertyReal3 DirectionProperty { get; }

        /// <summary>
        /// Erzeugt eine neue Instanz.
        /// </summary>
        public DemoldingInfo()
          : this(Native.Instantiate_A())
        {
        }

        /// <summary>
        /// Erzeugt eine neue Instanz mit einem fest vorgegebenen Identifizierer.
        /// </summary>
        /// <param name="id">Der Identifizierer.</param>
        public DemoldingInfo(UniqueId id)
          : this(Native.Instantiate_B(id))
        {
        }

        /// <summary>
        /// Erzeugt eine neue Instanz.
        /// </summary>
        /// <param name="nativeHandle">Der Adresszeiger der unterliegenden nativen Instanz.</param>
        public DemoldingInfo(IntPtr nativeHandle)
          : base(Native.Upcast(nativeHandle))
        {
            // The raw handle is stored and the base receives the upcast handle.
            NativeHandle = nativeHandle;

            // The feature names are taken from the property names via nameof. Renaming a property
            // therefore changes the lookup key, and it must still match the native feature.
            PartProperty = this.FindFeature<PropertyUniqueId>(nameof(Part));
            CategoryProperty = this.FindFeature<PropertyEnumeration>(nameof(Category));
            DirectionProperty = this.FindFeature<PropertyReal3>(nameof(Direction));

            // Without assigning the type, the enumeration property has no way to present or check
            // values as PartCategory members.
            CategoryProperty.Type = typeof(PartCategory);
        }

        /// <summary>
        /// Registriert den Factory-Methodenzeiger im Sharing-Mechanismus beim ersten Gebrauch dieser
        /// Klasse innerhalb der Anwendung.
        /// </summary>
        static DemoldingInfo()
        {
            // The factory is registered under the class name when the type is first used.
            SharedTypeRegistry.RegisterFactory("DemoldingInfo", Create);
        }

        /// <summary>
        /// Erstellt eine neue Instanz mit gegebenem Adresszeiger.
        /// Wird für die Sharing-Operationalität benötigt.
        /// </summary>
        /// <param name="nativeHandle">Der Adresszeiger.</param>
        /// <returns>Die neue Instanz.</returns>
        static SharedObject Create(IntPtr nativeHandle)
        {
            return new DemoldingInfo(nativeHandle);
        }

        /// <summary>
        /// Verweise auf systemnahe bzw. systembetriebliche Routinen.
        /// </summary>
        private static class Native
        {
            public const string TypePrefix = @"Ixbera_Analysis_Data_DemoldingInfo_";

            [DllImport("Ixbera.Analysis.dll", EntryPoint = TypePrefix + "Instantiate_A")]
            public static extern IntPtr Instantiate_A();

            [DllImport("Ixbera.Analysis.dll", EntryPoint = TypePrefix + "Instantiate_B")]
            public static extern IntPtr Instantiate_B(UniqueId id);

            [DllImport("Ixbera.Analysis.dll", EntryPoint = TypePrefix + "Upcast")]
            public static extern IntPtr Upcast(IntPtr handleSelf);
        }
    }
}
