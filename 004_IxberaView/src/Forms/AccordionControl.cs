/*
 * Declares a lookless control that gets its whole appearance from the default style keyed to its
 * own type.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixbera.View.Forms
{
    public class AccordionControl : Control
    {
        static AccordionControl() => DefaultStyleKeyProperty.OverrideMetadata(typeof(AccordionControl), new FrameworkPropertyMetadata(typeof(AccordionControl)));
    }

}
