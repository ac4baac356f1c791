using Ixbera.Base.Binding;

namespace Ixbera.Interop.Analysis.Data
{
    using System;
    using System.Linq;
    using System.Runtime.InteropServices;

    using Ixbera.Base;
    using Ixbera.Base.Data.Persistence;
    using Ixbera.Base.Text;

    using Ixbera.Main;
    using Ixbera.Main.Analysis;
    using Ixbera.Main.Data;
    using Ixbera.Main.Plotting;

    using Ixbera.Interop.Common;
    using Ixbera.Interop.Common.Binding;
    using Command = Ixbera.Base.Binding.Command;

    /// <summary>
    /// Jede Modellierungsdomäne besitzt einen dreidimensionalen Koordinatenraum in welchem das Berechnungsverfahren die Temperaturverteilung eines bestimmten, homogenen Materiales
    /// parametrisiert bzw. berechnet. Anders als bei einem herkömmlich -- z.B. wie bei der strömungsmechanischen Analyse -- gehandhabten Berechnungsgitter existiert eine Modellierungsdomäne
    /// in den Berechnungen der wärmewirksamen Abkühlung im gesamten Ausmaß des vordefinierten Koordinatenraumes. Modellierungsdomänen liegen daher in der Regel einander in Quellterme austauschender
    /// Koexistenz übereinandergelagert vor, so wie andererseits das Modellierungsmaterial auf einer oder mehreren Domänen lokalisiert sein kann. Um die Berechnungen zu vereinfachen und Rechenzeit
    /// zu sparen werden Materialien, deren Wärmemengen überwiegend aus der räumlichen Umgebung bezogen werden, nur in Bezug auf Massenanteilsbilanz, chemischer Umsatz, Wärmefreisetzung bzw.
    /// -absorbtions, modelliert. Ein Wärmeaustausch an derartig Bezug nehmende Modellierungsdomänen findet nicht statt.
    /// Zu jeder Modellierungsdomäne gehört ein Berechnungsgitter, welches im Koordinatenraum dieser Modellierungsdomäne aufgespannt ist.
    /// </summary>
    public class Domain
      : Entity, IDomain
    {
        /// <summary>
        /// Adresszeiger der unterliegenden nativen Instanz.
        /// </summary>
        public IntPtr NativeHandle { get; }

        /// <summary>
        /// Zeigt an, ob das Objekt ausgewählt ist.
        /// </summary>
        public bool Selected
        {
            // The selection flag is not written by Serialize, so it is not kept with the project.
            get => SelectedProperty.Boolean;
            set => SelectedProperty.Boolean = value;
        }

        /// <summary>
        /// Darstellungsfarbe dieser Modullierungsdomäne.
        /// </summary>
        public Color DisplayColor
        {
            get => DisplayColorProperty.Value;
            set => DisplayColorProperty.Value = value;
        }

        /// <summary>
        /// Modellierungsmaterial für die Wärmebilanzierungsrechnungen in der Domäne.
        /// </summary>
        public IMaterial Material
        {
            get => MaterialProperty.Value as IMaterial;
            set => MaterialProperty.Value = value;
        }

        /// <summary>
        /// Einstellbarkeit der Dichte des Domänengitters. Jeder Diskretisierungsrang wächst auf das Achtfache der elementaren Anzahl von Volumenelementen aus.
        /// </summary>
        public long DiscretizationRank
        {
            get => DiscretizationRankProperty.Value;
            set => DiscretizationRankProperty.Value = value;
        }

        /// <summary>
        /// Anfangstemperatur bei der Wärmebilanzierung der Modellierungsdomäne.
        /// </summary>
        public double InitialTemperature
        {
            get => InitialTemperatureProperty.Value;
            set => InitialTemperatureProperty.Value = value;
        }

        /// <summary>
        /// Feature für Setting des Flags Selected.
        /// </summary>
        public IPropertyLogical SelectedProperty { get; }

        /// <summary>
        /// Feature für Setting der Farbe Color.
        /// </summary>
        public IPropertyColor DisplayColorProperty { get; }

        /// <summary>
        /// Modellierungsmaterial.
        /// </summary>
        public IPropertyEntity MaterialProperty { get; }

        /// <summary>
        /// Diskretisierungsgrad der Geometrie.
        /// </summary>
        public IPropertyInteger DiscretizationRankProperty { get; }

        /// <summary>
        /// Anfangstemperatur.
        /// </summary>
        public IPropertyReal InitialTemperatureProperty { get; }

        /// <summary>
        /// Erzeugt einen zufälligen Farbton.
        /// </summary>
        /// <returns>Die neue Eigenfarbe.</returns>
        public static Color CreateRandomColor()
        {
            var random = new Random();
            var hue = random.NextDouble();
            var saturation = 3.0d / 4.0d;
            // Lightness falls between 0.3 and 0.5. For example, a random draw of 0.5 gives 0.3 +
            // 0.2 × 0.5 = 0.4. Saturation is fixed at 0.75 and opacity at full.
            var lightness = 3.0d / 10.0d + 2.0d / 10.0d * random.NextDouble();
            var opacity = 1.0d;

            return Color.FromHSL(hue, saturation, lightness, opacity);
        }

        /// <summary>
        /// erzeugt kann neuen Gegenstand. Wird vom Persistenzmechanismus aufgerufen.
        /// </summary>
        /// <param name="context">Der Kontext in welchem die Operation stattfindet.</param>
        /// <param name="entity">out: Der neu erzeugte Gegenstand.</param>
        [EntityConstruction]
        public static void Create(IEntityConstructionContext context, out IEntity entity)
        {
            // Only the exact Domain type is constructed here. Any other type yields null.
            entity = (context.EntityType == typeof(Domain)) ? new Domain(context.EntityId) : null;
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
            // Unlike the material classes, no base Deserialize is called here. The read order must
            // match Serialize exactly: colour, material, rank, temperature.
            if (entity is Domain value)
            {
                context.Deserialize(value.DisplayColorProperty);
                context.Deserialize(value.MaterialProperty);
                context.Deserialize(value.DiscretizationRankProperty);
                context.Deserialize(value.InitialTemperatureProperty);
                // After loading, the initial temperature is made read-only. Initialize makes it
                // editable again, so whether it ends up writable depends on which of the two runs
                // last.
                value.InitialTemperatureProperty.Mutable = false;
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
            if (entity is Domain value)
            {
                // A new empty list is passed in each time. Nothing collected during Initialize is
                // kept by this method.
                var collection = new EntityList();
                value.Initialize(collection);
                value.InitialTemperatureProperty.Mutable = true;
            }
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
            // Four properties are written in a fixed order that Deserialize mirrors. The selection
            // flag is not part of this.
            if (entity is Domain value)
            {
                context.Serialize(value.DisplayColorProperty);
                context.Serialize(value.MaterialProperty);
                context.Serialize(value.DiscretizationRankProperty);
                context.Serialize(value.InitialTemperatureProperty);
            }
        }

        /// <summary>
        /// Erzeugt eine neue Instanz.
        /// </summary>
        private Domain()
          : this(Native.Instantiate_A())
        {
        }

        /// <summary>
        /// Erzeugt eine neue Instanz mit einem fest vorgegebenen Identifizierer.
        /// </summary>
        /// <param name="id">Der Identifizierer.</param>
        private Domain(UniqueId id)
          : this(Native.Instantiate_B(id))
        {
        }

        /// <summary>
        /// Erzeugt eine neue Instanz.
        /// </summary>
        /// <param name="nativeHandle">Der Adresszeiger der unterliegenden nativen Instanz.</param>
        private Domain(IntPtr nativeHandle)
          : base(Native.Upcast(nativeHandle))
        {
            // The unconverted handle is kept, while the base receives the upcast handle.
            NativeHandle = nativeHandle;

            SelectedProperty = this.FindFeature<PropertyLogical>("Selected");
            DisplayColorProperty = this.FindFeature<PropertyColor>("DisplayColor");
            MaterialProperty = this.FindFeature<PropertyEntity>("Material");
            // The material property gets its own selector, and unlinking is enabled on it. Both
            // are set immediately after the lookup and before any other property is found.
            MaterialProperty.Selector = new MaterialSelector();
            MaterialProperty.Unlinking = true;
            DiscretizationRankProperty = this.FindFeature<PropertyInteger>("DiscretizationRank");
            InitialTemperatureProperty = this.FindFeature<PropertyReal>("InitialTemperature");
        }

        /// <summary>
        /// Registriert den Factory-Methodenzeiger im Sharing-Mechanismus beim ersten Gebrauch dieser
        /// Klasse innerhalb der Anwendung.
        /// </summary>
        static Domain()
        {
            // The factory is registered under "Domain" on first use of the type.
            SharedTypeRegistry.RegisterFactory("Domain", Create);
        }

        /// <summary>
        /// Erzeugt eine neue Instanz in einem gegebenen Projektkontext.
        /// Wird für die Bestücken der Domain List des Projektes.
        /// </summary>
        /// <param name="projectData">Projektkontext.</param>
        /// <returns>Die neue Instanz.</returns>
        public static Domain Create(ProjectData projectData)
        {
            var result = new Domain();
            // The counter is incremented before it is formatted. A project with DomainCount 0
            // therefore names its first domain "Domain 1". The counter is never decreased here, so
            // removed domains do not free up their numbers.
            result.Name = string.Format(@"Domain {0}", ++projectData.DomainCount);

            var collection = new EntityList();
            // The domain is initialized before its colour is set and before it is added to the
            // project.
            result.Initialize(collection);

            var rand = new Random();
            // When other domains exist, the hue is picked to differ from their display colours.
            // Only for the very first domain is the hue random. The cast assumes every entry in
            // Domains is a Domain.
            var hue = (projectData.Domains.Count > 0UL)
                ? Color.FindDifferentHue(projectData.Domains.Cast<Domain>().Select(d => d.DisplayColor))
                : rand.NextDouble();
            var saturation = 3.0d / 4.0d;
            // Lightness lies in the same range of 0.3 to 0.5 as in CreateRandomColor.
            var lightness = 3.0d / 10.0d + 2.0d / 10.0d * rand.NextDouble();
            var opacity = 1.0d;
            var color = Color.FromHSL(hue, saturation, lightness, opacity);
            result.DisplayColor = color;

            // The domain becomes part of the project only at the end, once it is named,
            // initialized and coloured.
            projectData.Domains.Add(result);

            return result;
        }

        /// <summary>
        /// Erstellt eine neue Instanz mit gegebenem Adresszeiger.
        /// Wird für die Sharing-Operationalität benötigt.
        /// </summary>
        /// <param name="nativeHandle">Der Adresszeiger.</param>
        /// <returns>Die neue Instanz.</returns>
        private static SharedObject Create(IntPtr nativeHandle)
        {
            return new Domain(nativeHandle);
        }

        /// <summary>
        /// Verweise auf systemnahe bzw. systembetriebliche Routinen.
        /// </summary>
        private static class Native
        {
            public const string TypePrefix = @"Ixbera_Analysis_Data_Domain_";

            [DllImport("Ixbera.Analysis.dll", EntryPoint = TypePrefix + "Instantiate_A")]
            public static extern IntPtr Instantiate_A();

            [DllImport("Ixbera.Analysis.dll", EntryPoint = TypePrefix + "Instantiate_B")]
            public static extern IntPtr Instantiate_B(UniqueId id);

            [DllImport("Ixbera.Analysis.dll", EntryPoint = TypePrefix + "Upcast")]
            public static extern IntPtr Upcast(IntPtr handleSelf);
        }
    }

    /// <summary>
    /// Viele (gehärtete) Giessharze enthalten Füllstoffe und Pigmente. In Abhängigkeit des jeweiligen Mixverhältnisses (Stoffmengen) der reagierenden Komponenten sind die in dem
    /// wärmespeichernden Vergussmateriale freigesetzte Wärme, die Reaktionsrate und damit auch die Prozesszeiten zu gelieren bzw. auszuhärten unterschiedlich.
    /// </summary>
    public class ExothermicCompound
      : Material, IExothermicCompound
    {
        /// <summary>
        /// Adresszeiger der unterliegenden nativen Instanz.
        /// </summary>
        public IntPtr NativeHandle { get; }

        /// <summary>
        /// Anspringtemperatur des exothermen Reaktionsverlaufes für einen Gießharzkompound.
        /// </summary>
        public double IgnitionTemperature
        {
            get => IgnitionTemperatureProperty.Value;
            set => IgnitionTemperatureProperty.Value = value;
        }

        /// <summary>
        /// Gesamtreaktionsdauer im exothermen Reaktionverlauf für einen Gießharzkompound.
        /// </summary>
        public double TotalReactionTime
        {
            get => TotalReactionTimeProperty.Value;
            set => TotalReactionTimeProperty.Value = value;
        }

        /// <summary>
        /// Gesamte spezifische Wärmeabgabe im exothermen Reaktionverlauf für einen Gießharzkompound.
        /// </summary>
        public double TotalSpecificReactionHeat
        {
            get => TotalSpecificReactionHeatProperty.Value;
            set => TotalSpecificReactionHeatProperty.Value = value;
        }

        /// <summary>
        /// Für einen Gießharzkompound spezifische Änderung der Reaktionswärme mit fortgesetztem exothermen Umsatz.
        /// </summary>
        public ISplineReal SpecificReactionHeat => SpecificReactionHeatProperty.Value as ISplineReal;

        /// <summary>
        /// Anspringtemperatur bzw. Anfangstemperatur des äußeren Temperaturfeldes, ab welcher die chemische Reaktion einsetzt.
        /// </summary>
        public IPropertyReal IgnitionTemperatureProperty { get; }

        /// <summary>
        /// Gesamte Dauer des exothermen Reaktionsverlaufes.
        /// </summary>
        public IPropertyReal TotalReactionTimeProperty { get; }

        /// <summary>
        /// Gesamte spezifische Wärmeabgabe im Zuge der chemischen Reaktionen.
        /// </summary>
        public IPropertyReal TotalSpecificReactionHeatProperty { get; }

        /// <summary>
        /// Änderung der spezifisch anfallenden exothermen Wärme im Reaktionsverlauf.
        /// </summary>
        public IPropertyEntity SpecificReactionHeatProperty { get; }

        /// <summary>
        /// Öffnet ein Dialog zur Verwaltung der Änderung der spezifisch anfallenden exothermen Wärme im Reaktionsverlauf.
        /// </summary>
        public ICommand ShowSpecificReactionHeatCommand { get; }

        /// <summary>
        /// Erzeugt eine Kopie des aktuellen Gegenstandes.
        /// </summary>
        /// <returns>Die Kopie.</returns>
        public override IMaterial Clone()
        {
            // A new native instance is filled through the native copy.
            var result = new ExothermicCompound();
            result.CopyFrom(this);
            return result;
        }

        /// <summary>
        /// Kopiert die Eigenschaften eines anderen Gegenstandes.
        /// </summary>
        /// <param name="source">Der andere Gegenstand.</param>
        public void CopyFrom(IExothermicCompound source)
        {
            // A null source is passed on as a zero handle, and the native return value is ignored.
            Native.CopyFrom(this.NativeHandle, source?.NativeHandle ?? IntPtr.Zero);
        }

        /// <summary>
        /// Kopiert die Eigenschaften zu einem anderen Gegenstand.
        /// </summary>
        /// <param name="target">Der andere Gegenstand.</param>
        public void CopyTo(IExothermicCompound target)
        {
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
            // Only the exact ExothermicCompound type yields an instance.
            entity = (context.EntityType == typeof(ExothermicCompound)) ? new ExothermicCompound(context.EntityId) : null;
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
            // Base fields are read first and then the four properties, with no version guard. The
            // order must match Serialize.
            Material.Deserialize(context, entity);

            if (entity is ExothermicCompound value)
            {
                context.Deserialize(value.IgnitionTemperatureProperty);
                context.Deserialize(value.TotalReactionTimeProperty);
                context.Deserialize(value.TotalSpecificReactionHeatProperty);
                context.Deserialize(value.SpecificReactionHeatProperty);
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
            // The write order mirrors Deserialize, base fields first.
            Material.Serialize(context, entity);

            if (entity is ExothermicCompound value)
            {
                context.Serialize(value.IgnitionTemperatureProperty);
                context.Serialize(value.TotalReactionTimeProperty);
                context.Serialize(value.TotalSpecificReactionHeatProperty);
                context.Serialize(value.SpecificReactionHeatProperty);
            }
        }

        /// <summary>
        /// Erzeugt eine neue Instanz.
        /// </summary>
        public ExothermicCompound()
          : this(Native.Instantiate_A())
        {
        }

        /// <summary>
        /// Erzeugt eine neue Instanz mit einem fest vorgegebenen Identifizierer.
        /// </summary>
        /// <param name="id">Der Identifizierer.</param>
        public ExothermicCompound(UniqueId id)
          : this(Native.Instantiate_B(id))
        {
        }

        /// <summary>
        /// Erzeugt eine neue Instanz.
        /// </summary>
        /// <param name="nativeHandle">Der Adresszeiger der unterliegenden nativen Instanz.</param>
        public ExothermicCompound(IntPtr nativeHandle)
          : base(Native.Upcast(nativeHandle))
        {
            NativeHandle = nativeHandle;

            IgnitionTemperatureProperty = this.FindFeature<PropertyReal>("IgnitionTemperature");
            TotalReactionTimeProperty = this.FindFeature<PropertyReal>("TotalReactionTime");
            TotalSpecificReactionHeatProperty = this.FindFeature<PropertyReal>("TotalSpecificReactionHeat");
            // The reaction-heat curve is the only entity property. The other three are plain real
            // values.
            SpecificReactionHeatProperty = this.FindFeature<PropertyEntity>("SpecificReactionHeat");

            ShowSpecificReactionHeatCommand = new Command
            {
                Caption = Format.Caption(nameof(SpecificReactionHeat)),
                Glyph = GlyphType.MaterialSpecificReactionHeat,
                Action = ShowSpecificReactionHeat_Execute,
                Requirements = 32ul,
            };

            Features.Add(ShowSpecificReactionHeatCommand);
        }

        /// <summary>
        /// Registriert den Factory-Methodenzeiger im Sharing-Mechanismus beim ersten Gebrauch dieser
        /// Klasse innerhalb der Anwendung.
        /// </summary>
        static ExothermicCompound()
        {
            SharedTypeRegistry.RegisterFactory("ExothermicCompound", Create);
        }

        /// <summary>
        /// Erstellt eine neue Instanz mit gegebenem Adresszeiger.
        /// Wird für die Sharing-Operationalität benötigt.
        /// </summary>
        /// <param name="nativeHandle">Der Adresszeiger.</param>
        /// <returns>Die neue Instanz.</returns>
        static SharedObject Create(IntPtr nativeHandle)
        {
            return new ExothermicCompound(nativeHandle);
        }

        /// <summary>
        /// Öffnet einen Dialog zur Verwaltung der Änderung der spezifisch anfallenden exothermen Wärme im Reaktionsverlauf.
        /// </summary>
        private void ShowSpecificReactionHeat_Execute()
        {
            // The total reaction time is drawn as a horizontal marker and the total heat as a
            // vertical one. Both are read once when the dialog opens.
            var k0 = new GizmoConstant(TotalReactionTime, GizmoConstant.ConstantAxis.Horizontal, Color.FromRGB(0x40, 0xA0, 0xFF));
            var k1 = new GizmoConstant(TotalSpecificReactionHeat, GizmoConstant.ConstantAxis.Vertical, Color.FromRGB(0xFF, 0x40, 0x40));

            var dialog = new DialogSplineEditor(SpecificReactionHeat, new[] { k0, k1 });
            // Axis labels are shown without decimals on both axes.
            dialog.Editor.View.LabelConfigHorizontal.DecimalPlaces = 0;
            dialog.Editor.View.LabelConfigVertical.DecimalPlaces = 0;
            dialog.Open();
        }

        /// <summary>
        /// Verweise auf systemnahe bzw. systembetriebliche Routinen.
        /// </summary>
        private static class Native
        {
            public const string TypePrefix = @"Ixbera_Analysis_Data_ExothermicCompound_";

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
