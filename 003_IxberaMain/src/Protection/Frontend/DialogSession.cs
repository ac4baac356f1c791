namespace Ixbera.Main.Protection.Frontend
{
    using System;
    using System.Collections;
    using Ixbera.Base;
    using Ixbera.Base.Async;
    using Ixbera.Base.Binding;
    using Ixbera.Base.Text;
    using Ixbera.Main.Binding;

    /// <summary>
    /// Provides a dialog for controlling a <see cref="ILicenseSession"/>.
    /// </summary>
    public sealed class DialogSession : Dialog
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DialogSession"/> class.
        /// </summary>
        /// <param name="session">The license session to use.</param>
        /// <exception cref="ArgumentNullException"><paramref name="session"/> is <b>null</b>.</exception>
        /// <exception cref="LicenseException">Something went wrong.</exception>
        public DialogSession(ILicenseSession session)
            : base(null)
        {
            // The dialog is a read-only view of the session, so every property below is created
            // with Editable set to false and only filled once from the session; later changes to
            // the session are not reflected here.
            this.Name = "Current License Session";

            // The null check comes before any property is built, because every following line
            // reads from the session and would otherwise fail with a less useful exception.
            this.Session = session ?? throw new ArgumentNullException(nameof(session));

            // Each property is both stored in its public getter and registered through AddFeature
            // in one expression, so the getter and the dialog always show the same instance.
            this.AddFeature(this.LicenseIdProperty = new PropertyUniqueId() { Caption = Format.Caption("LicenseId"), Editable = false, Value = session.LicenseId });
            this.AddFeature(this.TenantNameProperty = new PropertyString() { Caption = Format.Caption("TenantName"), Editable = false, Value = session.TenantName });
            // The enumeration property stores its value as UInt64, so the usage context is widened
            // here and narrowed again in the UsageContext accessor; Type tells the property which
            // enum names to show.
            this.AddFeature(this.UsageContextProperty = new PropertyEnumeration() { Caption = Format.Caption("UsageContext"), Type = typeof(UsageContextCode), Value = (UInt64)session.UsageContext, Editable = false });
            // The usage context is written to the log as well as shown, so it can be checked after
            // the dialog has closed.
            Log.Report($"Usage Context: {session.UsageContext}");

            // The three timestamps are copied once at construction; CurrentTime is the session's
            // own time, not the clock at the moment the dialog is shown.
            this.AddFeature(this.CurrentTimeProperty = new PropertyTimestamp() { Caption = Format.Caption("CurrentTime"), Editable = false, Value = session.CurrentTime });
            this.AddFeature(this.IssueTimeProperty = new PropertyTimestamp() { Caption = Format.Caption("IssueTime"), Editable = false, Value = session.IssueTime });
            this.AddFeature(this.ExpiryTimeProperty = new PropertyTimestamp() { Caption = Format.Caption("ExpiryTime"), Editable = false, Value = session.ExpiryTime });

            // Each feature flag is tested with HasFlag, so a feature shows as on only when all of
            // its bits are set in ProductFeatures; a ProductFeatures of zero shows every feature
            // as off.
            this.AddFeature(this.FeatureModulusCalculationProperty = new PropertyLogical() { Caption = "Modulus Calculation", Editable = false, Boolean = session.ProductFeatures.HasFlag(ProductFeatureCode.ModulusCalculation) });
            this.AddFeature(this.FeatureGatingAndFeedingDesignProperty = new PropertyLogical() { Caption = "Gating and Feeding Design", Editable = false, Boolean = session.ProductFeatures.HasFlag(ProductFeatureCode.GatingAndFeedingDesign) });
            this.AddFeature(this.FeatureSculptingToolkitProperty = new PropertyLogical() { Caption = "Sculpting Toolkit", Editable = false, Boolean = session.ProductFeatures.HasFlag(ProductFeatureCode.SculptingToolkit) });
            this.AddFeature(this.FeatureConstructiveSolidGeometryProperty = new PropertyLogical() { Caption = "Constructive Solid Geometry", Editable = false, Boolean = session.ProductFeatures.HasFlag(ProductFeatureCode.ConstructiveSolidGeometry) });
            this.AddFeature(this.FeatureThermalSimulationProperty = new PropertyLogical() { Caption = "Thermal Simulation", Editable = false, Boolean = session.ProductFeatures.HasFlag(ProductFeatureCode.ThermalSimulation) });
            this.AddFeature(this.FeatureMaterialDatabaseProperty = new PropertyLogical() { Caption = "Material Database", Editable = false, Boolean = session.ProductFeatures.HasFlag(ProductFeatureCode.MaterialDatabase) });
            this.AddFeature(this.FeatureGeometricAnalysisProperty = new PropertyLogical() { Caption = "Geometric Analysis", Editable = false, Boolean = session.ProductFeatures.HasFlag(ProductFeatureCode.GeometricAnalysis) });
            this.AddFeature(this.FeaturePluginsAndScriptingProperty = new PropertyLogical() { Caption = "Plugins and Scripting", Editable = false, Boolean = session.ProductFeatures.HasFlag(ProductFeatureCode.PluginsAndScripting) });

            // Commands are added after the properties, which keeps them after the session data in
            // feature order.
            this.AddFeature(this.ContinueCommand = new Command() { Caption = Format.Caption("Continue"), Glyph = GlyphType.DialogAccept, Action = this.Continue });
            this.AddFeature(this.StopCommand = new Command() { Caption = Format.Caption("Stop"), Glyph = GlyphType.DialogReject, Action = this.Stop });
        }

        /// <summary>
        /// Gets or sets the license session.
        /// </summary>
        /// <value>The license session to use.</value>
        public ILicenseSession Session { get; set; }

        /// <summary>
        /// Gets or sets the license identifier.
        /// </summary>
        /// <value>The value of the <see cref="LicenseIdProperty"/>.</value>
        public UniqueId LicenseId
        {
            get => this.LicenseIdProperty.Value;
            set => this.LicenseIdProperty.Value = value;
        }

        /// <summary>
        /// Gets or sets the tenant name.
        /// </summary>
        /// <value>The value of the <see cref="TenantNameProperty"/>.</value>
        public string TenantName
        {
            get => this.TenantNameProperty.Value;
            set => this.TenantNameProperty.Value = value;
        }

        /// <summary>
        /// Gets or sets the usage context.
        /// </summary>
        /// <value>The value of the <see cref="UsageContextProperty"/>.</value>
        public UsageContextCode UsageContext
        {
            // The stored UInt64 is cast back to the enum without a range check, so a value outside
            // UsageContextCode comes back as a plain number.
            get => (UsageContextCode)this.UsageContextProperty.Value;
            set => this.UsageContextProperty.Value = (UInt64)value;
        }

        /// <summary>
        /// Gets or sets the current time.
        /// </summary>
        /// <value>The value of the <see cref="CurrentTimeProperty"/>.</value>
        public Timestamp CurrentTime
        {
            get => this.CurrentTimeProperty.Value;
            set => this.CurrentTimeProperty.Value = value;
        }

        /// <summary>
        /// Gets or sets the issue time.
        /// </summary>
        /// <value>The value of the <see cref="IssueTimeProperty"/>.</value>
        public Timestamp IssueTime
        {
            get => this.IssueTimeProperty.Value;
            set => this.IssueTimeProperty.Value = value;
        }

        /// <summary>
        /// Gets or sets the expiry time.
        /// </summary>
        /// <value>The value of the <see cref="ExpiryTimeProperty"/>.</value>
        public Timestamp ExpiryTime
        {
            get => this.ExpiryTimeProperty.Value;
            set => this.ExpiryTimeProperty.Value = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the <b>Modulus Calculation</b> feature is enabled.
        /// </summary>
        /// <value>The value of the <see cref="FeatureModulusCalculationProperty"/>.</value>
        public bool FeatureModulusCalculation
        {
            get => this.FeatureModulusCalculationProperty.Boolean;
            set => this.FeatureModulusCalculationProperty.Boolean = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the <b>Gating and Feeding Design</b> feature is enabled.
        /// </summary>
        /// <value>The value of the <see cref="FeatureGatingAndFeedingDesignProperty"/>.</value>
        public bool FeatureGatingAndFeedingDesign
        {
            get => this.FeatureGatingAndFeedingDesignProperty.Boolean;
            set => this.FeatureGatingAndFeedingDesignProperty.Boolean = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the <b>Sculpting Toolkit</b> feature is enabled.
        /// </summary>
        /// <value>The value of the <see cref="FeatureSculptingToolkitProperty"/>.</value>
        public bool FeatureSculptingToolkit
        {
            get => this.FeatureSculptingToolkitProperty.Boolean;
            set => this.FeatureSculptingToolkitProperty.Boolean = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the <b>Constructive Solid Geometry</b> feature is enabled.
        /// </summary>
        /// <value>The value of the <see cref="FeatureConstructiveSolidGeometryProperty"/>.</value>
        public bool FeatureConstructiveSolidGeometry
        {
            get => this.FeatureConstructiveSolidGeometryProperty.Boolean;
            set => this.FeatureConstructiveSolidGeometryProperty.Boolean = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the <b>Thermal Simulation</b> feature is enabled.
        /// </summary>
        /// <value>The value of the <see cref="FeatureThermalSimulationProperty"/>.</value>
        public bool FeatureThermalSimulation
        {
            get => this.FeatureThermalSimulationProperty.Boolean;
            set => this.FeatureThermalSimulationProperty.Boolean = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the <b>Material Database</b> feature is enabled.
        /// </summary>
        /// <value>The value of the <see cref="FeatureMaterialDatabaseProperty"/>.</value>
        public bool FeatureMaterialDatabase
        {
            get => this.FeatureMaterialDatabaseProperty.Boolean;
            set => this.FeatureMaterialDatabaseProperty.Boolean = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the <b>Geometric Analysis</b> feature is enabled.
        /// </summary>
        /// <value>The value of the <see cref="FeatureGeometricAnalysisProperty"/>.</value>
        public bool FeatureGeometricAnalysis
        {
            get => this.FeatureGeometricAnalysisProperty.Boolean;
            set => this.FeatureGeometricAnalysisProperty.Boolean = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the <b>Plugins and Scripting</b> feature is enabled.
        /// </summary>
        /// <value>The value of the <see cref="FeaturePluginsAndScriptingProperty"/>.</value>
        public bool FeaturePluginsAndScripting
        {
            get => this.FeaturePluginsAndScriptingProperty.Boolean;
            set => this.FeaturePluginsAndScriptingProperty.Boolean = value;
        }

        /// <summary>
        /// Gets the <b>LicenseId</b> property.
        /// </summary>
        /// <value>The <see cref="IPropertyUniqueId"/> that holds the <b>LicenseId</b> property.</value>
        public IPropertyUniqueId LicenseIdProperty { get; }

        /// <summary>
        /// Gets the <b>TenantName</b> property.
        /// </summary>
        /// <value>The <see cref="IPropertyString"/> that holds the <b>TenantName</b> property.</value>
        public IPropertyString TenantNameProperty { get; }

        /// <summary>
        /// Gets the <b>UsageContext</b> property.
        /// </summary>
        /// <value>The <see cref="IPropertyEnumeration"/> that holds the <b>UsageContext</b> property.</value>
        public IPropertyEnumeration UsageContextProperty { get; }

        /// <summary>
        /// Gets the <b>CurrentTime</b> property.
        /// </summary>
        /// <value>The <see cref="IPropertyTimestamp"/> that holds the <b>CurrentTime</b> property.</value>
        public IPropertyTimestamp CurrentTimeProperty { get; }

        /// <summary>
        /// Gets the <b>IssueTime</b> property.
        /// </summary>
        /// <value>The <see cref="IPropertyTimestamp"/> that holds the <b>IssueTime</b> property.</value>
        public IPropertyTimestamp IssueTimeProperty { get; }

        /// <summary>
        /// Gets the <b>ExpiryTime</b> property.
        /// </summary>
        /// <value>The <see cref="IPropertyTimestamp"/> that holds the <b>ExpiryTime</b> property.</value>
        public IPropertyTimestamp ExpiryTimeProperty { get; }

        /// <summary>
        /// Gets the <b>FeatureModulusCalculation</b> property.
        /// </summary>
        /// <value>The <see cref="IPropertyLogical"/> that holds the <b>FeatureModulusCalculation</b> property.</value>
        public IPropertyLogical FeatureModulusCalculationProperty { get; }

        /// <summary>
        /// Gets the <b>FeatureGatingAndFeedingDesign</b> property.
        /// </summary>
        /// <value>The <see cref="IPropertyLogical"/> that holds the <b>FeatureGatingAndFeedingDesign</b> property.</value>
        public IPropertyLogical FeatureGatingAndFeedingDesignProperty { get; }

        /// <summary>
        /// Gets the <b>FeatureSculptingToolkit</b> property.
        /// </summary>
        /// <value>The <see cref="IPropertyLogical"/> that holds the <b>FeatureSculptingToolkit</b> property.</value>
        public IPropertyLogical FeatureSculptingToolkitProperty { get; }

        /// <summary>
        /// Gets the <b>FeatureConstructiveSolidGeometry</b> property.
        /// </summary>
        /// <value>The <see cref="IPropertyLogical"/> that holds the <b>FeatureConstructiveSolidGeometry</b> property.</value>
        public IPropertyLogical FeatureConstructiveSolidGeometryProperty { get; }

        /// <summary>
        /// Gets the <b>FeatureThermalSimulation</b> property.
        /// </summary>
        /// <value>The <see cref="IPropertyLogical"/> that holds the <b>FeatureThermalSimulation</b> property.</value>
        public IPropertyLogical FeatureThermalSimulationProperty { get; }

        /// <summary>
        /// Gets the <b>FeatureMaterialDatabase</b> property.
        /// </summary>
        /// <value>The <see cref="IPropertyLogical"/> that holds the <b>FeatureMaterialDatabase</b> property.</value>
        public IPropertyLogical FeatureMaterialDatabaseProperty { get; }

        /// <summary>
        /// Gets the <b>FeatureGeometricAnalysis</b> property.
        /// </summary>
        /// <value>The <see cref="IPropertyLogical"/> that holds the <b>FeatureGeometricAnalysis</b> property.</value>
        public IPropertyLogical FeatureGeometricAnalysisProperty { get; }

        /// <summary>
        /// Gets the <b>FeaturePluginsAndScripting</b> property.
        /// </summary>
        /// <value>The <see cref="IPropertyLogical"/> that holds the <b>FeaturePluginsAndScripting</b> property.</value>
        public IPropertyLogical FeaturePluginsAndScriptingProperty { get; }

        /// <summary>
        /// Gets the <b>Continue</b> command.
        /// </summary>
        /// <value>The <see cref="ICommand"/> featuring the command.</value>
        public ICommand ContinueCommand { get; }

        /// <summary>
        /// Gets the <b>Stop</b> command.
        /// </summary>
        /// <value>The <see cref="ICommand"/> featuring the command.</value>
        public ICommand StopCommand { get; }

        /// <summary>
        /// This routine is executed by the <see cref="ContinueCommand"/>.
        /// </summary>
        public void Continue()
        {
            // Continue only closes the dialog; the session and sign-in state are left as they are.
            this.Close();
        }

        /// <summary>
        /// This routine is executed by the <see cref="StopCommand"/>.
        /// </summary>
        public void Stop()
        {
            // Sign-in is reset before the dialog closes, so anything that runs once the dialog is
            // gone already sees the reset state.
            AuthenticationProcedure.Reset();
            this.Close();
        }

        /// <summary>
        /// This coroutine ends at once and is not referenced anywhere in this class.
        /// </summary>
        private IEnumerator UpdateRoutine(ICoroutineExecution execution)
        {
            yield break;
        }
    }
}
