// Draws the camera image (_MainTex) with red and blue swapped, for BGRA8 frames, unlit. ARShader finds it with
// Shader.Find("LibNFT/bgr"); a Resources folder keeps it in the build.
Shader "LibNFT/bgr"
{
    Properties
    {
        _MainTex ("Camera image", 2D) = "white" {}
    }
    SubShader
    {
        Tags { "RenderType"="Opaque" }
        Pass
        {
            CGPROGRAM
            #pragma vertex vert
            #pragma fragment frag
            #include "UnityCG.cginc"

            sampler2D _MainTex;
            float4 _MainTex_ST;

            struct v2f
            {
                float4 pos : SV_POSITION;
                float2 uv : TEXCOORD0;
            };

            v2f vert (appdata_base v)
            {
                v2f o;
                o.pos = UnityObjectToClipPos(v.vertex);
                o.uv = TRANSFORM_TEX(v.texcoord, _MainTex);
                return o;
            }

            fixed4 frag (v2f i) : SV_Target
            {
                return tex2D(_MainTex, i.uv).bgra;
            }
            ENDCG
        }
    }
}
