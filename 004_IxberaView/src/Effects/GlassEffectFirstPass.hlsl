// First pass of the glass effect: a pass-through that returns the input image.
sampler2D Input : register(s0);
float Width : register(c0);
float Opacity : register(c1);

float4 Main(float2 uv : TEXCOORD) : COLOR
{
    return tex2D(Input, uv);
}
