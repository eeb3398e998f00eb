Shader "Hidden/LanlaBex/ComicBook/HalftoneBloom"
{
    HLSLINCLUDE
    #include "Packages/com.unity.postprocessing/PostProcessing/Shaders/StdLib.hlsl"
    #include "ComicBook.hlsl"

    TEXTURE2D_SAMPLER2D(_SourceTex, sampler_SourceTex);
    float4 _MainTex_TexelSize;
    float4 _Filter;
    float _Intensity;
    float _SampleScale;
    float _HalftoneDotSize;
    float _HalftoneResolution;
    float _HalftoneRotation;

    // The average of four taps `delta` texels around uv.
    float3 Box(float2 uv, float delta)
    {
        float4 o = _MainTex_TexelSize.xyxy * float2(-delta, delta).xxyy;
        return (SAMPLE_TEXTURE2D(_MainTex, sampler_MainTex, uv + o.xy).rgb + SAMPLE_TEXTURE2D(_MainTex, sampler_MainTex, uv + o.zy).rgb
            + SAMPLE_TEXTURE2D(_MainTex, sampler_MainTex, uv + o.xw).rgb + SAMPLE_TEXTURE2D(_MainTex, sampler_MainTex, uv + o.zw).rgb) * 0.25;
    }

    // Keeps what passes the threshold, eased in over the soft knee: _Filter is (threshold,
    // threshold - knee, 2 knee, 0.25 / knee).
    float3 Prefilter(float3 color)
    {
        float brightness = max(color.r, max(color.g, color.b));
        float soft = clamp(brightness - _Filter.y, 0, _Filter.z);
        return color * max(soft * soft * _Filter.w, brightness - _Filter.x) / max(brightness, 1e-5);
    }

    // The bloom times its intensity, through halftone dots that grow with its brightness.
    float3 HalftoneBloom(float2 uv)
    {
        float3 bloom = Box(uv, 0.5) * _Intensity;
        return bloom * Halftone(uv, max(bloom.r, max(bloom.g, bloom.b)), _HalftoneDotSize, _HalftoneResolution, _HalftoneRotation);
    }

    float4 FragPrefilter(VaryingsDefault i) : SV_Target { return float4(Prefilter(Box(i.texcoord, 1)), 1); }
    float4 FragDown(VaryingsDefault i) : SV_Target { return float4(Box(i.texcoord, 1), 1); }
    // Added onto the level drawn into; _SampleScale spreads the taps, 16 putting them a texel apart.
    float4 FragUp(VaryingsDefault i) : SV_Target { return float4(Box(i.texcoord, _SampleScale / 16), 1); }
    float4 FragDebug(VaryingsDefault i) : SV_Target { return float4(HalftoneBloom(i.texcoord), 1); }

    float4 FragApply(VaryingsDefault i) : SV_Target
    {
        float4 source = SAMPLE_TEXTURE2D(_SourceTex, sampler_SourceTex, i.texcoord);
        return float4(source.rgb + HalftoneBloom(i.texcoord), source.a);
    }
    ENDHLSL

    SubShader
    {
        Cull Off ZWrite Off ZTest Always

        Pass
        {
            HLSLPROGRAM
            #pragma vertex VertDefault
            #pragma fragment FragPrefilter
            ENDHLSL
        }

        Pass
        {
            HLSLPROGRAM
            #pragma vertex VertDefault
            #pragma fragment FragDown
            ENDHLSL
        }

        Pass
        {
            Blend One One
            HLSLPROGRAM
            #pragma vertex VertDefault
            #pragma fragment FragUp
            ENDHLSL
        }

        Pass
        {
            HLSLPROGRAM
            #pragma vertex VertDefault
            #pragma fragment FragApply
            ENDHLSL
        }

        Pass
        {
            HLSLPROGRAM
            #pragma vertex VertDefault
            #pragma fragment FragDebug
            ENDHLSL
        }
    }
}
