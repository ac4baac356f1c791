/*
 * Enumerates vertex and pixel shader types, each in 3_0 and 5_1 variants.
 */
namespace Ixbera.Main.Engine
{
	public enum ShaderType : ulong
	{
		VertexShader_3_0,
		VertexShader_5_1,
		PixelShader_3_0,
		PixelShader_5_1
	}
}
