using Ixbera.Base.Binding;

namespace Ixbera.Interop.Analysis.Data
{
    using System;
    using System.Runtime.InteropServices;

    using Ixbera.Base;
    using Ixbera.Base.Data.Persistence;
    using Ixbera.Base.Text;

    using Ixbera.Main;
    using Ixbera.Main.Binding;
    using Ixbera.Main.Data;
    using Ixbera.Main.Analysis;
    using Ixbera.Main.Plotting;

    using Ixbera.Interop.Common;
    using Ixbera.Interop.Common.Binding;
    using Command = Ixbera.Base.Binding.Command;

    /// <summary>
    /// Viele Gießharze reagieren exotherm, einige auch endotherm. Im Besonderen sind die Reaktionsgeschwindigkeit, die Reaktionszeiten und die Reaktionswärme abhängig vom Dosierungsverhältnis beider Komponenten (Stoffmengen). Der
    /// genaue Reaktionsverlauf wird für eine 1 : 1 Dosierung gemessen. In vielen Anwendungen des Giessens setzt die Bauteilerstarrung aber erst dann ein, wenn die chemische Reaktion des Vergussmateriales abgeschlossen ist. Es
    /// muss daher eine Fallunterscheidung stattfinden: Die Gießharzmasse wird als separate Modellierungsdomäne mit exothermem Reaktionsverhalten behandelt, wenn die Erstarrung der im Gießharz eingebetteten
    /// Werkstoffe erst nach Abschluss der chemischen Substanzumwandlung stattfindet. Anderenfalls wird die Vergussmasse als eine Komponente der Gießanlage bzw. Gussgutanordnung ohne interne Wärmefreisetzung behandelt.
    /// </summary>
    public class CastingMaterial
      : Material, ICastingMaterial
    {
        /// <summary>
        /// Adresszeiger der unterliegenden nativen Instanz.
        /// </summary>
        public IntPtr NativeHandle { get; }

        /// <summary>
        /// Flüssigkeitstemperatur bzw. die Temperatur bei Erstarrungsbeginn für einen Werkstoff sowie Solidustemperatur bzw. die Temperatur bei Erstarrungsende für einen Werkstoff.
        /// Die Erstarrung eines erstarrenden Materiels entspricht aus physikalischer Sicht einer Gefrierpunktsanhebung bzw. Siedepunktserniedrigung unter Zusammensetzungsänderung
        /// der flüssigen Phase im Zuge eines diffusionsgesteuerten Wachstumsprozesses der festen Phase.
        /// Im Ergebnis bildet sich eine weitgehend inhomogene Erstarrungsstruktur mit deutlich zu höheren Temperaturen hin verschobenen Erstarrungsintervallen.
        /// </summary>
        public double LiquidusTemperature
        {
            get => LiquidusTemperatureProperty.Value;
            set => LiquidusTemperatureProperty.Value = value;
        }

        /// <summary>
        /// Flüssigkeitstemperatur bzw. die Temperatur bei Erstarrungsbeginn für einen Werkstoff sowie Solidustemperatur bzw. die Temperatur bei Erstarrungsende für einen Werkstoff.
        /// Die Erstarrung eines erstarrenden Materiels entspricht aus physikalischer Sicht einer Gefrierpunktsanhebung bzw. Siedepunktserniedrigung unter Zusammensetzungsänderung
        /// der flüssigen Phase im Zuge eines diffusionsgesteuerten Wachstumsprozesses der festen Phase.
        /// Im Ergebnis bildet sich eine weitgehend inhomogene Erstarrungsstruktur mit deutlich zu höheren Temperaturen hin verschobenen Erstarrungsintervallen.
        /// </summary>
        public double SolidusTemperature
        {
            get => SolidusTemperatureProperty.Value;
            set => SolidusTemperatureProperty.Value = value;
        }

        /// <summary>
        /// Spezifische Schmelzwärme.
        /// </summary>
        public double SpecificLatentHeat
        {
            get => SpecificLatentHeatProperty.Value;
            set => SpecificLatentHeatProperty.Value = value;
        }

        /// <summary>
        /// Temperaturabhängiger Festphasenanteil.
        /// </summary>
        public ISplineReal FractionSolid => FractionSolidProperty.Value as ISplineReal;

        /// <summary>
        /// Flüssigkeitstemperatur bzw. Temperatur bei Erstarrungsbeginn für einen Werkstoff.
        /// </summary>
        public IPropertyReal LiquidusTemperatureProperty { get; }

        /// <summary>
        /// Solidustemperatur bzw. Temperatur bei Erstarrungsende für einen Werkstoff.
        /// </summary>
        public IPropertyReal SolidusTemperatureProperty { get; }

        /// <summary>
        /// Spezifische Schmelzwärme.
        /// </summary>
        public IPropertyReal SpecificLatentHeatProperty { get; }

        /// <summary>
        /// Temperaturabhängiger Festphasenanteil.
        /// </summary>
        public IPropertyEntity FractionSolidProperty { get; }

        /// <summary>
        /// Öffnet ein Dialog zur Verwaltung des temperaturabhängigen Festphasenanteiles.
        /// </summary>
        public ICommand ShowFractionSolidCommand { get; }

        /// <summary>
        /// Erzeugt eine Kopie des aktuellen Gegenstandes.
        /// </summary>
        /// <returns>Die Kopie.</returns>
        public override IMaterial Clone()
        {
            // Cloning creates a fresh native instance and lets the native copy fill it. The copy
            // therefore carries its own handle and does not share state with this instance.
            var result = new CastingMaterial();
            result.CopyFrom(this);
            return result;
        }

        /// <summary>
        /// Kopiert die Eigenschaften eines anderen Gegenstandes.
        /// </summary>
        /// <param name="source">Der andere Gegenstand.</param>
        public void CopyFrom(ICastingMaterial source)
        {
            // A null source is passed on as a zero handle. How that case behaves is decided on the
            // native side. The native call's return value is discarded.
            Native.CopyFrom(this.NativeHandle, source?.NativeHandle ?? IntPtr.Zero);
        }

        /// <summary>
        /// Kopiert die Eigenschaften zu einem anderen Gegenstand.
        /// </summary>
        /// <param name="target">Der andere Gegenstand.</param>
        public void CopyTo(ICastingMaterial target)
        {
            // A null target is passed on as a zero handle, the same way as in CopyFrom.
            Native.CopyTo(this.NativeHandle, target?.NativeHandle ?? IntPtr.Zero);
        }

        /// <summary>
        /// erzeugt kann neuen Gegenstand. Wird vom Persistenzmechanismus aufgerufen.
        /// </summary>
        /// <param name="context">Der Kontext in welchem die Operation stattfindet.</param>
        /// <param name="entity">out: Der neu erzeugte Gegenstand.</param>
        [EntityConstruction]
        public static void Create(IEntityConstructionContext context, out IEntity entity)
        {
            // The persistence mechanism may call this for several types. Only an exact
            // CastingMaterial type produces an instance. Derived or other types get null, so
            // another factory can claim them.
            entity = (context.EntityType == typeof(CastingMaterial)) ? new CastingMaterial(context.EntityId) : null;
        }

        /// <summary>
        /// Rekonstruiert einen Gegenstand aus einem archivierten Zustand.
        /// Wird vom Persistenzmechanismus aufgerufen.
        /// </summary>
        /// <param name="context">Der Kontext in welchem die Operation stattfindet.</param>
        /// <param name="entity">Der zu rekonstruierende Gegenstand.</param>
        [EntityDeserialization]
        public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
        {
            // The base material fields are read before the fields of this class. The order must
            // mirror Serialize, because both walk the archive in sequence.
            Material.Deserialize(context, entity);

            if (entity is CastingMaterial value)
            {
                context.Deserialize(value.LiquidusTemperatureProperty);
                context.Deserialize(value.SolidusTemperatureProperty);
                context.Deserialize(value.SpecificLatentHeatProperty);

                // Archives whose manifest build number is below 1966 are read without the
                // fraction-solid entry. In that case the curve keeps whatever the freshly created
                // native instance holds. Serialize always writes the entry, so only the reader
                // needs this guard.
                if (context.Manifest.Version.Build >= 1966UL)
                {
                    context.Deserialize(value.FractionSolidProperty);
                }
            }
        }

        /// <summary>
        /// Initialisiert einen Gegenstand.
        /// Wird vom Persistenzmechanismus aufgerufen.
        /// </summary>
        /// <param name="context">Der Kontext in welchem die Operation stattfindet.</param>
        /// <param name="entity">Der zu initialisierende Gegenstand.</param>
        [EntityInitialization]
        public static void Initialize(IEntityInitializationContext context, IEntity entity)
        {
        }

        /// <summary>
        /// Archiviert einen Gegenstand.
        /// Wird vom Persistenzmechanismus aufgerufen.
        /// </summary>
        /// <param name="context">Der Kontext in welchem die Operation stattfindet.</param>
        /// <param name="entity">Der zu archivierende Gegenstand.</param>
        [EntitySerialization]
        public static void Serialize(IEntitySerializationContext context, IEntity entity)
        {
            // Base fields are written first and then the four properties, in the order Deserialize
            // reads them. Reordering either side shifts every later value.
            Material.Serialize(context, entity);

            if (entity is CastingMaterial value)
            {
                context.Serialize(value.LiquidusTemperatureProperty);
                context.Serialize(value.SolidusTemperatureProperty);
                context.Serialize(value.SpecificLatentHeatProperty);
                context.Serialize(value.FractionSolidProperty);
            }
        }

        /// <summary>
        /// Erzeugt eine neue Instanz.
        /// </summary>
        public CastingMaterial()
          : this(Native.Instantiate_A())
        {
        }

        /// <summary>
        /// Erzeugt eine neue Instanz mit einem fest vorgegebenen Identifizierer.
        /// </summary>
        /// <param name="id">Der Identifizierer.</param>
        public CastingMaterial(UniqueId id)
          : this(Native.Instantiate_B(id))
        {
        }

        /// <summary>
        /// Erzeugt eine neue Instanz.
        /// </summary>
        /// <param name="nativeHandle">Der Adresszeiger der unterliegenden nativen Instanz.</param>
        public CastingMaterial(IntPtr nativeHandle)
          : base(Native.Upcast(nativeHandle))
        {
            // The unconverted handle is kept for the CopyFrom and CopyTo calls. The base class
            // receives the upcast handle instead.
            NativeHandle = nativeHandle;

            // Feature names must match those registered by the native object. If a name is
            // misspelled, the property is left with whatever FindFeature returns for an unknown
            // name.
            LiquidusTemperatureProperty = this.FindFeature<PropertyReal>("LiquidusTemperature");
            SolidusTemperatureProperty = this.FindFeature<PropertyReal>("SolidusTemperature");
            SpecificLatentHeatProperty = this.FindFeature<PropertyReal>("SpecificLatentHeat");

            FractionSolidProperty = this.FindFeature<PropertyEntity>("FractionSolid");

            // The command is only available while something is selected. It is added to the
            // feature list so it appears alongside the properties.
            ShowFractionSolidCommand = new Command
            {
                Caption = Format.Caption(nameof(FractionSolid)),
                Glyph = GlyphType.MaterialFractionSolid,
                Action = ShowFractionSolid_Execute,
                Requirements = 32ul,
            };

            Features.Add(ShowFractionSolidCommand);
        }

        /// <summary>
        /// Registriert den Factory-Methodenzeiger im Sharing-Mechanismus beim ersten Gebrauch dieser
        /// Klasse innerhalb der Anwendung.
        /// </summary>
        static CastingMaterial()
        {
            // The static constructor runs on first use of the type, so the factory is registered
            // before any shared handle of this type has to be wrapped.
            SharedTypeRegistry.RegisterFactory("CastingMaterial", Create);
        }

        /// <summary>
        /// Erstellt eine neue Instanz mit gegebenem Adresszeiger.
        /// Wird für die Sharing-Operationalität benötigt.
        /// </summary>
        /// <param name="nativeHandle">Der Adresszeiger.</param>
        /// <returns>Die neue Instanz.</returns>
        static SharedObject Create(IntPtr nativeHandle)
        {
            return new CastingMaterial(nativeHandle);
        }

        /// <summary>
        /// Öffnet einen Dialog zur Verwaltung des temperaturabhängigen Festphasenanteiles.
        /// </summary>
        private void ShowFractionSolid_Execute()
        {
            // The solidus temperature is drawn as a horizontal marker line in blue and the
            // liquidus temperature in red. Both are read when the dialog opens, so later edits to
            // the temperatures do not move the lines while it is open.
            var k0 = new GizmoConstant(SolidusTemperature, GizmoConstant.ConstantAxis.Horizontal, Color.FromRGB(0x40, 0xA0, 0xFF));
            var k1 = new GizmoConstant(LiquidusTemperature, GizmoConstant.ConstantAxis.Horizontal, Color.FromRGB(0xFF, 0x40, 0x40));

            // The spline is edited in place.
            new DialogSplineEditor(FractionSolid, new[] { k0, k1 }).Open();
        }

        /// <summary>
        /// Verweise auf systemnahe bzw. systembetriebliche Routinen.
        /// </summary>
        private static class Native
        {
            public const string TypePrefix = @"Ixbera_Analysis_Data_CastingMaterial_";

            [DllImport("Ixbera.Analysis.dll", EntryPoint = TypePrefix + "CopyFrom")]
            public static extern IntPtr CopyFrom(IntPtr handleSelf, IntPtr handleSource);

            [DllImport("Ixbera.Analysis.dll", EntryPoint = TypePrefix + "CopyTo")]
            public static extern IntPtr CopyTo(IntPtr handleSelf, IntPtr handleTarget);

            [DllImport("Ixbera.Analysis.dll", EntryPoint = TypePrefix + "Instantiate_A")]
            public static extern IntPtr Instantiate_A();

            [DllImport("Ixbera.Analysis.dll", EntryPoint = TypePrefix + "Instantiate_B")]
            public static extern IntPtr Instantiate_B(UniqueId id);

            [DllImport("Ixbera.Analysis.dll", EntryPoint = TypePrefix + "Upcast")]
            public static extern IntPtr Upcast(IntPtr handleSelf);
        }
    }
}
