/*
 * WPF controls for the editor view, plus a shader effect whose pixel shader is compiled when it is
 * constructed. Most controls only point their default style key at their own type, so their look
 * comes entirely from a style keyed by that type. The rest read binding interfaces from their
 * DataContext. They wire command actions when the context changes, push keyboard focus into
 * IFeature.Focused, turn mouse-wheel notches into Increase or Decrease steps, or copy a value to
 * the clipboard. Behaviour therefore depends on what the DataContext implements, and a context of
 * any other type makes these handlers do nothing.
 */
namespace Ixbera.View
{
    using Ixbera;
    using Ixbera.Base;
    using Ixbera.Base.Binding;
    using Ixbera.Interop;
    using Ixbera.Main;
    using Ixbera.Main.Binding;
    using System;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Effects;
    using System.Windows.Input;
    using Engine = Ixbera.Main.Engine;
    using BaseBinding = Ixbera.Base.Binding;

    /// <summary>
    /// Shader effect whose sampler and three scalar inputs go to fixed pixel shader registers:
    /// Input to sampler 0, and Height, Opacity and Brightness to constants 0, 1 and 2.
    /// </summary>
    public class GlassEffectSecondPass : ShaderEffect
    {
        /// <summary>
        /// Sampler register 0 with bilinear filtering, so the input is smoothly interpolated when
        /// sampled between pixels.
        /// </summary>
        public static readonly DependencyProperty InputProperty = RegisterPixelShaderSamplerProperty("Input", typeof(GlassEffectSecondPass), 0, SamplingMode.Bilinear);
        /// <summary>
        /// PixelShaderConstantCallback(0) copies every change of this value into constant register
        /// 0; the HLSL must read Height from that register.
        /// </summary>
        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register("Height", typeof(double), typeof(GlassEffectSecondPass), new UIPropertyMetadata(0.0, PixelShaderConstantCallback(0)));
        public static readonly DependencyProperty OpacityProperty = DependencyProperty.Register("Opacity", typeof(double), typeof(GlassEffectSecondPass), new UIPropertyMetadata(0.0, PixelShaderConstantCallback(1)));
        public static readonly DependencyProperty BrightnessProperty = DependencyProperty.Register("Brightness", typeof(double), typeof(GlassEffectSecondPass), new UIPropertyMetadata(0.0, PixelShaderConstantCallback(2)));

        public GlassEffectSecondPass()
        {
            // Each instance compiles its own shader at construction, so creating many instances
            // repeats the compile.
            Ixbera.Interop.Engine.Shader shader = new Ixbera.Interop.Engine.Shader();

            // The three embedded sources are joined into one string, includes first, so the effect
            // source that follows can use what they declare.
            string dithering = AssemblyResources.ReadTextFile(@"Ixbera.View.Effects\Dithering.inc.hlsl");
            string gaussianKernel = AssemblyResources.ReadTextFile(@"Ixbera.View.Effects\GaussianKernel.inc.hlsl");
            string effect = AssemblyResources.ReadTextFile(@"Ixbera.View.Effects\GlassEffectSecondPass.hlsl");

            // Compiles the joined source as pixel shader model 3.0 with entry point "Main"; the
            // result is exposed as a native pointer (Data) and a byte count (DataSize).
            shader.CompileFromString(Engine.ShaderType.PixelShader_3_0, "GlassEffectSecondPass", "Main", dithering + gaussianKernel + effect);
            // PixelShader only loads from a stream, so the native bytecode is copied into a
            // managed array and wrapped in a MemoryStream; DataSize is cast to int for
            // Marshal.Copy.
            byte[] data = new byte[shader.DataSize];
            Marshal.Copy(shader.Data, data, 0, (int)shader.DataSize);

            PixelShader pixelShader = new PixelShader();
            using (MemoryStream stream = new MemoryStream(data))
            {
                pixelShader.SetStreamSource(stream);
                this.PixelShader = pixelShader;
                // The constant callbacks fire only when a value changes, so these calls push the
                // current values into the registers after the shader is assigned.
                this.UpdateShaderValue(InputProperty);
                this.UpdateShaderValue(HeightProperty);
                this.UpdateShaderValue(OpacityProperty);
                this.UpdateShaderValue(BrightnessProperty);
            }
        }

