Shader "Hidden/LanlaBex/ComicBook/CMYKOffsetting"
{
    HLSLINCLUDE
    #include "Packages/com.unity.postprocessing/PostProcessing/Shaders/StdLib.hlsl"
    #include "ComicBook.hlsl"

    float _OffsetIntensity;

    float4 Frag(VaryingsDefault i) : SV_Target
    {
        return CMYKOffset(i.texcoord, _OffsetIntensity);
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
