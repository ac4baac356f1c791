// Second pass of the glass effect: a pass-through that returns the input image.
sampler2D Input : register(s0);
float Height : register(c0);
float Opacity : register(c1);
float Brightness : register(c2);

float4 Main(float2 uv : TEXCOORD) : COLOR
{
    return tex2D(Input, uv);
}
