/*
 * Exercises the managed wrappers for the native camera, frame streamer, target tracker and
 * calibration, with each test disposing its wrappers through using blocks. The camera feeds the
 * streamer, and each pointer the streamer peeks is wrapped in a Frame. Targets are loaded into a
 * tracker, and Start must come before Process changes their status. The calibration reads the
 * camera's opened size to build its projections, and the last test covers a wrapper once it is
 * disposed.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;
using Xunit;

namespace GallaRex.LibNFT.Tests
{
    /// <summary>The native wrappers, through the nft stand-in.</summary>
    public class NativeTests : SceneTest
    {
        [Fact]
        public void CameraOpensKnownIndicesAndTakesOnlySupportedSizes()
        {
            using (var camera = new CameraDevice())
            {
                // Index 7 is rejected, while the index of DeviceType.BACK opens the device.
                Assert.False(camera.OpenWithIndex(7));
                Assert.True(camera.OpenWithIndex((int)DeviceType.BACK));
                Assert.True(camera.SetSize(new Vector2i(1280, 720)));
                // The rejected size leaves the earlier 1280 by 720 in place, which the next
                // assertion reads back.
                Assert.False(camera.SetSize(new Vector2i(1000, 1000)));
                Assert.Equal(new[] { 1280, 720 }, camera.Size().data);
                Assert.Equal(3, camera.SupportedSizeCount());
                Assert.True(camera.SetFocusMode(FocusMode.TriggerAuto));
                Assert.True(camera.AutoFocus());
            }
        }

        [Fact]
        public void StreamerGivesFramesOfTheCameraSizeOnlyWhileStarted()
        {
            using (var camera = new CameraDevice())
            using (var streamer = new FrameStreamer())
            {
                camera.OpenWithIndex(0);
                streamer.AttachCamera(camera);
                // Before either Start the streamer has no frame to give and returns a zero
                // pointer.
                Assert.Equal(IntPtr.Zero, streamer.Peek());
                camera.Start();
                streamer.Start();
                // A Frame wraps a pointer by having cdata_ set, and each Peek after Start gives a
                // new frame, so the two wrappers hold consecutive indices.
                using (var frame = new Frame() { cdata_ = streamer.Peek() })
                using (var next = new Frame() { cdata_ = streamer.Peek() })
                {
                    // No SetSize call was made, so the frames come out at 640 by 480.
                    Assert.Equal(new[] { 640, 480 }, frame.Size().data);
                    Assert.Equal(PixelFormat.PIX_FMT_RGBA8, frame.Format());
                    Assert.Equal(frame.Index() + 1, next.Index());
                    // Byte 3 is the alpha of the first RGBA pixel, which is 255.
                    Assert.Equal(255, Marshal.ReadByte(frame.FrameData(), 3));
                }
                // A Frame with no pointer set reports the unknown format instead of failing.
                Assert.Equal(PixelFormat.PIX_FMT_UNK, new Frame().Format());
            }
        }

        [Fact]
        public void TrackerLoadsOnlyTargetsWhoseImageExistsAndTracksThemAfterProcess()
        {
            WritePng(dataPath, "a.png", 800, 600);
            var found = new Target2D_1();
            found.Setup(dataPath, StorageType.StreamingAssets, "a.png");
            var missing = new Target2D_1();
            // The image named here is never written, so loading this target must fail.
            missing.Setup(dataPath + "/", StorageType.StreamingAssets, "none.png");
            using (var tracker = new TargetTracker())
            using (var frame = new Frame())
            {
                Assert.True(tracker.LoadTargetBlocked(found));
                Assert.False(tracker.LoadTargetBlocked(missing));
                // The size comes from the width and height in the PNG header written above, 800 by
                // 600.
                Assert.Equal(new[] { 800f, 600f }, found.Size(null, StorageType.StreamingAssets, null).data);
                Assert.Equal("a.png", Marshal.PtrToStringAnsi(found.Name()));
                Assert.Equal((IntPtr)TargetType.TARGET_2D, found.Type());
                Assert.NotEqual(IntPtr.Zero, found.TryCastToTarget2D());
                Assert.Equal(IntPtr.Zero, found.TryCastToTargetCylinder());
                // The status stays lost after a Process call until the tracker is started. After
                // that, only the loaded target moves to good and the unloaded one stays lost.
                Assert.Equal(TrackingStatus.TRACKING_LOST, found.Status());
                tracker.Process(frame);
                Assert.Equal(TrackingStatus.TRACKING_LOST, found.Status());
                tracker.Start();
                tracker.Process(frame);
                Assert.Equal(TrackingStatus.TRACKING_GOOD, found.Status());
                Assert.Equal(TrackingStatus.TRACKING_LOST, missing.Status());
                Assert.Equal(1f, found.PoseGL().data_15);
            }
        }

        [Fact]
        public void CalibrationProjectsFromTheCameraIntrinsics()
        {
            using (var camera = new CameraDevice())
            {
                camera.OpenWithIndex(0);
                camera.SetSize(new Vector2i(1280, 720));
                var calibration = new Calibration();
                // focal length = width: 2f/w = 2 across, scaled up in height so that 16:9 covers a 4:3 viewport
                var p = calibration.ProjectionGL(camera, 0.3f, 1000f, 4f / 3f, 0).data;
                // 2 × (16/9) ÷ (4/3) ≈ 2.667, checked to four decimal places.
                Assert.Equal(2 * 16f / 9f / (4f / 3f), p[0], 4);
                // 2 × 1280 ÷ 720 ≈ 3.556, the vertical term for a 1280 by 720 image.
                Assert.Equal(2 * 1280f / 720f, p[5], 4);
                Assert.Equal(-1f, p[11]);
                var image = calibration.ImageProjection(camera, 4f / 3f, 90).data;
                // turned a quarter: the image's width now runs up the viewport
                Assert.Equal(0f, image[0], 5);
                Assert.Equal(-1f, image[4], 5);
                // (4/3) ÷ (720/1280) = 1.333 ÷ 0.5625 ≈ 2.370.
                Assert.Equal((4f / 3f) / (720f / 1280f), image[1], 4);
                Assert.Equal(new[] { 1f, 1f, 0f }, new[] { image[10], image[15], image[14] });
            }
        }

        [Fact]
        public void DisposedWrapperThrows()
        {
            var camera = new CameraDevice();
            camera.Dispose();
            // A second Dispose must not throw.
            camera.Dispose();
            Assert.Throws<ObjectDisposedException>(() => camera.OpenWithIndex(0));
            // A Calibration that was only constructed throws the same exception from Size.
            Assert.Throws<ObjectDisposedException>(() => new Calibration().Size());
        }
    }
}