        public Brush Input
        {
            get { return (Brush)this.GetValue(InputProperty); }
            set { this.SetValue(InputProperty, value); }
        }

        public double Height
        {
            get { return (double)this.GetValue(HeightProperty); }
            set { this.SetValue(HeightProperty, value); }
        }

        public double Opacity
        {
            get { return (double)this.GetValue(OpacityProperty); }
            set { this.SetValue(OpacityProperty, value); }
        }

        public double Brightness
        {
            get { return (double)this.GetValue(BrightnessProperty); }
            set { this.SetValue(BrightnessProperty, value); }
        }
    }

    /// <summary>
    /// A lookless control: overriding DefaultStyleKey makes WPF look up a style keyed by this type,
    /// and without such a style it has no template.
    /// </summary>
    public class ControlUserEntity : Control
    {
        static ControlUserEntity() => DefaultStyleKeyProperty.OverrideMetadata(typeof(Ixbera.View.ControlUserEntity), new FrameworkPropertyMetadata(typeof(Ixbera.View.ControlUserEntity)));
    }

    public class EditBoxColor : Control
    {
        static EditBoxColor() => DefaultStyleKeyProperty.OverrideMetadata(typeof(Ixbera.View.EditBoxColor), new FrameworkPropertyMetadata(typeof(Ixbera.View.EditBoxColor)));
    }

    public class EditBoxMatrix2x2 : Control
    {
        static EditBoxMatrix2x2() => DefaultStyleKeyProperty.OverrideMetadata(typeof(Ixbera.View.EditBoxMatrix2x2), new FrameworkPropertyMetadata(typeof(Ixbera.View.EditBoxMatrix2x2)));
    }

    public class EditBoxMatrix3x3 : Control
    {
        static EditBoxMatrix3x3() => DefaultStyleKeyProperty.OverrideMetadata(typeof(Ixbera.View.EditBoxMatrix3x3), new FrameworkPropertyMetadata(typeof(Ixbera.View.EditBoxMatrix3x3)));
    }

    public class EditBoxMatrix4x4 : Control
    {
        static EditBoxMatrix4x4() => DefaultStyleKeyProperty.OverrideMetadata(typeof(Ixbera.View.EditBoxMatrix4x4), new FrameworkPropertyMetadata(typeof(Ixbera.View.EditBoxMatrix4x4)));
    }

    public class EditBoxQuaternion : Control
    {
        static EditBoxQuaternion() => DefaultStyleKeyProperty.OverrideMetadata(typeof(Ixbera.View.EditBoxQuaternion), new FrameworkPropertyMetadata(typeof(Ixbera.View.EditBoxQuaternion)));

        /// <summary>
        /// Subscribes to DataContext changes so the quaternion property's editor command can be
        /// wired whenever a new property is bound.
        /// </summary>
        public EditBoxQuaternion() => this.DataContextChanged += new DependencyPropertyChangedEventHandler(this.HandleDataContextChanged);

