// Stand-in for Unity's rendering types (Camera, Mesh, MeshFilter, MeshRenderer, Material, Shader,
// Texture2D, RenderTexture, CommandBuffer) and the GUI layout options. The renderer itself is not
// rebuilt: these hold what the scripts set, and nothing is drawn.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2 }
    public enum RenderingPath { Forward = 1 }
    public enum TextureFormat { RGBA32 = 4 }
    public enum ScaleMode { ScaleToFit = 2 }

    public class UnityException : Exception { public UnityException(string message) : base(message) { } }

    public class Camera : Component
    {
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        /// <summary>Pixel width over pixel height of the camera's part of the screen.</summary>
        public float aspect => Screen.width * rect.width / (Screen.height * rect.height);
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public Matrix4x4 projectionMatrix { get; set; } = Matrix4x4.identity;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; }
        public float depth { get; set; }
        public RenderingPath renderingPath { get; set; }
        public void AddCommandBuffer(CameraEvent evt, CommandBuffer buffer) { }
        public void RemoveCommandBuffer(CameraEvent evt, CommandBuffer buffer) { }
        public void RemoveAllCommandBuffers() { }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; }
        public int[] triangles { get; set; }
        public Vector2[] uv { get; set; }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public class MeshRenderer : Component
    {
        public Material material { get; set; }
        /// <summary>
        /// Reads and writes the same field as material. In Unity, reading material gives the
        /// renderer its own copy of the shared material, so the two can differ.
        /// </summary>
        public Material sharedMaterial { get => material; set => material = value; }
    }

    public class Shader : Object
    {
        static readonly List<string> ids = new List<string>();

        /// <summary>Every name is found: the shaders themselves live in the project's .shader files.</summary>
        public static Shader Find(string name) => new Shader { name = name };

        public static int PropertyToID(string name)
        {
            if (!ids.Contains(name))
                ids.Add(name);
            return ids.IndexOf(name);
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        public Shader shader { get; set; }
        public Material(Shader shader) { this.shader = shader; }
        public Texture mainTexture { get => textures.GetValueOrDefault("_MainTex"); set => SetTexture("_MainTex", value); }
        public void SetTexture(string name, Texture value) => textures[name] = value;
        /// <summary>
        /// The matrix is dropped, whereas a Unity material keeps it.
        /// </summary>
        public void SetMatrix(int nameID, Matrix4x4 value) { }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        byte[] data;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

        /// <summary>Reads width and height from a PNG or JPEG header (pixels are not decoded); false for other bytes.</summary>
        public bool LoadImage(byte[] bytes)
        {
            // The pixel data is left as it was, so GetRawTextureData does not return the loaded
            // image as it would in Unity.
            if (bytes.Length >= 24 && bytes[0] == 0x89 && bytes[1] == 'P' && bytes[2] == 'N' && bytes[3] == 'G')
            {
                width = bytes[16] << 24 | bytes[17] << 16 | bytes[18] << 8 | bytes[19];
                height = bytes[20] << 24 | bytes[21] << 16 | bytes[22] << 8 | bytes[23];
                return true;
            }
            for (int i = 2; bytes.Length > 9 && bytes[0] == 0xFF && bytes[1] == 0xD8 && i + 8 < bytes.Length && bytes[i] == 0xFF; i += 2 + (bytes[i + 2] << 8 | bytes[i + 3]))
            {
                int marker = bytes[i + 1];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    height = bytes[i + 5] << 8 | bytes[i + 6];
                    width = bytes[i + 7] << 8 | bytes[i + 8];
                    return true;
                }
            }
            return false;
        }

        /// <summary>Like Unity, refuses a size smaller than the texture's width * height * 4 bytes.</summary>
        public void LoadRawTextureData(IntPtr source, int size)
        {
            if (size < width * height * 4)
                throw new UnityException("LoadRawTextureData: not enough data provided (will result in overread).");
            data = new byte[size];
            Marshal.Copy(source, data, 0, data.Length);
        }

        /// <summary>
        /// Null until LoadRawTextureData is called, whereas Unity gives a buffer sized for the
        /// texture.
        /// </summary>
        public byte[] GetRawTextureData() => data;
        public void Apply() { }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public class GUILayoutOption { }

    public static class GUILayout
    {
        /// <summary>
        /// The width is ignored; the option carries nothing.
        /// </summary>
        public static GUILayoutOption Width(float width) => new GUILayoutOption();
        public static GUILayoutOption Height(float height) => new GUILayoutOption();
    }
}

namespace UnityEngine.Rendering
{
    public enum CameraEvent { BeforeForwardOpaque = 0 }
    public enum BuiltinRenderTextureType { CurrentActive = 1 }

    public class CommandBuffer : IDisposable
    {
        public void Blit(Texture source, BuiltinRenderTextureType dest, Material mat) { }
        public void Blit(BuiltinRenderTextureType source, Texture dest) { }
        public void Dispose() { }
    }
}
