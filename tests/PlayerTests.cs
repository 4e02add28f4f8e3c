/*
 * Runs the whole play-mode session through editor menu items and frame steps. Each test builds
 * targets, ARCamera and ARSession with ArScene, adjusts components or the shared configuration
 * before Play, and then reads the resulting scene. Settings must change before Play, because Play
 * enters play mode and advances the frames in which the session starts and tracks.
 */
using System;
using System.IO;
using System.Linq;
using UnityEditor;
using UnityEngine;
using Xunit;

namespace GallaRex.LibNFT.Tests
{
    /// <summary>The session in play mode, on the editor platform, through the nft stand-in.</summary>
    public class PlayerTests : SceneTest
    {
        /// <summary>
        /// Target images are written into these folders for Target2D and TargetCylinder to find.
        /// </summary>
        string ImageTargets => Application.streamingAssetsPath + "/LibNFT/ImageTargets";
        string CylinderTargets => Application.streamingAssetsPath + "/LibNFT/CylinderTargets";

        /// <summary>
        /// Single fails the test when the scene holds no object of the type or more than one.
        /// Inactive objects are counted too, so hidden targets are still found.
        /// </summary>
        static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>(true).Single();

        static void Play(int frames)
        {
            EditorApplication.isPlaying = true;
            for (int i = 0; i < frames; i++)
                EditorApplication.Step();
        }

        [Fact]
        public void SessionOpensTheCameraAsARCameraSaysAndLoadsEveryTarget()
        {
            WritePng(ImageTargets, "poster.png", 800, 600);
            WritePng(CylinderTargets, "label.png", 1000, 400);
            var session = ArScene("poster.png", "label.png");
            // This is set before Play so the session opens the camera at this size instead of the
            // 1280 by 720 seen where no size is set.
            Find<ARCamera>().cameraSize = new Vector2Int(640, 480);
            configuration.SimultaneousNum = 2;
            Play(1);
            Assert.Contains("Start LibNFT", UnityEngine.Debug.logged);
            Assert.Equal(new[] { 640, 480 }, session.device.Size().data);
            // The configuration's SimultaneousNum reaches the tracker.
            Assert.Equal(2, session.tracker.SimultaneousNum());
            // both loaded, hidden by their Start, then shown by the first frame's tracking
            Assert.True(Find<Target2D>().gameObject.activeSelf);
            Assert.True(Find<TargetCylinder>().gameObject.activeSelf);
        }

        [Fact]
        public void FrameUploadsTheImageSetsTheProjectionAndPosesTheBackground()
        {
            ArScene(null, null);
            var camera = Find<Camera>();
            Play(2);
            // The background plane is the first child of the scene camera.
            var background = camera.transform.GetChild(0);
            var material = background.GetComponent<MeshRenderer>().material;
            var texture = (Texture2D)material.mainTexture;
            Assert.Equal("LibNFT/rgb", material.shader.name);
            // No cameraSize was set here, so the texture takes 1280 by 720.
            Assert.Equal((1280, 720), (texture.width, texture.height));
            // the second frame (index 1) in RGBA: x, y, index, 255
            Assert.Equal(new byte[] { 5, 0, 1, 255 }, texture.GetRawTextureData().Skip(5 * 4).Take(4).ToArray());
            // focal length = width: 2f/w across, 2f/h up; 16:9 camera on a 16:9 screen
            Assert.Equal(2f, camera.projectionMatrix.m00, 4);
            // 2 × 1280 ÷ 720 ≈ 3.556.
            Assert.Equal(2f * 1280 / 720, camera.projectionMatrix.m11, 4);
            Assert.Equal(-1f, camera.projectionMatrix.m32);
            // the plane sits at half the far plane and grows with that distance
            Assert.Equal(500f, background.localPosition.z, 0);
            // 250 is 500 divided by m00 = 2.
            Assert.Equal(250f, background.localScale.x, 0);
        }

        [Fact]
        public void TrackedTarget2DIsShownAndPlacedInTargetMode()
        {
            WritePng(ImageTargets, "poster.png", 800, 600);
            ArScene("poster.png", null);
            var target = Find<Target2D>();
            var content = new GameObject("content");
            content.transform.SetParent(target.transform);
            Play(1);
            Assert.True(target.gameObject.activeSelf);
            Assert.True(content.activeSelf);
            // the stand-in's pose translates by (0.1, 0.2, -2): doubled, z mirrored
            Assert.Equal(new Vector3(0.2f, 0.4f, 4f), target.transform.localPosition);
            // In target mode the camera stays at the origin and only the target moves.
            Assert.Equal(Vector3.zero, Find<ARCamera>().transform.position);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void CameraModeMovesTheCameraInsteadOfTheTarget(bool cylinder)
        {
            WritePng(cylinder ? CylinderTargets : ImageTargets, "poster.png", 800, 600);
            ArScene(cylinder ? null : "poster.png", cylinder ? "poster.png" : null);
            configuration.WorldCenterMode = Utils.WorldCenterMode.Camera;
            Play(1);
            // Only one target exists, so TargetController finds whichever kind this case made.
            var target = Find<TargetController>();
            Assert.True(target.gameObject.activeSelf);
            // The roles swap from target mode: the target stays at the origin and the camera takes
            // the pose.
            Assert.Equal(Vector3.zero, target.transform.localPosition);
            Assert.NotEqual(Vector3.zero, Find<ARCamera>().transform.localPosition);
        }

        [Fact]
        public void TrackedCylinderIsPlaced()
        {
            WritePng(CylinderTargets, "label.png", 1000, 400);
            ArScene(null, "label.png");
            Play(1);
            var target = Find<TargetCylinder>();
            Assert.True(target.gameObject.activeSelf);
            // The cylinder gets the same position as the 2D target from the same pose.
            Assert.Equal(new Vector3(0.2f, 0.4f, 4f), target.transform.localPosition);
        }

        [Fact]
        public void TargetWhoseImageIsMissingStaysHidden()
        {
            WritePng(ImageTargets, "poster.png", 800, 600);
            // Only poster.png is written, so the target named missing.png is never loaded.
            ArScene("missing.png", null);
            Play(3);
            // Three frames of play still leave it inactive.
            Assert.False(Find<Target2D>().gameObject.activeSelf);
        }

        [Fact]
        public void UnknownCameraLogsAndTheSessionStaysIdle()
        {
            var session = ArScene(null, null);
            // Index 5 opens no camera, so the session logs and disposes the device.
            Find<ARCamera>().cameraIndex = (DeviceType)5;
            Play(2);
            Assert.Contains("Camera device not found", UnityEngine.Debug.logged);
            Assert.Throws<ObjectDisposedException>(() => session.device.Size());
            // With no camera no frame is uploaded, so the background material still has no texture
            // after two frames.
            Assert.Null(Find<Camera>().transform.GetChild(0).GetComponent<MeshRenderer>().material.mainTexture);
        }

        [Fact]
        public void DisablingTheSessionStopsIt()
        {
            var session = ArScene(null, null);
            Play(1);
            // Deactivating the object stops the session at once, before any further frame, and
            // disposes the tracker.
            session.gameObject.SetActive(false);
            Assert.Contains("Stop LibNFT", UnityEngine.Debug.logged);
            Assert.Throws<ObjectDisposedException>(() => session.tracker.Start());
            // A step after stopping must still run without error.
            EditorApplication.Step();
        }
    }
}
