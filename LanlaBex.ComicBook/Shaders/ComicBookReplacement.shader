// Replacement shader for the foreground that Hand Drawn and Heat Vision read: an object is drawn,
// in its colour with full coverage in alpha, only where its own shader's SubShader carries the tag
// "ComicBookReplacement" = "Foreground"; every other object is left out.
Shader "Hidden/ComicBookReplacement"
{
    Properties
    {
        _MainTex ("Texture", 2D) = "white" {}
        _Color ("Color", Color) = (1, 1, 1, 1)
    }

    SubShader
    {
        Tags { "ComicBookReplacement" = "Foreground" }

        Pass
        {
            CGPROGRAM
            #pragma vertex Vert
            #pragma fragment Frag
            #include "UnityCG.cginc"

            sampler2D _MainTex;
            float4 _MainTex_ST;
            float4 _Color;

            struct Varyings
            {
                float4 position : SV_POSITION;
                float2 uv : TEXCOORD0;
            };

            Varyings Vert(appdata_base v)
            {
                Varyings o;
                o.position = UnityObjectToClipPos(v.vertex);
                o.uv = TRANSFORM_TEX(v.texcoord, _MainTex);
                return o;
            }

            float4 Frag(Varyings i) : SV_Target
            {
                return float4(tex2D(_MainTex, i.uv).rgb * _Color.rgb, 1);
            }
            ENDCG
        }
    }
}
