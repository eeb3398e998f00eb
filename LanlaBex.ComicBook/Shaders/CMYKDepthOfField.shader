Shader "Hidden/LanlaBex/ComicBook/CMYKDepthOfField"
{
    HLSLINCLUDE
    #include "Packages/com.unity.postprocessing/PostProcessing/Shaders/StdLib.hlsl"
    #include "ComicBook.hlsl"

    float _FocusDistance;
    float _FocusArea;
    float _OffsetIntensity;
    float _OffsetMax;

    // Sharp within _FocusArea of _FocusDistance; outside it the offset grows with the distance.
    float4 Frag(VaryingsDefault i) : SV_Target
    {
        float outside = max(abs(Depth(i.texcoord) - _FocusDistance) - _FocusArea, 0);
        return CMYKOffset(i.texcoord, min(outside * _OffsetIntensity, _OffsetMax));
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
