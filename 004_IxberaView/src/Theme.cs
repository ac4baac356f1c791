using System.Windows;
using System.Windows.Media;
using Ixbera.Base;
using Ixbera.Main;
using Ixbera.View.Bindings;
using Application = System.Windows.Application;
using Color = System.Windows.Media.Color;

namespace Ixbera.View
{
	/// <summary>
	/// Theme definition, given by a collection of brushes.
	/// </summary>
	public abstract class Theme : IVisualTheme
	{
		/// <summary>
		/// Currently loaded theme instance - may be null.
		/// </summary>
		public static Theme Current { get; private set; }

		/// <summary>
		/// Definition of button top color, for functional buttons in base state.
		/// </summary>
		public abstract Color ButtonBaseTopColor { get; }
		/// <summary>
		/// Definition of button bottom color, for functional buttons in base state.
		/// </summary>
		public abstract Color ButtonBaseBottomColor { get; }

		/// <summary>
		/// Definition of button top color, for functional buttons in hover state.
		/// </summary>
		public abstract Color ButtonHoverTopColor { get; }
		/// <summary>
		/// Definition of button bottom color, for functional buttons in hover state.
		/// </summary>
		public abstract Color ButtonHoverBottomColor { get; }

		/// <summary>
		/// Definition of button top color, for functional buttons in push state.
		/// </summary>
		public abstract Color ButtonPushTopColor { get; }
		/// <summary>
		/// Definition of button bottom color, for functional buttons in push state.
		/// </summary>
		public abstract Color ButtonPushBottomColor { get; }

		/// <summary>
		/// Definition of button top color, for functional buttons in lock state.
		/// </summary>
		public abstract Color ButtonLockTopColor { get; }
		/// <summary>
		/// Definition of button bottom color, for functional buttons in lock state.
		/// </summary>
		public abstract Color ButtonLockBottomColor { get; }

		/// <summary>
		/// Definition of button top color, for functional buttons in transparent state.
		/// </summary>
		public abstract Color ButtonTransparentTopColor { get; }
		/// <summary>
		/// Definition of button bottom color, for functional buttons in transparent state.
		/// </summary>
		public abstract Color ButtonTransparentBottomColor { get; }

		/// <summary>
		/// Definition of content color, for labels in lock state.
		/// </summary>
		public abstract Color ContentLockColor { get; }

		/// <summary>
		/// Definition of content color, for labels in weak state.
		/// </summary>
		public abstract Color ContentWeakColor { get; }

		/// <summary>
		/// Definition of content color, for labels in normal state.
		/// </summary>
		public abstract Color ContentNormalColor { get; }

		/// <summary>
		/// Definition of content color, for labels in strong state.
		/// </summary>
		public abstract Color ContentStrongColor { get; }

		/// <summary>
		/// Definition of notational content color.
		/// </summary>
		public abstract Color ContentInvertedColor { get; }

		/// <summary>
		/// Definition of content color, for label backgrounds, e.g. in input controls usually in base state. The alpha 
		/// channel can be used to make the background transparent.
		/// </summary>
		public abstract Color ContentBackgroundColor { get; }

		/// <summary>
		/// Definition of frame color, drawn around input controls, e.g. in base state.
		/// </summary>
		public abstract Color ContentFrameColor { get; }

		/// <summary>
		/// Definition of top color, for titles of pop-up dialogs.
		/// </summary>
		public abstract Color DialogTitleTopColor { get; }

		/// <summary>
		/// Definition of bottom color, for titles of pop-up dialogs.
		/// </summary>
		public abstract Color DialogTitleBottomColor { get; }

		/// <summary>
		/// Definition of background color, for pop-up dialogs.
		/// </summary>
		public abstract Color DialogBackgroundColor { get; }

		/// <summary>
		/// Definition of frame color, for pop-up dialogs.
		/// </summary>
		public abstract Color DialogFrameColor { get; }

		public abstract Color ExpressionPositiveColor { get; }

