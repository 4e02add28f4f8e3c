/*
 * Checks the Utils extension methods: conversion between Unity and NFT matrix and vector types,
 * element-wise matrix arithmetic, and applying and extracting a TRS matrix on a Transform. It also
 * checks the target folder for each platform and image loading, which rely on the data folder and
 * platform that SceneTest sets up.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace GallaRex.LibNFT.Tests
{
    public class UtilsTests : SceneTest
    {
        [Fact]
        public void MatrixAndVectorsRoundTripThroughTheNFTTypes()
        {
            // The Matrix4x4 constructor takes columns, so m01 is 5, and the NFT data read row by
            // row starts 1, 5, 9, 13.
            var m = new Matrix4x4(new Vector4(1, 2, 3, 4), new Vector4(5, 6, 7, 8), new Vector4(9, 10, 11, 12), new Vector4(13, 14, 15, 16));
            var nft = m.ToNFTMatrix44f();
            // row by row
            Assert.Equal(new float[] { 1, 5, 9, 13, 2, 6, 10, 14, 3, 7, 11, 15, 4, 8, 12, 16 }, nft.data);
            Assert.Equal(m, nft.ToUnityMatrix4x4());
            Assert.Equal(new[] { 3, 4 }, new Vector2Int(3, 4).ToNFTVector2i().data);
            Assert.Equal(new Vector3(1, 2, 3), new Vector3(1, 2, 3).ToNFTVector3f().ToUnityVector3());
        }

        [Fact]
        public void MatrixArithmeticIsElementWise()
        {
            var a = Matrix4x4.TRS(new Vector3(1, 2, 3), Quaternion.Euler(10, 20, 30), new Vector3(1, 2, 3));
            // Identity times 2 gives 2 on the diagonal and 0 elsewhere.
            var b = Matrix4x4.identity.MultiplyByNumber(2);
            var sum = a.Add(b);
            Assert.Equal(a.m00 + 2, sum.m00);
            // b has no translation, so a's translation column comes through unchanged.
            Assert.Equal(a.m03, sum.m03);
            // Subtracting b undoes the sum.
            Assert.Equal(a.m21, sum.Subtract(b).m21);
            Assert.Equal(2f, b.m33);
            Assert.Equal(0f, b.m01);
        }

        [Fact]
        public void TRSAppliedToATransformComesBack()
        {
            var rotation = Quaternion.Euler(10, 20, 30);
            var m = Matrix4x4.TRS(new Vector3(1, 2, 3), rotation, new Vector3(2, 3, 4));
            var t = new GameObject("t").transform;
            t.ApplyLocalTRS(m);
            Assert.Equal(new Vector3(1, 2, 3), t.localPosition);
            Assert.Equal(new Vector3(2, 3, 4), t.localScale);
            // q and −q are the same rotation, so the absolute dot product of the two quaternions
            // is compared with 1.
            Assert.Equal(1f, System.Math.Abs(t.localRotation.x * rotation.x + t.localRotation.y * rotation.y + t.localRotation.z * rotation.z + t.localRotation.w * rotation.w), 5);
            float[] expected = m.ToNFTMatrix44f().data, back = t.ExtractLocalTRS().ToNFTMatrix44f().data;
            for (int i = 0; i < 16; i++)
                Assert.Equal(expected[i], back[i], 4);
        }

        [Theory]
        [InlineData(RuntimePlatform.WindowsEditor, "{data}/StreamingAssets/LibNFT/ImageTargets/")]
        [InlineData(RuntimePlatform.OSXPlayer, "{data}/Resources/Data/StreamingAssets/LibNFT/ImageTargets/")]
        [InlineData(RuntimePlatform.IPhonePlayer, "{data}/Raw/LibNFT/ImageTargets/")]
        [InlineData(RuntimePlatform.Android, "{persistent}/LibNFT/ImageTargets")]
        [InlineData(RuntimePlatform.LinuxPlayer, "")]
        public void AppDataPathFollowsThePlatform(RuntimePlatform platform, string expected)
        {
            Application.platform = platform;
            // The placeholders take the test's data and persistent folders. Android's path has no
            // trailing slash, and Linux, which has no case of its own, gives an empty string.
            Assert.Equal(expected.Replace("{data}", dataPath).Replace("{persistent}", Application.persistentDataPath),
                Utils.AppDataPath(Utils.TargetsType.ImageTargets));
        }

        [Fact]
        public void LoadImageReadsAnImageFileAndGivesNullForAMissingOne()
        {
            var file = WritePng(dataPath, "a.png", 640, 480);
            // The size comes from the PNG header that WritePng writes.
            var texture = Utils.LoadImage(file);
            Assert.Equal((640, 480), (texture.width, texture.height));
            // A file that was never written yields null rather than an exception.
            Assert.Null(Utils.LoadImage(Path.Combine(dataPath, "b.png")));
        }
    }
}
