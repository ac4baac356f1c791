/*
 * Supplies the light colour set for the Theme base class and overrides the same members as
 * ThemeDark. The two accent hues swap roles here: blue is the signature and purple the alternate.
 * Each takes the Dark, Medium and Light values that ThemeDark gives the other hue. Content greys
 * are reversed, so dark content sits on light surfaces.
 */
using System.Windows;
using System.Windows.Media;

namespace Ixbera.View
{
    public sealed class ThemeLight
        : Theme
    {
        #region Theme colors
        
        public override Color ButtonBaseTopColor   => Color.FromArgb(0xFF, 0x90, 0x90, 0x90);
        public override Color ButtonBaseBottomColor   => Color.FromArgb(0xFF, 0x68, 0x68, 0x68);

        /// <summary>
        /// The hover pair is blue, in line with this theme's signature hue, although neither value
        /// appears in the signature ramp.
        /// </summary>
        public override Color ButtonHoverTopColor   => Color.FromArgb(0xFF, 0x78, 0x98, 0xD8);
        public override Color ButtonHoverBottomColor   => Color.FromArgb(0xFF, 0x50, 0x70, 0xB0);

        /// <summary>
        /// Pushed buttons are darker than base ones, which is the reverse of ThemeDark, where the
        /// push pair is the brightest.
        /// </summary>
        public override Color ButtonPushTopColor   => Color.FromArgb(0xFF, 0x58, 0x58, 0x58);
        public override Color ButtonPushBottomColor   => Color.FromArgb(0xFF, 0x30, 0x30, 0x30);

        /// <summary>
        /// Both lock values are the same grey, so a locked button shows no gradient.
        /// </summary>
        public override Color ButtonLockTopColor   => Color.FromArgb(0xFF, 0x30, 0x30, 0x30);
        public override Color ButtonLockBottomColor =>   Color.FromArgb(0xFF, 0x30, 0x30, 0x30);

        /// <summary>
        /// Alpha 0x00 makes both colours fully transparent; their RGB stays in the blue range.
        /// </summary>
        public override Color ButtonTransparentTopColor   => Color.FromArgb(0x00, 0x60, 0x80, 0xC0);
        public override Color ButtonTransparentBottomColor   => Color.FromArgb(0x00, 0x38, 0x58, 0x98);
        
        /// <summary>
        /// Content greys fall from Lock 0x40 to Strong 0x10, so here a darker value carries the
        /// stronger name; Inverted is white.
        /// </summary>
        public override Color ContentLockColor   => Color.FromArgb(0xFF, 0x40, 0x40, 0x40);
        public override Color ContentWeakColor  => Color.FromArgb(0xFF, 0x30, 0x30, 0x30);
        public override Color ContentNormalColor   => Color.FromArgb(0xFF, 0x28, 0x28, 0x28);
        public override Color ContentStrongColor  => Color.FromArgb(0xFF, 0x10, 0x10, 0x10);
        public override Color ContentInvertedColor   => Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF);

        /// <summary>
        /// The background grey 0x90 equals NeutralLightColor, and the frame equals ContentWeakColor
        /// and both lock button colours.
        /// </summary>
        public override Color ContentBackgroundColor   => Color.FromArgb(0xFF, 0x90, 0x90, 0x90);
        public override Color ContentFrameColor   => Color.FromArgb(0xFF, 0x30, 0x30, 0x30);
     
        public override Color DialogTitleTopColor   => Color.FromArgb(0xFF, 0x60, 0x80, 0xC0);
        public override Color DialogTitleBottomColor   => Color.FromArgb(0xFF, 0x48, 0x68, 0xA8);

        /// <summary>
        /// The dialog background is lighter than the content background, 0xB0 against 0x90, while
        /// the frame keeps the same 0x60 grey as ThemeDark.
        /// </summary>
        public override Color DialogBackgroundColor   => Color.FromArgb(0xFF, 0xB0, 0xB0, 0xB0);
        public override Color DialogFrameColor   => Color.FromArgb(0xFF, 0x60, 0x60, 0x60);
        
        /// <summary>
        /// These are close to ThemeDark's green and red but are not the same values.
        /// </summary>
        public override Color ExpressionPositiveColor   => Color.FromArgb(0xFF, 0x4E, 0xA1, 0x7E);
        public override Color ExpressionNegativeColor   => Color.FromArgb(0xFF, 0xCD, 0x4C, 0x32);

        /// <summary>
        /// Inputs are white and turn light grey (0xE8) on hover, so the near-black text (0x28)
        /// stays readable.
        /// </summary>
        public override Color InputBaseColor   => Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF);
        public override Color InputHoverColor   => Color.FromArgb(0xFF, 0xE8, 0xE8, 0xE8);
        /// <summary>
        /// Locked inputs turn to the same dark grey as ContentWeakColor and the lock button pair.
        /// </summary>
        public override Color InputLockColor   => Color.FromArgb(0xFF, 0x30, 0x30, 0x30);
        
        public override Color SignatureDarkColor   => Color.FromArgb(0xFF, 0x30, 0x50, 0x90);
        public override Color SignatureMediumColor   => Color.FromArgb(0xFF, 0x48, 0x68, 0xA8);
        public override Color SignatureLightColor  => Color.FromArgb(0xFF, 0x60, 0x80, 0xC0);
        /// <summary>
        /// In both accent ramps of this theme Bright repeats Light, so each ramp has only three
        /// distinct values.
        /// </summary>
        public override Color SignatureBrightColor   => Color.FromArgb(0xFF, 0x60, 0x80, 0xC0);

        public override Color AlternateDarkColor   => Color.FromArgb(0xFF, 0x50, 0x30, 0x70);
        public override Color AlternateMediumColor   => Color.FromArgb(0xFF, 0x68, 0x48, 0x88);
        public override Color AlternateLightColor   => Color.FromArgb(0xFF, 0x80, 0x60, 0xA0);
        public override Color AlternateBrightColor   => Color.FromArgb(0xFF, 0x80, 0x60, 0xA0);

        public override Color NeutralDarkColor   => Color.FromArgb(0xFF, 0x50, 0x50, 0x50);
        public override Color NeutralMediumColor   => Color.FromArgb(0xFF, 0x70, 0x70, 0x70);
        public override Color NeutralLightColor   => Color.FromArgb(0xFF, 0x90, 0x90, 0x90);
        /// <summary>
        /// NeutralBrightColor likewise repeats NeutralLightColor, and the first three neutral greys
        /// match ThemeDark's.
        /// </summary>
        public override Color NeutralBrightColor   => Color.FromArgb(0xFF, 0x90, 0x90, 0x90);

        #endregion
    }
}
