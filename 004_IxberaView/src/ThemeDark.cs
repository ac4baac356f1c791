/*
 * Supplies the dark colour set for the Theme base class as fixed ARGB values, and each property
 * builds a new Color on every read. Greys run from dark surfaces to bright content. Purple serves
 * as the signature accent and blue as the alternate accent.
 */
using System.Windows;
using System.Windows.Media;

namespace Ixbera.View
{
    public sealed class ThemeDark
        : Theme
    {
        #region Theme colors

        /// <summary>
        /// Button states come in top/bottom pairs, and in every pair here the bottom colour is
        /// darker than the top.
        /// </summary>
        public override Color ButtonBaseTopColor   => Color.FromArgb(0xFF, 0x70, 0x70, 0x70);
        public override Color ButtonBaseBottomColor   => Color.FromArgb(0xFF, 0x48, 0x48, 0x48);

        /// <summary>
        /// The hover pair equals SignatureBrightColor over SignatureMediumColor, so hovered buttons
        /// take the signature hue.
        /// </summary>
        public override Color ButtonHoverTopColor   => Color.FromArgb(0xFF, 0xA8, 0x88, 0xC8);
        public override Color ButtonHoverBottomColor   => Color.FromArgb(0xFF, 0x68, 0x48, 0x88);

        /// <summary>
        /// Pushed buttons get the brightest pair in this theme, lighter than the base, hover and
        /// lock pairs.
        /// </summary>
        public override Color ButtonPushTopColor   => Color.FromArgb(0xFF, 0xE0, 0xE0, 0xE0);
        public override Color ButtonPushBottomColor   => Color.FromArgb(0xFF, 0xB8, 0xB8, 0xB8);

        public override Color ButtonLockTopColor   => Color.FromArgb(0xFF, 0x68, 0x68, 0x68);
        public override Color ButtonLockBottomColor   => Color.FromArgb(0xFF, 0x40, 0x40, 0x40);

        /// <summary>
        /// Alpha is 0x00 in both, so these colours are fully transparent; their RGB stays in the
        /// purple range of the hover pair.
        /// </summary>
        public override Color ButtonTransparentTopColor   => Color.FromArgb(0x00, 0x80, 0x60, 0xA0);
        public override Color ButtonTransparentBottomColor   => Color.FromArgb(0x00, 0x58, 0x38, 0x78);
        
        /// <summary>
        /// Content greys rise from Lock 0x80 through Weak 0xA8 and Normal 0xE8 to Strong 0xFF,
        /// following the order of the names; Inverted is black.
        /// </summary>
        public override Color ContentLockColor   => Color.FromArgb(0xFF, 0x80, 0x80, 0x80);
        public override Color ContentWeakColor  => Color.FromArgb(0xFF, 0xA8, 0xA8, 0xA8);
        public override Color ContentNormalColor   => Color.FromArgb(0xFF, 0xE8, 0xE8, 0xE8);
        public override Color ContentStrongColor  => Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF);
        public override Color ContentInvertedColor   => Color.FromArgb(0xFF, 0x00, 0x00, 0x00);

        /// <summary>
        /// ContentBackgroundColor equals ButtonBaseBottomColor, and the frame equals
        /// ContentWeakColor.
        /// </summary>
        public override Color ContentBackgroundColor   => Color.FromArgb(0xFF, 0x48, 0x48, 0x48);
        public override Color ContentFrameColor   => Color.FromArgb(0xFF, 0xA8, 0xA8, 0xA8);
     
        /// <summary>
        /// The title pair reuses SignatureLightColor over SignatureMediumColor.
        /// </summary>
        public override Color DialogTitleTopColor   => Color.FromArgb(0xFF, 0x80, 0x60, 0xA0);
        public override Color DialogTitleBottomColor   => Color.FromArgb(0xFF, 0x68, 0x48, 0x88);

        /// <summary>
        /// The upper-case 0XFF literal is read by C# the same as 0xFF.
        /// </summary>
        public override Color DialogBackgroundColor   => Color.FromArgb(0XFF, 0x30, 0x30, 0x30);
        public override Color DialogFrameColor   => Color.FromArgb(0xFF, 0x60, 0x60, 0x60);

        public override Color ExpressionPositiveColor   => Color.FromArgb(0xFF, 0x50, 0xB0, 0x80);
        public override Color ExpressionNegativeColor   => Color.FromArgb(0xFF, 0xD0, 0x38, 0x30);
       
        /// <summary>
        /// Inputs sit darker than the dialog background and lighten slightly on hover; the lock
        /// colour equals ContentBackgroundColor.
        /// </summary>
        public override Color InputBaseColor   => Color.FromArgb(0xFF, 0x20, 0x20, 0x20);
        public override Color InputHoverColor    => Color.FromArgb(0xFF, 0x28, 0x28, 0x28);
        public override Color InputLockColor    => Color.FromArgb(0xFF, 0x48, 0x48, 0x48);

        /// <summary>
        /// Each accent ramp steps by 0x18 per channel from Dark to Medium to Light and then by 0x28
        /// to Bright; for example, signature red goes 0x50, 0x68, 0x80, 0xA8.
        /// </summary>
        public override Color SignatureDarkColor   => Color.FromArgb(0xFF, 0x50, 0x30, 0x70);
        public override Color SignatureMediumColor   => Color.FromArgb(0xFF, 0x68, 0x48, 0x88);
        public override Color SignatureLightColor   => Color.FromArgb(0xFF, 0x80, 0x60, 0xA0);
        public override Color SignatureBrightColor   => Color.FromArgb(0xFF, 0xA8, 0x88, 0xC8);

        public override Color AlternateDarkColor   => Color.FromArgb(0xFF, 0x30, 0x50, 0x90);
        public override Color AlternateMediumColor   => Color.FromArgb(0xFF, 0x48, 0x68, 0xA8);
        public override Color AlternateLightColor   => Color.FromArgb(0xFF, 0x60, 0x80, 0xC0);
        public override Color AlternateBrightColor   => Color.FromArgb(0xFF, 0x88, 0xA8, 0xE8);

        /// <summary>
        /// Neutral greys step by 0x20 twice and then by 0x28, and the last value equals
        /// ButtonPushBottomColor.
        /// </summary>
        public override Color NeutralDarkColor   => Color.FromArgb(0xFF, 0x50, 0x50, 0x50);
        public override Color NeutralMediumColor   => Color.FromArgb(0xFF, 0x70, 0x70, 0x70);
        public override Color NeutralLightColor   => Color.FromArgb(0xFF, 0x90, 0x90, 0x90);
        public override Color NeutralBrightColor   => Color.FromArgb(0xFF, 0xB8, 0xB8, 0xB8);

        #endregion
    }
}
