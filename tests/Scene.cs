using System;
using System.IO;
using GallaRex.LibNFT;
using UnityEditor;
using UnityEngine;
using Xunit;

// The engine stand-in keeps its scene in static state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GallaRex.LibNFT.Tests
{
    /// <summary>
    /// Each test starts from an empty scene on the editor platform, with the configuration asset made
    /// by the project's own menu item, and its own data folder.
    /// </summary>
    public abstract class SceneTest : IDisposable
    {
        protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "libnft-tests", Guid.NewGuid().ToString("N"));
        protected readonly LibNFTConfiguration configuration;

        protected SceneTest()
        {
            EditorApplication.isPlaying = false;
            foreach (var go in UnityEngine.Object.FindObjectsOfType<GameObject>(true))
                UnityEngine.Object.Destroy(go);
            Application.platform = RuntimePlatform.WindowsEditor;
            Application.dataPath = dataPath;
            Application.persistentDataPath = Path.Combine(dataPath, "persistent");
            Screen.orientation = ScreenOrientation.LandscapeLeft;
            UnityEngine.Debug.logged.Clear();
            android.app.Activity.granted.Clear();
            android.app.Activity.answer = "OnPermissionGranted";
            EditorApplication.ExecuteMenuItem("Window/LibNFT/Configuration");
            configuration = Utils.SingletonScriptableObject<LibNFTConfiguration>.Instance;
            configuration.WorldCenterMode = Utils.WorldCenterMode.Target;
            configuration.SimultaneousNum = 1;
        }

        public void Dispose()
        {
            EditorApplication.isPlaying = false;
            Application.platform = RuntimePlatform.WindowsEditor;
            if (Directory.Exists(dataPath))
                Directory.Delete(dataPath, true);
        }

        /// <summary>Clicks GameObject/LibNFT/item and gives the object it selects.</summary>
        protected static GameObject Menu(string item)
        {
            EditorApplication.ExecuteMenuItem("GameObject/LibNFT/" + item);
            return Selection.activeGameObject;
        }

        /// <summary>A Target2D and a TargetCylinder for the images named (null: none), then ARCamera and
        /// ARSession: the targets start first, and hide, before the session looks for them.</summary>
        protected ARSession ArScene(string image2D, string imageCylinder)
        {
            if (image2D != null)
                Menu("Target2D").GetComponent<Target2D>().targetName = image2D;
            if (imageCylinder != null)
                Menu("TargetCylinder").GetComponent<TargetCylinder>().targetName = imageCylinder;
            Menu("ARCamera");
            return Menu("ARSession").GetComponent<ARSession>();
        }

        /// <summary>Writes a blank PNG's header (all that is read of it) of the given size.</summary>
        protected string WritePng(string folder, string name, int width, int height)
        {
            Directory.CreateDirectory(folder);
            var bytes = new byte[33];
            new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R' }.CopyTo(bytes, 0);
            BitConverter.GetBytes(System.Buffers.Binary.BinaryPrimitives.ReverseEndianness(width)).CopyTo(bytes, 16);
            BitConverter.GetBytes(System.Buffers.Binary.BinaryPrimitives.ReverseEndianness(height)).CopyTo(bytes, 20);
            File.WriteAllBytes(Path.Combine(folder, name), bytes);
            return Path.Combine(folder, name);
        }
    }
}
