using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using Ixbera.Base.Extraction;
using DisplayNameAttribute = Ixbera.Base.Extraction.DisplayNameAttribute;
using DescriptionAttribute = Ixbera.Base.Extraction.DescriptionAttribute;
using Ixbera.Base.Math;
using Ixbera.Base.Runtime;

namespace Ixbera.Base.Binding
{
    /// <summary>
    /// Defines the properties and methods of a string property.
    /// </summary>
    public sealed class PropertyString: Property<string>, IPropertyString
    {
        private string _Pattern;
        private bool _Match;
        private bool _Multiline;

        /// <inheritdoc/>
        public string Pattern
        {
            get => _Pattern;
            set => Set(ref _Pattern, value);
        }

        /// <inheritdoc/>
        public bool Match
        {
            get => _Match;
            private set => Set(ref _Match, value);
        }

        /// <summary>
        /// Gets or sets whether the widget should expose its value via a multi-line text box
        /// </summary>
        [Behavior]
        [DisplayName("Multi-line")]
        [Description("Determines whether the widget exposes the text value via a multi-line text box.")]
        public bool Multiline
        {
            get => _Multiline;
            set => Set(ref _Multiline, value);
        }

        #region Aggregation

        /// <summary>
        /// Expression used to test if the value of this property matches a certain pattern.
        /// </summary>
        private System.Text.RegularExpressions.Regex Expression { get; set; }

        /// <summary>
        /// Updates the regular expression used for testing if the value of this property matches a certain pattern.
        /// </summary>
        private void UpdateRegex()
        {
            // Compiled makes each new pattern slower to build and faster to match. The regex is
            // rebuilt only when Pattern changes.
            System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.CultureInvariant | System.Text.RegularExpressions.RegexOptions.Compiled;
            Expression = new System.Text.RegularExpressions.Regex(Pattern, options);
        }

        /// <summary>
        /// Updates the 'Match' property.
        /// </summary>
        private void UpdateMatch()
        {
            // With no regex built yet, Match counts as true, so an unset pattern never flags a
            // value.
            Match = Expression?.IsMatch(Value ?? string.Empty) ?? true;
        }

        private void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The guard keeps the Match write from re-entering this handler through
            // PropertyChanged.
            if (LegacyFeedbackGuard.Lock(this))
            {
                try
                {
                    if (e.PropertyName == nameof(Value))
                    {
                        UpdateMatch();
                    }
                    else if (e.PropertyName == nameof(Pattern))
                    {
                        // The regex has to be rebuilt before the match is re-evaluated, or Match would
                        // test against the old pattern.
                        UpdateRegex();
                        UpdateMatch();
                    }
                }
                finally
                {
                    LegacyFeedbackGuard.Unlock(this);
                }
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public PropertyString()
        {
            // The empty pattern is only stored here; Expression stays null until Pattern changes,
            // so no regex is built at construction time.
            _Pattern = string.Empty;
            _Match = true;
            _Multiline = false;
            Expression = null;
            PropertyChanged += HandlePropertyChanged;
        }

        #endregion
    }
}