        private void HandleDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Points the bound property's ShowEditorCommand at a closure over that property; each
            // invocation builds a new QuaternionEditor and shows its context panel. A context of
            // any other type leaves all commands untouched.
            if (this.DataContext is IPropertyQuaternion property)
            {
                property.ShowEditorCommand.Action = () =>
                {
                    QuaternionEditor dialog = new QuaternionEditor(property);
                    dialog.ShowContextPanel();
                };
            }
        }
    }

    public class EditBoxScalar : Control
    {
        /// <summary>
        /// Steps the scalar once per wheel event, whatever the size of Delta: +120 or +240 each
        /// call Increase once, and a negative Delta calls Decrease once.
        /// </summary>
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            // Acts only when the property is editable and focus is inside this control, so merely
            // hovering over the box does not change values.
            if (this.DataContext is IPropertyScalar property && property.Editable && this.IsKeyboardFocusWithin)
            {
                if (e.Delta > 0) property.Increase();
                else if (e.Delta < 0) property.Decrease();
                // Marking the event handled, even for a zero Delta, stops it bubbling to an
                // enclosing scroll viewer.
                e.Handled = true;
            }
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            // GotKeyboardFocus bubbles, so this also runs when an element inside the template
            // takes focus, keeping Focused true while the user edits.
            if (this.DataContext is IFeature feature) feature.Focused = true;
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            // Lost focus is raised before the new element's got focus, so moving between two inner
            // elements briefly clears Focused and then sets it again.
            if (this.DataContext is IFeature feature) feature.Focused = false;
        }

        static EditBoxScalar() => DefaultStyleKeyProperty.OverrideMetadata(typeof(Ixbera.View.EditBoxScalar), new FrameworkPropertyMetadata(typeof(Ixbera.View.EditBoxScalar)));
    }

    public class EditBoxString : Control
    {
        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            // Same focus mirroring as the scalar box: any focus entering this control or its
            // template sets Focused on the bound feature.
            if (this.DataContext is IFeature feature) feature.Focused = true;
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            if (this.DataContext is IFeature feature) feature.Focused = false;
        }

        static EditBoxString() => DefaultStyleKeyProperty.OverrideMetadata(typeof(Ixbera.View.EditBoxString), new FrameworkPropertyMetadata(typeof(Ixbera.View.EditBoxString)));
    }

    public class EditBoxVector2 : Control
    {
        static EditBoxVector2() => DefaultStyleKeyProperty.OverrideMetadata(typeof(Ixbera.View.EditBoxVector2), new FrameworkPropertyMetadata(typeof(Ixbera.View.EditBoxVector2)));
    }

    public class EditBoxVector3 : Control
    {
        static EditBoxVector3() => DefaultStyleKeyProperty.OverrideMetadata(typeof(Ixbera.View.EditBoxVector3), new FrameworkPropertyMetadata(typeof(Ixbera.View.EditBoxVector3)));
    }

    public class EditBoxVector4 : Control
    {
        static EditBoxVector4() => DefaultStyleKeyProperty.OverrideMetadata(typeof(Ixbera.View.EditBoxVector4), new FrameworkPropertyMetadata(typeof(Ixbera.View.EditBoxVector4)));
    }

    public class ItemsPanelUserEntity : Control
    {
        static ItemsPanelUserEntity() => DefaultStyleKeyProperty.OverrideMetadata(typeof(ItemsPanelUserEntity), new FrameworkPropertyMetadata(typeof(ItemsPanelUserEntity)));
    }

    public class LinkBoxUserEntity : Control
    {
        static LinkBoxUserEntity() => DefaultStyleKeyProperty.OverrideMetadata(typeof(Ixbera.View.LinkBoxUserEntity), new FrameworkPropertyMetadata(typeof(Ixbera.View.LinkBoxUserEntity)));

        public LinkBoxUserEntity()
        {
            // Built once per instance; its Action reads DataContext only when invoked, so it
            // follows context changes without being rewired.
            this.NavigateCommand = new BaseBinding.Command
            {
                Caption = "Navigate",
                Description = "Shows this entity in the inspector panel.",
                Glyph = GlyphType.EntityLink,
                Action = Navigate
            };
        }

        /// <summary>
        /// Does nothing unless the context is an entity property whose Value is an IEntity, so an
        /// empty link simply ignores Navigate.
        /// </summary>
        public void Navigate()
        {
            if (this.DataContext is IPropertyEntity property && property.Value is IEntity entity)
                Main.Application.Instance.UserInterface.ShowEntityDialog(entity);
        }

        public BaseBinding.ICommand NavigateCommand
        {
            get;
        }
    }

    public class PanelAlignedBox : Control
    {
        public enum InfoType { MinMax, CenterSize, All }
        
        /// <summary>
        /// Registered in the static constructor, before the style key override. It defaults to
        /// MinMax, AffectsRender redraws on change, and Inherits lets the value set on an ancestor
        /// flow down to descendants.
        /// </summary>
        public static readonly DependencyProperty InfoProperty;

        static PanelAlignedBox()
        {
            InfoProperty = DependencyProperty.Register(nameof(Info), typeof(InfoType), typeof(PanelAlignedBox), new FrameworkPropertyMetadata(InfoType.MinMax, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Ixbera.View.PanelAlignedBox), new FrameworkPropertyMetadata(typeof(Ixbera.View.PanelAlignedBox)));
        }

        public InfoType Info
        {
            get { return (InfoType)this.GetValue(InfoProperty); }
            set { this.SetValue(InfoProperty, value); }
        }
    }
    
    public class RibbonBar : Control
    {
        static RibbonBar() => DefaultStyleKeyProperty.OverrideMetadata(typeof(Ixbera.View.RibbonBar), new FrameworkPropertyMetadata(typeof(Ixbera.View.RibbonBar)));
    }

    public class SpinBoxEnumeration : Control
    {
        static SpinBoxEnumeration() => DefaultStyleKeyProperty.OverrideMetadata(typeof(Ixbera.View.SpinBoxEnumeration), new FrameworkPropertyMetadata(typeof(Ixbera.View.SpinBoxEnumeration)));
    }

    public class ToggleBoxLogical : Control
    {
        static ToggleBoxLogical() => DefaultStyleKeyProperty.OverrideMetadata(typeof(Ixbera.View.ToggleBoxLogical), new FrameworkPropertyMetadata(typeof(Ixbera.View.ToggleBoxLogical)));
    }

    public class ToggleBoxSmall : Control
    {
        static ToggleBoxSmall() => DefaultStyleKeyProperty.OverrideMetadata(typeof(ToggleBoxSmall), new FrameworkPropertyMetadata(typeof(ToggleBoxSmall)));
    }

    public class ViewBoxColor : Control
    {
        static ViewBoxColor() => DefaultStyleKeyProperty.OverrideMetadata(typeof(ViewBoxColor), new FrameworkPropertyMetadata(typeof(ViewBoxColor)));
    }

    public class ViewBoxLogo : Control
    {
        static ViewBoxLogo() => DefaultStyleKeyProperty.OverrideMetadata(typeof(ViewBoxLogo), new FrameworkPropertyMetadata(typeof(ViewBoxLogo)));
    }

    public class ViewBoxTexture : Control
    {
        static ViewBoxTexture() => DefaultStyleKeyProperty.OverrideMetadata(typeof(ViewBoxTexture), new FrameworkPropertyMetadata(typeof(ViewBoxTexture)));
    }

    public class ViewBoxUniqueId : Control
    {
        /// <summary>
        /// Wires the unique-id property's EditCommand on every DataContext change.
        /// </summary>
        public ViewBoxUniqueId() => this.DataContextChanged += new DependencyPropertyChangedEventHandler(this.HandleDataContextChanged);

        static ViewBoxUniqueId() => DefaultStyleKeyProperty.OverrideMetadata(typeof(Ixbera.View.ViewBoxUniqueId), new FrameworkPropertyMetadata(typeof(Ixbera.View.ViewBoxUniqueId)));

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            // Copies the canonical text form of the bound id to the clipboard; other contexts are
            // ignored.
            if (this.DataContext is IPropertyUniqueId property) Clipboard.SetText(property.Value.ToCanonicalFormat());
        }

        private void OpenEditor()
        {
            // Editable is checked when the command runs, not when it is wired, so a property that
            // becomes read-only stops opening the dialog.
            if (this.DataContext is IPropertyUniqueId property && property.Editable)
                new DialogEnterUniqueId(string.Empty, this.DataContext as IPropertyUniqueId).Open();
        }

        private void HandleDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Clearing the old property's action first stops a property that is no longer bound
            // from opening a dialog for this control.
            if (e.OldValue is IPropertyUniqueId propertyOld)
                propertyOld.EditCommand.Action = null;

            if (e.NewValue is IPropertyUniqueId propertyNew)
                propertyNew.EditCommand.Action = OpenEditor;
        }
    }
}
