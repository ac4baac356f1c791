using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;

namespace Ixbera.View
{
    /// <summary>
    /// Control to solve A2 layout problem. Presentation coordinates are in A2 space, 
    /// so they don't cover an even 16:9 rectangle (e.g. 1920x1080). For controls
    /// usually meant to stretch over the black bars of that real 16:9 shape, need 
    /// to cover an X-uniform shape originating from x = [0..1920] space, but enlarged for y = 
    /// [0..1080 more]. And because they cannot access screen metrics, they're often 
    /// positioned as if the black bar would corrupt the layout - or they just cover 
    /// an area never actually seen by a user. This decorator scales control content 
    /// wrapped into it, to ensure uniform arrangement relative to full presentation space.
    /// </summary>
    public class ScalingDecorator : Decorator
    {
        public ScalingDecorator()
        {
            // Scaling is computed on Loaded, when the element is in the visual tree; it is
            // recomputed on each load but not when screen metrics change later.
            this.Loaded += (s, e) =>
            {
                // The presentation source is obtained but not used in the scaling below.
                var source = PresentationSource.FromVisual(this);

                var machineWidth = SystemParameters.PrimaryScreenWidth;
                var machineHeight = SystemParameters.PrimaryScreenHeight;
                var machineAspect = machineWidth / machineHeight;

                var presentationWidth = 1920.0;
                var presentationHeight = 1080.0;
                var presentationAspect = presentationWidth / presentationHeight;

                // Width factor from the 1920 presentation width to the primary screen, for example
                // 3840 / 1920 = 2.0.
                var presentationScaling = machineWidth / presentationWidth;

                // Equal to machineWidth / 1920 after cancelling the aspect term, so content scales
                // uniformly by the width factor on both axes; on 1920x1200 both factors are 1.0.
                var a2Scaling = machineHeight * machineAspect / (presentationHeight * presentationAspect);

                // Scaling needed for backing store calculation

                var layoutScaling = new ScaleTransform(presentationScaling, a2Scaling);
                // Freezing makes the transform immutable and cheaper to share; CanFreeze guards
                // against a transform that cannot be frozen.
                if (layoutScaling.CanFreeze) layoutScaling.Freeze();
                // A layout transform, unlike a render transform, takes part in measure and
                // arrange, so surrounding layout sees the scaled size.
                this.LayoutTransform = layoutScaling;
            };
        }
    }
}
