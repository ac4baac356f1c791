namespace Ixbera.Main.Engine
{
    using Ixbera.Base;
    using Ixbera.Base.Binding;
    using Ixbera.Main.Binding;

    /// <summary>
    /// Represents the background configuration.
    /// </summary>
    public sealed class BackgroundConfig : PresentableEntity
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BackgroundConfig"/> class.
        /// </summary>
        public BackgroundConfig()
            : base(UniqueId.CreateFromPRNG())
        {
            // Each feature is registered with AddFeature right after it is built, so the order
            // here is the order in which the features are registered.
            this.EnabledProperty = new PropertyLogical
            {
                Caption = "Enabled",
                Boolean = true,
            };

            this.AddFeature(this.EnabledProperty);

            this.GradientModeProperty = new PropertyEnumeration
            {
                Caption = "GradientMode",
                Type = typeof(GradientModeCode),
                Value = (ulong)GradientModeCode.None,
            };

            this.AddFeature(this.GradientModeProperty);

            this.PrimaryColorProperty = new PropertyColor
            {
                Caption = "PrimaryColor",
                Value = this.DefaultColor,
            };

            this.AddFeature(this.PrimaryColorProperty);

            this.SecondaryColorProperty = new PropertyColor
            {
                Caption = "SecondaryColor",
                Value = this.DefaultColor,
            };

            this.AddFeature(this.SecondaryColorProperty);

            this.DitheringProperty = new PropertyEnumeration
            {
                Caption = "Dithering",
                Type = typeof(DitheringMode),
                Value = (ulong)DitheringMode.Noise,
            };

            this.AddFeature(this.DitheringProperty);

            // The four corner colours are hidden. Update always derives them from PrimaryColor and
            // SecondaryColor, so any value written to them directly is overwritten on the next
            // mode or colour change.
            this.TopLeftColorProperty = new PropertyColor
            {
                Caption = "TopLeftColor",
                Visible = false,
            };

            this.AddFeature(this.TopLeftColorProperty);

            this.TopRightColorProperty = new PropertyColor
            {
                Caption = "TopRightColor",
                Visible = false,
            };

            this.AddFeature(this.TopRightColorProperty);

            this.BottomLeftColorProperty = new PropertyColor
            {
                Caption = "BottomLeftColor",
                Visible = false,
            };

            this.AddFeature(this.BottomLeftColorProperty);

            this.BottomRightColorProperty = new PropertyColor
            {
                Caption = "BottomRightColor",
                Visible = false,
            };

            this.AddFeature(this.BottomRightColorProperty);

            this.BottomRightColorProperty = new PropertyColor
            {
                Caption = "BottomRightColor",
                Visible = false,
            };

            this.AddFeature(this.BottomRightColorProperty);

            this.BottomRightColorProperty = new PropertyColor
            {
                Caption = "BottomRightColor",
                Visible = false,
            };

            this.AddFeature(this.BottomRightColorProperty);
            // This first Update is needed because the change handlers are only attached in
            // OnInitialize. Without it the corners would keep their unset values until the first
            // mode or colour change.
            this.Update();
        }

        /// <summary>
        /// Changes to the gradient mode, primary colour or secondary colour re-derive the corners.
        /// The corner properties themselves are not subscribed, so the corner writes in Update
        /// cannot re-enter Update.
        /// </summary>
        protected override void OnInitialize(Ixbera.Base.Binding.IReadOnlyEntityList dependencies)
        {
            base.OnInitialize(dependencies);

            this.GradientModeProperty.ValueChanged += new Ixbera.Base.Binding.ValueChangedHandler<ulong>(this.HandleGradientModeChanged);
            this.PrimaryColorProperty.ValueChanged += new Ixbera.Base.Binding.ValueChangedHandler<Ixbera.Base.Color>(this.HandleColorChanged);
            this.SecondaryColorProperty.ValueChanged += new Ixbera.Base.Binding.ValueChangedHandler<Ixbera.Base.Color>(this.HandleColorChanged);
        }

        protected override void OnDestroy()
        {
            // Removing a freshly created delegate works because delegate equality compares target
            // and method. Each handler must be detached here exactly once for each time it was
            // attached in OnInitialize.
            this.GradientModeProperty.ValueChanged -= new Ixbera.Base.Binding.ValueChangedHandler<ulong>(this.HandleGradientModeChanged);
            this.PrimaryColorProperty.ValueChanged -= new Ixbera.Base.Binding.ValueChangedHandler<Ixbera.Base.Color>(this.HandleColorChanged);
            this.SecondaryColorProperty.ValueChanged -= new Ixbera.Base.Binding.ValueChangedHandler<Ixbera.Base.Color>(this.HandleColorChanged);
            base.OnDestroy();
        }
        #endregion

        #region Enumerations

        /// <summary>
        /// Represents the available gradient modes.
        /// </summary>
        public enum GradientModeCode : ulong
        {
            /// <summary>
            /// No gradient.
            /// </summary>
            None = 0,

            /// <summary>
            /// Horizontal gradient.
            /// </summary>
            Horizontal = 1,

            /// <summary>
            /// Vertical gradient.
            /// </summary>
            Vertical = 2,
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the <see cref="EnabledProperty"/> value.
        /// </summary>
        public Logical Enabled
        {
            get
            {
                return this.EnabledProperty.Value;
            }
            set
            {
                this.EnabledProperty.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="GradientModeProperty"/> value.
        /// </summary>
        public GradientModeCode GradientMode
        {
            get
            {
                // The cast does not validate the stored ulong. A value outside GradientModeCode
                // reaches Update and is handled by its final else branch.
                return (GradientModeCode)this.GradientModeProperty.Value;
            }
            set
            {
                this.GradientModeProperty.Value = (ulong)value;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="PrimaryColorProperty"/> value.
        /// </summary>
        public Color PrimaryColor
        {
            get
            {
                return this.PrimaryColorProperty.Value;
            }
            set
            {
                this.PrimaryColorProperty.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="SecondaryColorProperty"/> value.
        /// </summary>
        public Color SecondaryColor
        {
            get
            {
                return this.SecondaryColorProperty.Value;
            }
            set
            {
                this.SecondaryColorProperty.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="DitheringProperty"/> value.
        /// </summary>
        public DitheringMode Dithering
        {
            get
            {
                return (DitheringMode)this.DitheringProperty.Value;
            }
            set
            {
                this.DitheringProperty.Value = (ulong)value;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="TopLeftColorProperty"/> value.
        /// </summary>
        public Color TopLeftColor
        {
            get
            {
                return this.TopLeftColorProperty.Value;
            }
            set
            {
                this.TopLeftColorProperty.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="TopRightColorProperty"/> value.
        /// </summary>
        public Color TopRightColor
        {
            get
            {
                return this.TopRightColorProperty.Value;
            }
            set
            {
                this.TopRightColorProperty.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="BottomLeftColorProperty"/> value.
        /// </summary>
        public Color BottomLeftColor
        {
            get
            {
                return this.BottomLeftColorProperty.Value;
            }
            set
            {
                this.BottomLeftColorProperty.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="BottomRightColorProperty"/> value.
        /// </summary>
        public Color BottomRightColor
        {
            get
            {
                return this.BottomRightColorProperty.Value;
            }
            set
            {
                this.BottomRightColorProperty.Value = value;
            }
        }

        /// <summary>
        /// Gets the default <see cref="Color"/> value.
        /// </summary>
        private Color DefaultColor
        {
            get
            {
                // Opaque mid grey, built anew on each read. Both the primary and secondary colours
                // start from it.
                return new Color(0.5, 0.5, 0.5, 1.0);
            }
        }
        #endregion

        #region Features

        /// <summary>
        /// Gets the <see cref="PropertyLogical"/> whether this <see cref="BackgroundConfig"/> instance is enabled.
        /// </summary>
        public PropertyLogical EnabledProperty
        {
            get;
        }

        /// <summary>
        /// Gets the <see cref="PropertyEnumeration"/> the gradient mode of this <see cref="BackgroundConfig"/> instance.
        /// </summary>
        public PropertyEnumeration GradientModeProperty
        {
            get;
        }

        /// <summary>
        /// Gets the <see cref="PropertyColor"/> of this <see cref="BackgroundConfig"/> instance.
        /// </summary>
        public PropertyColor PrimaryColorProperty
        {
            get;
        }

        /// <summary>
        /// Gets the <see cref="PropertyColor"/> of this <see cref="BackgroundConfig"/> instance.
        /// </summary>
        public PropertyColor SecondaryColorProperty
        {
            get;
        }

        /// <summary>
        /// Gets the <see cref="PropertyEnumeration"/> of this <see cref="BackgroundConfig"/> instance.
        /// </summary>
        public PropertyEnumeration DitheringProperty
        {
            get;
        }

        /// <summary>
        /// Gets the <see cref="PropertyColor"/> of this <see cref="BackgroundConfig"/> instance.
        /// </summary>
        public PropertyColor TopLeftColorProperty
        {
            get;
        }

        /// <summary>
        /// Gets the <see cref="PropertyColor"/> of this <see cref="BackgroundConfig"/> instance.
        /// </summary>
        public PropertyColor TopRightColorProperty
        {
            get;
        }

        /// <summary>
        /// Gets the <see cref="PropertyColor"/> of this <see cref="BackgroundConfig"/> instance.
        /// </summary>
        public PropertyColor BottomLeftColorProperty
        {
            get;
        }

        /// <summary>
        /// Gets the <see cref="PropertyColor"/> of this <see cref="BackgroundConfig"/> instance.
        /// </summary>
        public PropertyColor BottomRightColorProperty
        {
            get;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Updates this instance.
        /// </summary>
        private void Update()
        {
            // With no gradient, all four corners take the primary colour and the secondary colour
            // is hidden, because it has no effect in this mode.
            if (this.GradientMode == GradientModeCode.None)
            {
                this.TopLeftColor = this.PrimaryColor;
                this.TopRightColor = this.PrimaryColor;
                this.BottomLeftColor = this.PrimaryColor;
                this.BottomRightColor = this.PrimaryColor;
                this.PrimaryColorProperty.Visible = true;
                this.SecondaryColorProperty.Visible = false;
            }

            // Top to bottom.
            else if (this.GradientMode == GradientModeCode.Horizontal)
            {
                // The top edge takes the secondary colour and the bottom edge the primary colour.
                this.TopLeftColor = this.SecondaryColor;
                this.TopRightColor = this.SecondaryColor;
                this.BottomLeftColor = this.PrimaryColor;
                this.BottomRightColor = this.PrimaryColor;
                this.PrimaryColorProperty.Visible = true;
                this.SecondaryColorProperty.Visible = true;
            }

            // Left to right.
            else
            {
                // Every mode other than None and Horizontal lands here, including values outside
                // the enum. The left edge takes the primary colour and the right edge the
                // secondary colour.
                this.TopLeftColor = this.PrimaryColor;
                this.TopRightColor = this.SecondaryColor;
                this.BottomLeftColor = this.PrimaryColor;
                this.BottomRightColor = this.SecondaryColor;
                this.PrimaryColorProperty.Visible = true;
                this.SecondaryColorProperty.Visible = true;
            }
        }

        /// <summary>
        /// Occurs when the GradientMode feature value changes.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        private void HandleGradientModeChanged(object sender, ValueChangedArgs<ulong> e)
        {
            this.Update();
        }

        /// <summary>
        /// Occurs when the Color feature value changes.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        private void HandleColorChanged(object sender, ValueChangedArgs<Color> e)
        {
            this.Update();
        }
        #endregion
    }
}