		public abstract Color ExpressionNegativeColor { get; }

		/// <summary>
		/// Definition of paint color, revised in the paint color picker. May contain 
		/// variations for different states of controls based on this value.
		/// </summary>
		public abstract Color InputBaseColor { get; }

		/// <summary>
		/// Definition of hover paint color, for use in paint color pickers. May contain 
		/// variations for different hover states of controls based on this value.
		/// </summary>
		public abstract Color InputHoverColor { get; }

		/// <summary>
		/// Definition of lock paint color, for use in paint color pickers. May contain 
		/// variations for different lock states of controls based on this value.
		/// </summary>
		public abstract Color InputLockColor { get; }

		public abstract Color SignatureDarkColor { get; }

		public abstract Color SignatureMediumColor { get; }

		public abstract Color SignatureLightColor { get; }

		public abstract Color SignatureBrightColor { get; }

		public abstract Color AlternateDarkColor { get; }

public abstract Color AlternateMediumColor { get; }

public abstract Color AlternateLightColor { get; }

public abstract Color AlternateBrightColor { get; }

		public abstract Color NeutralDarkColor { get; }

public abstract Color NeutralMediumColor { get; }

public abstract Color NeutralLightColor { get; }

public abstract Color NeutralBrightColor { get; }

		/// <summary>
		/// Each getter returns a new brush, so repeated reads yield distinct instances; only the
		/// one stored by Apply is shared through resources.
		/// </summary>
		public Brush ButtonBaseTopBrush => new SolidColorBrush(ButtonBaseTopColor);
		public Brush ButtonBaseBottomBrush => new SolidColorBrush(ButtonBaseBottomColor);

		public Brush ButtonHoverTopBrush => new SolidColorBrush(ButtonHoverTopColor);
		public Brush ButtonHoverBottomBrush => new SolidColorBrush(ButtonHoverBottomColor);

		public Brush ButtonPushTopBrush => new SolidColorBrush(ButtonPushTopColor);
		public Brush ButtonPushBottomBrush => new SolidColorBrush(ButtonPushBottomColor);

		public Brush ButtonLockTopBrush => new SolidColorBrush(ButtonLockTopColor);
		public Brush ButtonLockBottomBrush => new SolidColorBrush(ButtonLockBottomColor);

		public Brush ButtonTransparentTopBrush => new SolidColorBrush(ButtonTransparentTopColor);
		public Brush ButtonTransparentBottomBrush => new SolidColorBrush(ButtonTransparentBottomColor);

		public Brush ContentLockBrush => new SolidColorBrush(ContentLockColor);
		public Brush ContentWeakBrush => new SolidColorBrush(ContentWeakColor);
		public Brush ContentNormalBrush => new SolidColorBrush(ContentNormalColor);
		public Brush ContentStrongBrush => new SolidColorBrush(ContentStrongColor);
		public Brush ContentInvertedBrush => new SolidColorBrush(ContentInvertedColor);
		public Brush ContentBackgroundBrush => new SolidColorBrush(ContentBackgroundColor);
		public Brush ContentFrameBrush => new SolidColorBrush(ContentFrameColor);

		public Brush DialogTitleTopBrush => new SolidColorBrush(DialogTitleTopColor);
		public Brush DialogTitleBottomBrush => new SolidColorBrush(DialogTitleBottomColor);
		public Brush DialogBackgroundBrush => new SolidColorBrush(DialogBackgroundColor);
		public Brush DialogFrameBrush => new SolidColorBrush(DialogFrameColor);

		public Brush ExpressionPositiveBrush => new SolidColorBrush(ExpressionPositiveColor);
		public Brush ExpressionNegativeBrush => new SolidColorBrush(ExpressionNegativeColor);

		public Brush InputBaseBrush => new SolidColorBrush(InputBaseColor);
		public Brush InputHoverBrush => new SolidColorBrush(InputHoverColor);
		public Brush InputLockBrush => new SolidColorBrush(InputLockColor);

