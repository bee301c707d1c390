/*
 * A WPF shader effect that recolours whatever it is applied to, using a compiled pixel shader
 * loaded from an assembly resource. The element's rendered image reaches the shader through
 * sampler register 0, and NewColor reaches it through constant register 0. Every instance shares
 * one PixelShader object.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace UI.Effects
{
    public class ColorizeEffect :
        ShaderEffect
    {
        #region pixelShader support
        /// <summary>
        /// Static initializers run in textual order, so this shader is built before the dependency
        /// properties below are registered. It is shared by every instance.
        /// </summary>
        private static readonly PixelShader pixelShader = new PixelShader {
            UriSource = ColorizeEffect.MakePackUri("Resources/Colorizer.cso")
        };
        #endregion

        #region Constructor
        public ColorizeEffect()
        {
            this.PixelShader = pixelShader;
            // Pushing the current values at once gives the shader its defaults, such as a
            // transparent NewColor, before any property is changed.
            this.UpdateShaderValue(InputProperty);
            this.UpdateShaderValue(NewColorProperty);
        }

        public static Uri MakePackUri(string relativeFile)
        {
            // ToString gives the assembly's display name, and the part before the first comma is
            // its short name, so an assembly named UI yields UI. The file is then addressed as a
            // component of that assembly.
            string assemblyShortName = typeof(ColorizeEffect).Assembly.ToString().Split(new char[] { ',' })[0];
            return new Uri("pack://application:,,,/" + assemblyShortName + ";component/" + relativeFile);
        }
        #endregion

        #region Input support
        public static readonly DependencyProperty InputProperty = RegisterPixelShaderSamplerProperty("Input", typeof(ColorizeEffect), 0);
        public Brush Input
        {
            get {
                return (Brush)this.GetValue(InputProperty);
            }
            set {
                this.SetValue(InputProperty, value);
            }
        }
        #endregion

        #region NewColor support
        public static readonly DependencyProperty NewColorProperty = DependencyProperty.Register("NewColor", typeof(Color), typeof(ColorizeEffect), new UIPropertyMetadata(Colors.Transparent, PixelShaderConstantCallback(0)));
        public Color NewColor
        {
            get {
                return (Color)GetValue(NewColorProperty);
            }
            set {
                SetValue(NewColorProperty, value);
            }
        }
        #endregion
    }
}
