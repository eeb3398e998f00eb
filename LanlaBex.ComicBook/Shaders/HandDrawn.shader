Shader "Hidden/LanlaBex/ComicBook/HandDrawn"
{
    HLSLINCLUDE
    #include "Packages/com.unity.postprocessing/PostProcessing/Shaders/StdLib.hlsl"
    #include "ComicBook.hlsl"

    TEXTURE2D_SAMPLER2D(_Background, sampler_Background);
    int _OutlineThickness;
    float4 _OutlineColor;

    // From the foreground: its colour where it covers, the outline colour within the outline's
    // thickness of it, transparent elsewhere.
    float4 FragOutline(VaryingsDefault i) : SV_Target
    {
        float4 foreground = SAMPLE_TEXTURE2D(_MainTex, sampler_MainTex, i.texcoord);
        float outline = Coverage(TEXTURE2D_PARAM(_MainTex, sampler_MainTex), i.texcoord, _OutlineThickness);
        return foreground.a > 0 ? foreground : float4(_OutlineColor.rgb, outline);
    }

    // The outlined foreground over the background.
    float4 FragComposite(VaryingsDefault i) : SV_Target
    {
        float4 drawn = SAMPLE_TEXTURE2D(_MainTex, sampler_MainTex, i.texcoord);
        float3 background = SAMPLE_TEXTURE2D(_Background, sampler_Background, i.texcoord).rgb;
        return float4(lerp(background, drawn.rgb, drawn.a), 1);
    }
    ENDHLSL

    SubShader
    {
        Cull Off ZWrite Off ZTest Always

        Pass
        {
            HLSLPROGRAM
            #pragma vertex VertDefault
            #pragma fragment FragOutline
            ENDHLSL
        }

        Pass
        {
            HLSLPROGRAM
            #pragma vertex VertDefault
            #pragma fragment FragComposite
            ENDHLSL
        }
    }
}
