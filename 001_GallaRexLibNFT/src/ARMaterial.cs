/*
 * Uploads raw camera-frame pixels into a texture bound to a material, remembering the last frame's
 * width, height and pixel format. When any of these changes, the old texture and material are
 * destroyed and new ones are made with the shader that matches the format. Otherwise the existing
 * texture is reused, only its pixels are reloaded, and the same Material reference is returned.
 */
using System;
using UnityEngine;

namespace GallaRex.LibNFT
{
    public class ARMaterial
    {
        private Material ARMat;
        private PixelFormat format;
        private Texture2D texture;
        private Vector2Int imageSize = new Vector2Int(0, 0);

        public Material UpdateByImage(IntPtr imageData, Frame frame)
        {
            // Becomes true when size and format match the previous frame, meaning the existing
            // texture and material are reused.
            bool remake = false;
            
            if (frame.Width() != imageSize.x || frame.Height() != imageSize.y || frame.Format() != format)
            {
                Dispose();
                imageSize.x = frame.Width();
                imageSize.y = frame.Height();
                format = frame.Format();
            }
            else
            {
                remake = true;
            }
            
            switch (format)
            {
                case PixelFormat.PIX_FMT_RGBA8:
                    if (!remake)
                    {
                        texture = new Texture2D(imageSize.x, imageSize.y, TextureFormat.RGBA32, false);
                        ARMat = new Material(ARShader.RGB);
                        ARMat.SetTexture("_MainTex", texture);
                    }
                    // Four bytes per pixel, so a 1280x720 frame loads 3,686,400 bytes from
                    // imageData.
                    texture.LoadRawTextureData(new IntPtr(imageData.ToInt64()), imageSize.x * imageSize.y * 4);
                    texture.Apply();
                    break;
                case PixelFormat.PIX_FMT_BGRA8:
                    if (!remake)
                    {
                        // BGRA frames use the same RGBA32 texture layout as RGBA; only the shader
                        // differs.
                        texture = new Texture2D(imageSize.x, imageSize.y, TextureFormat.RGBA32, false);
                        ARMat = new Material(ARShader.BGR);
                        ARMat.SetTexture("_MainTex", texture);
                    }
                    texture.LoadRawTextureData(new IntPtr(imageData.ToInt64()), imageSize.x * imageSize.y * 4);
                    texture.Apply();
                    break;
                // An unknown format loads no pixels and returns whatever ARMat currently holds.
                case PixelFormat.PIX_FMT_UNK:
                    break;
            }
            return ARMat;
        }

        public void Dispose() {
            if (ARMat != null)
            {
                UnityEngine.Object.Destroy(ARMat);
            }
            if (texture != null)
            {
                UnityEngine.Object.Destroy(texture);
            }
        }
    }
}
