// Pieces that the comic book shaders share: the depth, the CMYK offset, the halftone dot and the
// coverage of a foreground's outline. Included after the post-processing stack's StdLib.hlsl.
#ifndef COMIC_BOOK_INCLUDED
#define COMIC_BOOK_INCLUDED

TEXTURE2D_SAMPLER2D(_MainTex, sampler_MainTex);
float _Width;
float _Height;
TEXTURE2D_SAMPLER2D(_CameraDepthTexture, sampler_CameraDepthTexture);

// The camera's linear depth at uv, in metres.
float Depth(float2 uv)
{
    return LinearEyeDepth(SAMPLE_DEPTH_TEXTURE(_CameraDepthTexture, sampler_CameraDepthTexture, uv));
}

// The image with its cyan, magenta and yellow plates moved by the given offsets in pixels: a plate
// only absorbs its own channel, so each channel is read where its plate lies.
float4 CMYKPlates(float2 uv, float2 cyan, float2 magenta, float2 yellow)
{
    float2 pixel = 1 / float2(_Width, _Height);
    float4 color = SAMPLE_TEXTURE2D(_MainTex, sampler_MainTex, uv);
    color.r = SAMPLE_TEXTURE2D(_MainTex, sampler_MainTex, uv - cyan * pixel).r;
    color.g = SAMPLE_TEXTURE2D(_MainTex, sampler_MainTex, uv - magenta * pixel).g;
    color.b = SAMPLE_TEXTURE2D(_MainTex, sampler_MainTex, uv - yellow * pixel).b;
    return color;
}

// The plates moved `offset` pixels in three directions.
float4 CMYKOffset(float2 uv, float offset)
{
    return CMYKPlates(uv, offset * float2(-0.866, 0.5), offset * float2(0.866, 0.5), float2(0, -offset));
}

// 1 inside the halftone dot at `uv`, 0 outside: `resolution` dots across the screen's height, on a
// grid turned by `rotation` degrees, each dot's area growing with `value` up to `size`.
float Halftone(float2 uv, float value, float size, float resolution, float rotation)
{
    float s, c;
    sincos(radians(rotation + 45), s, c);
    float2 cell = frac(mul(float2x2(c, -s, s, c), uv * float2(_Width / _Height, 1)) * resolution) - 0.5;
    return step(length(cell), sqrt(saturate(value)) * size * 0.7071);
}

// The most coverage (alpha) of `tex` within `thickness` pixels of `uv`.
float Coverage(TEXTURE2D_ARGS(tex, samplerTex), float2 uv, int thickness)
{
    float coverage = 0;
    for (int x = -thickness; x <= thickness; x++)
        for (int y = -thickness; y <= thickness; y++)
            coverage = max(coverage, SAMPLE_TEXTURE2D(tex, samplerTex, uv + float2(x / _Width, y / _Height)).a);
    return coverage;
}

#endif
