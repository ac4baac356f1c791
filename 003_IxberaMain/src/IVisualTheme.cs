using Ixbera.Base;

namespace Ixbera.Main
{
    /// <summary>
    /// Represents a visual theme.
    /// </summary>
    public interface IVisualTheme
    {
        /// <summary>
        /// Gets the top tint color of the base state of a button.
        /// </summary>
        Color ButtonBaseTopTint { get; }

        /// <summary>
        /// Gets the bottom tint color of the base state of a button.
        /// </summary>
        Color ButtonBaseBottomTint { get; }

        /// <summary>
        /// Gets the top tint color of the hover state of a button.
        /// </summary>
        Color ButtonHoverTopTint { get; }

        /// <summary>
        /// Gets the bottom tint color of the hover state of a button.
        /// </summary>
        Color ButtonHoverBottomTint { get; }

        /// <summary>
        /// Gets the top tint color of the clicked state of a button.
        /// </summary>
        Color ButtonPushTopTint { get; }

        /// <summary>
        /// Gets the bottom tint color of the clicked state of a button.
        /// </summary>
        Color ButtonPushBottomTint { get; }

        /// <summary>
        /// Gets the top tint color of the locked state of a button.
        /// </summary>
        Color ButtonLockTopTint { get; }

        /// <summary>
        /// Gets the bottom tint color of the locked state of a button.
        /// </summary>
        Color ButtonLockBottomTint { get; }

        /// <summary>
        /// Gets the top tint color of the transparent state of a button.
        /// </summary>
        Color ButtonTransparentTopTint { get; }

        /// <summary>
        /// Gets the bottom tint color of the transparent state of a button.
        /// </summary>
        Color ButtonTransparentBottomTint { get; }

        /// <summary>
        /// Gets the tint color of the encasing frame of a lock symbol.
        /// </summary>
        Color ContentLockTint { get; }

        /// <summary>
        /// Gets the tint color of a weak content object.
        /// </summary>
        Color ContentWeakTint { get; }

        /// <summary>
        /// Gets the tint color of a normal content object.
        /// </summary>
        Color ContentNormalTint { get; }

        /// <summary>
        /// Gets the tint color of a strong content object.
        /// </summary>
        Color ContentStrongTint { get; }

        /// <summary>
        /// Gets the tint color of a inverted content object.
        /// </summary>
        Color ContentInvertedTint { get; }

        /// <summary>
        /// Gets the tint color of a background frames of a content object.
        /// </summary>
        Color ContentBackgroundTint { get; }

        /// <summary>
        /// Gets the tint color of a frames of a content object.
        /// </summary>
        Color ContentFrameTint { get; }

        /// <summary>
        /// Gets the tint color of the title bar top in a dialog.
        /// </summary>
        Color DialogTitleTopTint { get; }

        /// <summary>
        /// Gets the tint color of the title bar bottom in a dialog.
        /// </summary>
        Color DialogTitleBottomTint { get; }

        /// <summary>
        /// Gets the tint color of the dialog background.
        /// </summary>
        Color DialogBackgroundTint { get; }

        /// <summary>
        /// Gets the tint color of positiv expression values.
        /// </summary>
        Color ExpressionPositiveTint { get; }

        /// <summary>
        /// Gets the tint color of negative expression values.
        /// </summary>
        Color ExpressionNegativeTint { get; }

        /// <summary>
        /// Gets the tint color of a base input object.
        /// </summary>
        Color InputBaseTint { get; }

        /// <summary>
        /// Gets the tint color of the hover state of an input object.
        /// </summary>
        Color InputHoverTint { get; }

        /// <summary>
        /// Gets the tint color of the lock state of an input object.
        /// </summary>
        Color InputLockTint { get; }

        /// <summary>
        /// Gets the signature dark color.
        /// </summary>
        Color SignatureDarkTint { get; }

        /// <summary>
        /// Gets the signature medium color.
        /// </summary>
        Color SignatureMediumTint { get; }

        /// <summary>
        /// Gets the signature light color.
        /// </summary>
        Color SignatureLightTint { get; }

        /// <summary>
        /// Gets the signature bright color.
        /// </summary>
        Color SignatureBrightTint { get; }

        /// <summary>
        /// Gets the alternating dark color.
        /// </summary>
        Color AlternateDarkTint { get; }

        /// <summary>
        /// Gets the alternating medium color.
        /// </summary>
        Color AlternateMediumTint { get; }

        /// <summary>
        /// Gets the alternating light color.
        /// </summary>
        Color AlternateLightTint { get; }

        /// <summary>
        /// Gets the alternating bright color.
        /// </summary>
        Color AlternateBrightTint { get; }

        /// <summary>
        /// Gets the neutral dark color.
        /// </summary>
        Color NeutralDarkTint { get; }

        /// <summary>
        /// Gets the neutral medium color.
        /// </summary>
        Color NeutralMediumTint { get; }

        /// <summary>
        /// Gets the neutral light color.
        /// </summary>
        Color NeutralLightTint { get; }

        /// <summary>
        /// Gets the neutral bright color.
        /// </summary>
        Color NeutralBrightTint { get; }
    }
}