		public Brush SignatureDarkBrush => new SolidColorBrush(SignatureDarkColor);
		public Brush SignatureMediumBrush => new SolidColorBrush(SignatureMediumColor);
		public Brush SignatureLightBrush => new SolidColorBrush(SignatureLightColor);
		public Brush SignatureBrightBrush => new SolidColorBrush(SignatureBrightColor);

		public Brush AlternateDarkBrush => new SolidColorBrush(AlternateDarkColor);

public Brush AlternateMediumBrush => new SolidColorBrush(AlternateMediumColor);

public Brush AlternateLightBrush => new SolidColorBrush(AlternateLightColor);

public Brush AlternateBrightBrush => new SolidColorBrush(AlternateBrightColor);

		public Brush NeutralDarkBrush => new SolidColorBrush(NeutralDarkColor);

public Brush NeutralMediumBrush => new SolidColorBrush(NeutralMediumColor);

public Brush NeutralLightBrush => new SolidColorBrush(NeutralLightColor);

public Brush NeutralBrightBrush => new SolidColorBrush(NeutralBrightColor);

		/// <summary>
		/// Same colors converted to the base color type for code outside WPF.
		/// </summary>
		public Ixbera.Base.Color ButtonBaseTopTint => ButtonBaseTopColor.ToBaseColor();
		public Ixbera.Base.Color ButtonBaseBottomTint => ButtonBaseBottomColor.ToBaseColor();

		public Ixbera.Base.Color ButtonHoverTopTint => ButtonHoverTopColor.ToBaseColor();
		public Ixbera.Base.Color ButtonHoverBottomTint => ButtonHoverBottomColor.ToBaseColor();

		public Ixbera.Base.Color ButtonPushTopTint => ButtonPushTopColor.ToBaseColor();
		public Ixbera.Base.Color ButtonPushBottomTint => ButtonPushBottomColor.ToBaseColor();

		public Ixbera.Base.Color ButtonLockTopTint => ButtonLockTopColor.ToBaseColor();
		public Ixbera.Base.Color ButtonLockBottomTint => ButtonLockBottomColor.ToBaseColor();

		public Ixbera.Base.Color ButtonTransparentTopTint => ButtonTransparentTopColor.ToBaseColor();
		public Ixbera.Base.Color ButtonTransparentBottomTint => ButtonTransparentBottomColor.ToBaseColor();

		public Ixbera.Base.Color ContentLockTint => ContentLockColor.ToBaseColor();
		public Ixbera.Base.Color ContentWeakTint => ContentWeakColor.ToBaseColor();
		public Ixbera.Base.Color ContentNormalTint => ContentNormalColor.ToBaseColor();
		public Ixbera.Base.Color ContentStrongTint => ContentStrongColor.ToBaseColor();
		public Ixbera.Base.Color ContentInvertedTint => ContentInvertedColor.ToBaseColor();
		public Ixbera.Base.Color ContentBackgroundTint => ContentBackgroundColor.ToBaseColor();
		public Ixbera.Base.Color ContentFrameTint => ContentFrameColor.ToBaseColor();

		public Ixbera.Base.Color DialogTitleTopTint => DialogTitleTopColor.ToBaseColor();
		public Ixbera.Base.Color DialogTitleBottomTint => DialogTitleBottomColor.ToBaseColor();
		public Ixbera.Base.Color DialogBackgroundTint => DialogBackgroundColor.ToBaseColor();
		public Ixbera.Base.Color DialogFrameTint => DialogFrameColor.ToBaseColor();

		public Ixbera.Base.Color ExpressionPositiveTint => ExpressionPositiveColor.ToBaseColor();
		public Ixbera.Base.Color ExpressionNegativeTint => ExpressionNegativeColor.ToBaseColor();

		public Ixbera.Base.Color InputBaseTint => InputBaseColor.ToBaseColor();
		public Ixbera.Base.Color InputHoverTint => InputHoverColor.ToBaseColor();
		public Ixbera.Base.Color InputLockTint => InputLockColor.ToBaseColor();

