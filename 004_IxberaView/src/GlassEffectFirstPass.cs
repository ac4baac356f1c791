/*
 * Builds a WPF pixel-shader effect whose bytecode is compiled at run time rather than loaded
 * precompiled. The constructor reads two HLSL sources from assembly resources and joins them. It
 * compiles them through the interop engine for pixel shader model 3.0, copies the native bytecode
 * into a managed array and hands it to a PixelShader. Three dependency properties feed the shader:
 * Input is sampler register 0, Width is constant register 0 and Opacity is constant register 1.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Ixbera.Base;

namespace Ixbera.View
{
    public class GlassEffectFirstPass
        : ShaderEffect
    {
        #region Properties

        public static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(GlassEffectFirstPass), 0, SamplingMode.Bilinear);
        /// <summary>
        /// Width and Opacity both default to 0.0, and their callbacks copy each change into the
        /// constant register numbered in the call.
        /// </summary>
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width", typeof(Double), typeof(GlassEffectFirstPass), new UIPropertyMetadata(0.0, ShaderEffect.PixelShaderConstantCallback(0)));
        public static readonly DependencyProperty OpacityProperty = DependencyProperty.Register("Opacity", typeof(Double), typeof(GlassEffectFirstPass), new UIPropertyMetadata(0.0, ShaderEffect.PixelShaderConstantCallback(1)));

        public Brush Input
        {
            get => (Brush)GetValue(InputProperty);
            set => SetValue(InputProperty, value);
        }

        public Double Width
        {
            get => (Double)GetValue(WidthProperty);
            set => SetValue(WidthProperty, value);
        }

        public Double Opacity
        {
            get => (Double)GetValue(OpacityProperty);
            set => SetValue(OpacityProperty, value);
        }

        #endregion
        #region Lifecycle
        
        public GlassEffectFirstPass()
        {
            Ixbera.Interop.Engine.Shader shader = new Ixbera.Interop.Engine.Shader();

            String sourceCode1 = AssemblyResources.ReadTextFile(@"Ixbera.View.Effects\GaussianKernel.inc.hlsl");
            // The kernel source is concatenated first, so its text comes before the effect source
            // in the single string that gets compiled.
            String sourceCode2 = AssemblyResources.ReadTextFile(@"Ixbera.View.Effects\GlassEffectFirstPass.hlsl");
            
            shader.CompileFromString(Main.Engine.ShaderType.PixelShader_3_0, "GlassEffectFirstPass", "Main", sourceCode1 + sourceCode2);

            Byte[] shaderData = new Byte[shader.DataSize];

            // DataSize is narrowed to Int32 for Marshal.Copy, which copies the bytes from the
            // native Data pointer into shaderData.
            Marshal.Copy(shader.Data, shaderData, 0, (Int32) shader.DataSize);

            PixelShader pixelShader = new PixelShader();

            using (MemoryStream stream = new MemoryStream(shaderData))
            {
                pixelShader.SetStreamSource(stream);

                this.PixelShader = pixelShader;

                // The constant callbacks fire only when a value changes, so these calls push the
                // current values, including the 0.0 defaults, to the shader now that it is
                // assigned.
                this.UpdateShaderValue(InputProperty);
                this.UpdateShaderValue(WidthProperty);
                this.UpdateShaderValue(OpacityProperty);
            }
        }

        #endregion
    }
}
