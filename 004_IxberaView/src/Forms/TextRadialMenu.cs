/*
 * Templated control with a bindable Text dependency property that defaults to an empty string. The
 * static constructor registers that property and points the default style key at this type, so its
 * theme template applies.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Ixbera.View.Forms
{
    public class TextRadialMenu : Control
    {
        #region Properties
        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public static readonly DependencyProperty TextProperty;
        #endregion

        #region Dimensions
        /// <summary>
        /// These are constants, so every instance shares them and they cannot be styled or bound.
        /// </summary>
        public const double WidthRatio = 0.6;
        public const double HeightRatio = 0.4;
        #endregion 

        static TextRadialMenu()
        {
            TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextRadialMenu), new PropertyMetadata(String.Empty));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TextRadialMenu), new FrameworkPropertyMetadata(typeof(TextRadialMenu)));
        }
    }
}