		public Ixbera.Base.Color SignatureDarkTint => SignatureDarkColor.ToBaseColor();
		public Ixbera.Base.Color SignatureMediumTint => SignatureMediumColor.ToBaseColor();
		public Ixbera.Base.Color SignatureLightTint => SignatureLightColor.ToBaseColor();
		public Ixbera.Base.Color SignatureBrightTint => SignatureBrightColor.ToBaseColor();

		public Ixbera.Base.Color AlternateDarkTint => AlternateDarkColor.ToBaseColor();
		public Ixbera.Base.Color AlternateMediumTint => AlternateMediumColor.ToBaseColor();
		public Ixbera.Base.Color AlternateLightTint => AlternateLightColor.ToBaseColor();
		public Ixbera.Base.Color AlternateBrightTint => AlternateBrightColor.ToBaseColor();

		public Ixbera.Base.Color NeutralDarkTint => NeutralDarkColor.ToBaseColor();
		public Ixbera.Base.Color NeutralMediumTint => NeutralMediumColor.ToBaseColor();
		public Ixbera.Base.Color NeutralLightTint => NeutralLightColor.ToBaseColor();
		public Ixbera.Base.Color NeutralBrightTint => NeutralBrightColor.ToBaseColor();

		/// <summary>
		/// Applies shared brush instance to given application, for permanent resource lookup.
		/// </summary>
		private void Apply(Application application)
		{
			application.Resources["ButtonBaseTopColor"] = ButtonBaseTopColor;
			application.Resources["ButtonBaseBottomColor"] = ButtonBaseBottomColor;

			application.Resources["ButtonHoverTopColor"] = ButtonHoverTopColor;
			application.Resources["ButtonHoverBottomColor"] = ButtonHoverBottomColor;

			application.Resources["ButtonPushTopColor"] = ButtonPushTopColor;
			application.Resources["ButtonPushBottomColor"] = ButtonPushBottomColor;

			application.Resources["ButtonLockTopColor"] = ButtonLockTopColor;
			application.Resources["ButtonLockBottomColor"] = ButtonLockBottomColor;

			application.Resources["ButtonTransparentTopColor"] = ButtonTransparentTopColor;
			application.Resources["ButtonTransparentBottomColor"] = ButtonTransparentBottomColor;

			application.Resources["ContentLockColor"] = ContentLockColor;
			application.Resources["ContentWeakColor"] = ContentWeakColor;
			application.Resources["ContentNormalColor"] = ContentNormalColor;
			application.Resources["ContentStrongColor"] = ContentStrongColor;
			application.Resources["ContentInvertedColor"] = ContentInvertedColor;
			application.Resources["ContentBackgroundColor"] = ContentBackgroundColor;
			application.Resources["ContentFrameColor"] = ContentFrameColor;

			application.Resources["DialogTitleTopColor"] = DialogTitleTopColor;
			application.Resources["DialogTitleBottomColor"] = DialogTitleBottomColor;
			application.Resources["DialogBackgroundColor"] = DialogBackgroundColor;

			application.Resources["ExpressionPositiveColor"] = ExpressionPositiveColor;
			application.Resources["ExpressionNegativeColor"] = ExpressionNegativeColor;

			application.Resources["InputBaseColor"] = InputBaseColor;
			application.Resources["InputHoverColor"] = InputHoverColor;
			application.Resources["InputLockColor"] = InputLockColor;

			application.Resources["SignatureDarkColor"] = SignatureDarkColor;
			application.Resources["SignatureMediumColor"] = SignatureMediumColor;
			application.Resources["SignatureLightColor"] = SignatureLightColor;
			application.Resources["SignatureBrightColor"] = SignatureBrightColor;

			application.Resources["AlternateDarkColor"] = AlternateDarkColor;
			application.Resources["AlternateMediumColor"] = AlternateMediumColor;
			application.Resources["AlternateLightColor"] = AlternateLightColor;
			application.Resources["AlternateBrightColor"] = AlternateBrightColor;

			application.Resources["NeutralDarkColor"] = NeutralDarkColor;
			application.Resources["NeutralMediumColor"] = NeutralMediumColor;
			application.Resources["NeutralLightColor"] = NeutralLightColor;
			application.Resources["NeutralBrightColor"] = NeutralBrightColor;

			// Brushes are read once here, so each resource key holds one brush instance shared by
			// every lookup.
			application.Resources["ButtonBaseTopBrush"] = ButtonBaseTopBrush;
			application.Resources["ButtonBaseBottomBrush"] = ButtonBaseBottomBrush;

			application.Resources["ButtonHoverTopBrush"] = ButtonHoverTopBrush;
			application.Resources["ButtonHoverBottomBrush"] = ButtonHoverBottomBrush;

			application.Resources["ButtonPushTopBrush"] = ButtonPushTopBrush;
			application.Resources["ButtonPushBottomBrush"] = ButtonPushBottomBrush;

			application.Resources["ButtonLockTopBrush"] = ButtonLockTopBrush;
			application.Resources["ButtonLockBottomBrush"] = ButtonLockBottomBrush;

			application.Resources["ButtonTransparentTopBrush"] = ButtonTransparentTopBrush;
			application.Resources["ButtonTransparentBottomBrush"] = ButtonTransparentBottomBrush;

			application.Resources["ContentLockBrush"] = ContentLockBrush;
			application.Resources["ContentWeakBrush"] = ContentWeakBrush;
			application.Resources["ContentNormalBrush"] = ContentNormalBrush;
			application.Resources["ContentStrongBrush"] = ContentStrongBrush;
			application.Resources["ContentInvertedBrush"] = ContentInvertedBrush;
			application.Resources["ContentBackgroundBrush"] = ContentBackgroundBrush;
			application.Resources["ContentFrameBrush"] = ContentFrameBrush;

			application.Resources["DialogTitleTopBrush"] = DialogTitleTopBrush;
			application.Resources["DialogTitleBottomBrush"] = DialogTitleBottomBrush;
			application.Resources["DialogBackgroundBrush"] = DialogBackgroundBrush;
			application.Resources["DialogFrameBrush"] = DialogFrameBrush;

			application.Resources["ExpressionPositiveBrush"] = ExpressionPositiveBrush;
			application.Resources["ExpressionNegativeBrush"] = ExpressionNegativeBrush;

			application.Resources["InputBaseBrush"] = InputBaseBrush;
			application.Resources["InputHoverBrush"] = InputHoverBrush;
			application.Resources["InputLockBrush"] = InputLockBrush;

			application.Resources["SignatureDarkBrush"] = SignatureDarkBrush;
			application.Resources["SignatureMediumBrush"] = SignatureMediumBrush;
			application.Resources["SignatureLightBrush"] = SignatureLightBrush;
			application.Resources["SignatureBrightBrush"] = SignatureBrightBrush;

			application.Resources["AlternateDarkBrush"] = AlternateDarkBrush;
			application.Resources["AlternateMediumBrush"] = AlternateMediumBrush;
			application.Resources["AlternateLightBrush"] = AlternateLightBrush;
			application.Resources["AlternateBrightBrush"] = AlternateBrightBrush;

			application.Resources["NeutralDarkBrush"] = NeutralDarkBrush;
			application.Resources["NeutralMediumBrush"] = NeutralMediumBrush;
			application.Resources["NeutralLightBrush"] = NeutralLightBrush;
			application.Resources["NeutralBrightBrush"] = NeutralBrightBrush;
		}

		/// <summary>
		/// Registers a resource dictionary at singleton application, so widgets can use
		/// theme colors in combination with default composition primitives. The dictionary
		/// will share stateless brush instances.
		/// </summary>
		internal static void Load(Theme theme, Application application)
		{
			Current = theme;
			theme.Apply(application);
		}
	}
}
