/*
 * Runs the AR scene as an Android app. The constructor sets the platform before each test builds
 * its scene with ArScene, then Play turns play mode on and takes one step, and the assertions read
 * the log, the permission state and the objects. The permission tests set the answer and the
 * granted list on android.app.Activity before the scene is built. MakeApk packs a generated PNG
 * into a zip at Application.dataPath under a chosen entry name, so the same scene is expected
 * either to find its target or to log a 404. The rotation test sets a static display rotation and
 * restores it afterwards.
 */
using System.IO;
using System.IO.Compression;
using UnityEditor;
using UnityEngine;
using UnityEngine.Android;
using Xunit;

namespace GallaRex.LibNFT.Tests
{
    /// <summary>The session on Android: the camera permission, target files out of the APK, the screen's rotation.</summary>
    public class AndroidTests : SceneTest
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test starts with the platform
        /// already set to Android before any scene code runs.
        /// </summary>
        public AndroidTests()
        {
            Application.platform = RuntimePlatform.Android;
        }

        static void Play()
        {
            EditorApplication.isPlaying = true;
            EditorApplication.Step();
        }

        /// <summary>An APK (a zip) holding poster.png among its assets; dataPath points at it, as on a device.</summary>
        void MakeApk(string entry)
        {
            // The image is written into the test's folder first. Application.dataPath is then
            // pointed at app.apk in that folder, and the zip is created there.
            var image = File.ReadAllBytes(WritePng(dataPath, "poster.png", 800, 600));
            Application.dataPath = Path.Combine(dataPath, "app.apk");
            using (var apk = ZipFile.Open(Application.dataPath, ZipArchiveMode.Create))
            using (var stream = apk.CreateEntry(entry).Open())
                stream.Write(image, 0, image.Length);
        }

        [Fact]
        public void GrantedPermissionStartsTheSession()
        {
            ArScene(null, null);
            Play();
            Assert.Contains("Start LibNFT", UnityEngine.Debug.logged);
            Assert.True(Permission.HasUserAuthorizedPermission(Permission.Camera));
        }

        [Theory]
        [InlineData("OnPermissionDenied")]
        [InlineData("OnPermissionDeniedAndDontAskAgain")]
        public void DeniedPermissionLeavesTheSessionIdle(string answer)
        {
            android.app.Activity.answer = answer;
            ArScene(null, null);
            Play();
            Assert.DoesNotContain("Start LibNFT", UnityEngine.Debug.logged);
            Assert.Null(Object.FindObjectOfType<ARSession>().device);
        }

        [Fact]
        public void PermissionAlreadyGrantedStartsTheSessionWithoutAsking()
        {
            android.app.Activity.granted.Add(Permission.Camera);
            android.app.Activity.answer = "OnPermissionDenied";
            ArScene(null, null);
            Play();
            Assert.Contains("Start LibNFT", UnityEngine.Debug.logged);
        }

        [Fact]
        public void TargetImageIsCopiedOutOfTheApkAndTracked()
        {
            MakeApk("assets/LibNFT/ImageTargets/poster.png");
            ArScene("poster.png", null);
            Play();
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "LibNFT/ImageTargets/poster.png")));
            Assert.True(Object.FindObjectOfType<Target2D>().gameObject.activeSelf);
        }

        [Fact]
        public void MissingApkEntryLogsTheRequestError()
        {
            MakeApk("assets/LibNFT/ImageTargets/other.png");
            ArScene("poster.png", null);
            Play();
            Assert.Contains("HTTP/1.1 404 Not Found", UnityEngine.Debug.logged);
            // Passing true also finds inactive objects, which is needed here because the target is
            // expected to stay inactive.
            Assert.False(Object.FindObjectsOfType<Target2D>(true)[0].gameObject.activeSelf);
        }

        [Fact]
        public void ScreenRotationComesFromTheDisplay()
        {
            android.view.Display.rotation = android.view.Surface.ROTATION_90;
            try
            {
                Assert.Equal(90, Utils.GetScreenRotation());
            }
            finally
            {
                // Display.rotation is static, so it is put back even when the assertion fails.
                // This keeps later tests at ROTATION_0.
                android.view.Display.rotation = android.view.Surface.ROTATION_0;
            }
        }
    }
}
