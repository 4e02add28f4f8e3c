/*
 * Holds the shaders ARMaterial picks per pixel format, looked up by name once.
 */
using UnityEngine;

namespace GallaRex.LibNFT {
    public class ARShader
    {
        public static Shader RGB = Shader.Find("LibNFT/rgb");
        public static Shader BGR = Shader.Find("LibNFT/bgr");
    }
}
