Shader "Hidden/LanlaBex/ComicBook/HeatVision"
{
    HLSLINCLUDE
    #include "Packages/com.unity.postprocessing/PostProcessing/Shaders/StdLib.hlsl"
    #include "ComicBook.hlsl"

    TEXTURE2D_SAMPLER2D(_CameraDepthNormalsTexture, sampler_CameraDepthNormalsTexture);
    TEXTURE2D_SAMPLER2D(_ForegroundTex, sampler_ForegroundTex);
    TEXTURE2D_SAMPLER2D(_Vizor, sampler_Vizor);
    float4 _ForegroundColor;
    float4 _ForegroundOutlineColor;
    int _ForegroundOutlineThickness;
    float4 _BackgroundColor;
    float4 _BackgroundOutlineColor;
    float _DetailOutlineThickness;
    float _DetailOutlineDepthSensitivity;
    float _DetailOutlineNormalsSensitivity;
    float4 _WaveColor;
    float _WaveDistance;
    float _WaveTrail;
    float _HalftoneResolution;

    static const float2 Neighbours[4] = { float2(-1, 0), float2(1, 0), float2(0, -1), float2(0, 1) };

    // The view-space normal, decoded from the depth-normals texture's stereographic encoding.
    float3 Normal(float2 uv)
    {
        float3 n = float3(SAMPLE_TEXTURE2D(_CameraDepthNormalsTexture, sampler_CameraDepthNormalsTexture, uv).xy * 3.5554 - 1.7777, 1);
        float g = 2 / dot(n, n);
        return float3(g * n.xy, g - 1);
    }

    // 1 where depth (relative to its own) or normals change past their sensitivities within the
    // detail outline's thickness.
    float DetailOutline(float2 uv)
    {
        float2 texel = _DetailOutlineThickness / float2(_Width, _Height);
        float depth = Depth(uv);
        float3 normal = Normal(uv);
        float edge = 0;
        for (int k = 0; k < 4; k++)
        {
            float2 neighbour = uv + Neighbours[k] * texel;
            edge = max(edge, abs(Depth(neighbour) - depth) > _DetailOutlineDepthSensitivity * depth);
            edge = max(edge, distance(Normal(neighbour), normal) > _DetailOutlineNormalsSensitivity);
        }
        return edge;
    }

    float4 Frag(VaryingsDefault i) : SV_Target
    {
        float2 uv = i.texcoord;
        float4 source = SAMPLE_TEXTURE2D(_MainTex, sampler_MainTex, uv);
        float3 heat = SAMPLE_TEXTURE2D(_ForegroundTex, sampler_ForegroundTex, uv).a > 0 ? _ForegroundColor.rgb
            : Coverage(TEXTURE2D_PARAM(_ForegroundTex, sampler_ForegroundTex), uv, _ForegroundOutlineThickness) > 0 ? _ForegroundOutlineColor.rgb
            : lerp(_BackgroundColor.rgb, _BackgroundOutlineColor.rgb, DetailOutline(uv));
        // Halftone shading: darker between the dots, which grow with the image's brightness.
        heat *= lerp(0.5, 1, Halftone(uv, dot(source.rgb, float3(0.2126, 0.7152, 0.0722)), 1, _HalftoneResolution, 0));
        // The wave: a band one metre deep in its colour at its distance, fading into heat vision over
        // the trail behind it; beyond it the original image.
        float behind = _WaveDistance - Depth(uv);
        float3 color = behind < 0 ? source.rgb : lerp(_WaveColor.rgb, heat, saturate((behind - 1) / max(_WaveTrail, 1e-5)));
        float4 vizor = SAMPLE_TEXTURE2D(_Vizor, sampler_Vizor, uv);
        return float4(lerp(color, vizor.rgb, vizor.a), source.a);
    }
    ENDHLSL

    SubShader
    {
        Cull Off ZWrite Off ZTest Always

        Pass
        {
            HLSLPROGRAM
            #pragma vertex VertDefault
            #pragma fragment Frag
            ENDHLSL
        }
    }
}
