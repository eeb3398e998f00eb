Shader "Hidden/LanlaBex/ComicBook/MotionBlur"
{
    HLSLINCLUDE
    #include "Packages/com.unity.postprocessing/PostProcessing/Shaders/StdLib.hlsl"
    #include "ComicBook.hlsl"

    TEXTURE2D_SAMPLER2D(_CameraMotionVectorsTexture, sampler_CameraMotionVectorsTexture);
    float _MinMotion;
    float _OffsetIntensity;
    float _OffsetMax;

    // The plates trail along the pixel's motion once its squared length passes _MinMotion.
    float4 Frag(VaryingsDefault i) : SV_Target
    {
        float2 motion = SAMPLE_TEXTURE2D(_CameraMotionVectorsTexture, sampler_CameraMotionVectorsTexture, i.texcoord).xy;
        float squared = dot(motion, motion);
        if (squared <= _MinMotion)
            return CMYKOffset(i.texcoord, 0);
        float2 offset = normalize(motion * float2(_Width, _Height)) * min(sqrt(squared) * _OffsetIntensity, _OffsetMax);
        return CMYKPlates(i.texcoord, offset, offset * 0.5, 0);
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
