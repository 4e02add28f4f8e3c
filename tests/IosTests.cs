/*
 * Runs the scene as an iPhone player, with the constructor setting the platform for every test.
 * The tracking test places its image under dataPath/Raw, where iOS keeps streaming assets, and
 * plays one step. It then checks that the target is active and that the background material uses
 * the LibNFT/bgr shader with BGRA bytes. The orientation tests set Screen.orientation and read
 * either Utils.GetScreenRotation or the scale that SetPose gives the background plane.
 */
using System;
using System.Linq;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

namespace GallaRex.LibNFT.Tests
{
    /// <summary>The session on iOS, through NativeAPI_IOS (lib__Internal.so), and the orientation rules.</summary>
    public class IosTests : SceneTest
    {
        public IosTests()
        {
            Application.platform = RuntimePlatform.IPhonePlayer;
        }

        [Fact]
        public void SessionTracksThroughTheIosLibraryAndDrawsBgraFramesWithTheBgrShader()
        {
            WritePng(dataPath + "/Raw/LibNFT/ImageTargets", "poster.png", 800, 600);
            ArScene("poster.png", null);
            EditorApplication.isPlaying = true;
            EditorApplication.Step();
            Assert.True(Object.FindObjectOfType<Target2D>().gameObject.activeSelf);
            // The background plane is expected as the camera's first child.
            var material = Object.FindObjectOfType<Camera>().transform.GetChild(0).GetComponent<MeshRenderer>().material;
            Assert.Equal("LibNFT/bgr", material.shader.name);
            // BGRA: index 0, y 0, x 3, 255
            Assert.Equal(new byte[] { 0, 0, 3, 255 }, ((Texture2D)material.mainTexture).GetRawTextureData()[12..16]);
        }

        [Theory]
        [InlineData(ScreenOrientation.Portrait, 270)]
        [InlineData(ScreenOrientation.LandscapeLeft, 0)]
        public void ScreenRotationComesFromTheOrientation(ScreenOrientation orientation, int rotation)
        {
            Screen.orientation = orientation;
            Assert.Equal(rotation, Utils.GetScreenRotation());
        }

        [Fact]
        public void BackgroundPlaneScalesByOrientation()
        {
            // the inverse transpose of a GL perspective: columns of lengths 1/2 and 1/4, far plane 100
            var projection = new Matrix4x4 { m00 = 2, m11 = 4, m22 = -101f / 99f, m23 = -200f / 99f, m32 = -1 };
            var matrix = projection.inverse.transpose;
            var parent = new GameObject("camera").transform;
            var plane = new BackgroundVideoPlane();
            plane.CreateMesh(parent);
            Screen.orientation = ScreenOrientation.Portrait;
            plane.SetPose(matrix);
            var portrait = parent.GetChild(0).localScale;
            Screen.orientation = ScreenOrientation.LandscapeLeft;
            plane.SetPose(matrix);
            var landscape = parent.GetChild(0).localScale;
            // Values are rounded to three places to absorb float error. Portrait and landscape
            // swap the x and z scales between 12.5 and 25.
            Assert.Equal(new[] { 12.5, 12.5, 25 }, new[] { portrait.x, portrait.y, portrait.z }.Select(v => Math.Round(v, 3)));
            Assert.Equal(new[] { 25, 12.5, 12.5 }, new[] { landscape.x, landscape.y, landscape.z }.Select(v => Math.Round(v, 3)));
        }
    }
}
