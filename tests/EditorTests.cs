/*
 * Drives the editor as a user would. Menu returns the GameObject made for an item name, and
 * Editor.CreateEditor gives its inspector. Each choice queued with EditorGUILayout.UserPicks or
 * UserTypes takes effect on the next OnInspectorGUI call. The assertions then read the components,
 * materials, meshes, scale and dirty flag that the inspector left behind. Image files are written
 * under Application.streamingAssetsPath before the target is made, so the inspector can list them.
 * The configuration test relies on the base class having already run its menu item once.
 */
using System.IO;
using System.Linq;
using UnityEditor;
using UnityEngine;
using Xunit;

namespace GallaRex.LibNFT.Tests
{
    /// <summary>The menu items and inspectors, run as a user would on the editor stand-in.</summary>
    public class EditorTests : SceneTest
    {
        [Fact]
        public void ARCameraMenuMakesABlackForwardCameraAboveOthers()
        {
            var go = Menu("ARCamera");
            var camera = go.GetComponent<Camera>();
            Assert.Equal("ARCamera", go.name);
            Assert.NotNull(go.GetComponent<ARCamera>());
            Assert.Equal(CameraClearFlags.SolidColor, camera.clearFlags);
            // Only red, green and blue are compared, so the background's alpha is left unchecked.
            Assert.Equal((0f, 0f, 0f), (camera.backgroundColor.r, camera.backgroundColor.g, camera.backgroundColor.b));
            Assert.Equal(1f, camera.depth);
            Assert.Equal(RenderingPath.Forward, camera.renderingPath);
        }

        [Fact]
        public void ARSessionMenuMakesASession()
        {
            Assert.NotNull(Menu("ARSession").GetComponent<ARSession>());
        }

        [Theory]
        [InlineData("Target2D", typeof(Target2D))]
        [InlineData("TargetCylinder", typeof(TargetCylinder))]
        public void TargetMenusMakeATargetWithMesh(string item, System.Type type)
        {
            var go = Menu(item);
            // IsType needs the exact type, so the component found as TargetController must be the
            // Target2D or TargetCylinder itself.
            Assert.IsType(type, go.GetComponent<TargetController>());
            Assert.NotNull(go.GetComponent<MeshFilter>());
            Assert.NotNull(go.GetComponent<MeshRenderer>());
        }

        [Fact]
        public void ConfigurationMenuMakesTheAssetOnceAndSelectsIt()
        {
            // the base class clicked it once already
            var first = Selection.activeObject;
            // Selection is cleared so that only the second menu run can set it again. The Same
            // checks then show that this run reused the first asset instead of making a new one.
            Selection.activeObject = null;
            EditorApplication.ExecuteMenuItem("Window/LibNFT/Configuration");
            Assert.IsType<LibNFTConfiguration>(first);
            Assert.Same(first, Selection.activeObject);
            Assert.Same(first, Resources.Load<LibNFTConfiguration>("LibNFTConfiguration"));
            Assert.Same(first, Utils.SingletonScriptableObject<LibNFTConfiguration>.Instance);
        }

        [Fact]
        public void Target2DInspectorListsImagesPicksOneAndKeepsScaleUniform()
        {
            var folder = Application.streamingAssetsPath + "/LibNFT/ImageTargets";
            WritePng(folder, "poster.png", 800, 600);
            // These bytes are only an image header, which LoadImage reads for the size the test
            // later expects: 800 by 600.
            File.WriteAllBytes(Path.Combine(folder, "cover.jpg"), new byte[] { 0xFF, 0xD8, 0xFF, 0xC0, 0, 17, 8, 2, 88, 3, 32, 3, 0, 0, 0, 0 });
            // A text file in the same folder is not listed, so picking it below leaves the name
            // unchanged.
            File.WriteAllText(Path.Combine(folder, "notes.txt"), "");
            var target = Menu("Target2D").GetComponent<Target2D>();
            var inspector = Editor.CreateEditor(target);

            // with no name yet, the first listed image is taken; a file that is not listed can't be picked
            inspector.OnInspectorGUI();
            var first = target.targetName;
            Assert.Contains(first, new[] { "cover.jpg", "poster.png" });
            EditorGUILayout.UserPicks("notes.txt");
            inspector.OnInspectorGUI();
            Assert.Equal(first, target.targetName);

            EditorGUILayout.UserPicks("cover.jpg");
            inspector.OnInspectorGUI();
            Assert.Equal((800, 600), (target.Texture.width, target.Texture.height));

            EditorGUILayout.UserPicks("poster.png");
            inspector.OnInspectorGUI();
            Assert.Equal("poster.png", target.targetName);
            Assert.True(EditorUtility.IsDirty(target));
            var mesh = target.GetComponent<MeshFilter>().mesh;
            // The plane is 1 wide and 600 / 800 = 0.75 deep, so vertex 3 lies at x 1, z 0.75.
            Assert.Equal(new Vector3(1f, 0, 0.75f), mesh.vertices[3]);
            Assert.Equal("M_poster.png", target.GetComponent<MeshRenderer>().material.name);
            Assert.Same(target.Texture, target.GetComponent<MeshRenderer>().material.mainTexture);

            target.transform.localScale = new Vector3(1, 3, 1);
            inspector.OnInspectorGUI();
            // Setting y to 3 makes every axis 3, and in the cylinder test setting x to 2 makes
            // every axis 2. The axis that changed sets the uniform scale.
            Assert.Equal(new Vector3(3, 3, 3), target.transform.localScale);
        }

        [Fact]
        public void TargetCylinderInspectorPicksAnImageAndRebuildsTheMeshOnSizeEdits()
        {
            WritePng(Application.streamingAssetsPath + "/LibNFT/CylinderTargets", "label.png", 1000, 400);
            var target = Menu("TargetCylinder").GetComponent<TargetCylinder>();
            var inspector = Editor.CreateEditor(target);
            EditorGUILayout.UserPicks("label.png");
            inspector.OnInspectorGUI();
            Assert.Equal("label.png", target.targetName);
            Assert.True(EditorUtility.IsDirty(target));
            Assert.Equal(1000, target.Texture.width);
            Assert.Equal("M_label.png", target.GetComponent<MeshRenderer>().material.name);
            // Picking an image alone builds no mesh; the first diameter typed below does.
            Assert.Null(target.GetComponent<MeshFilter>().mesh);

            // vertices 42 and 43 are the side's first top and bottom pair
            EditorGUILayout.UserTypes("bottomDiameter", 65f);
            inspector.OnInspectorGUI();
            var mesh = target.GetComponent<MeshFilter>().mesh;
            Assert.Equal(65f, target.bottomDiameter);
            Assert.Equal(1f, ShapeTests.Radius(mesh.vertices[42]), 5);
            Assert.Equal(1f, ShapeTests.Radius(mesh.vertices[43]), 5);
            Assert.Equal(new Vector2(0, 1), mesh.uv[42]);

            EditorGUILayout.UserTypes("topDiameter", 130f);
            inspector.OnInspectorGUI();
            mesh = target.GetComponent<MeshFilter>().mesh;
            Assert.Equal(1f, ShapeTests.Radius(mesh.vertices[42]), 5);
            // Radii are scaled so that the larger diameter is 1. The top's 130 gives 1, and the
            // bottom's 65 gives 65 / 130 = 0.5.
            Assert.Equal(0.5f, ShapeTests.Radius(mesh.vertices[43]), 5);

            target.transform.localScale = new Vector3(2, 1, 1);
            inspector.OnInspectorGUI();
            Assert.Equal(new Vector3(2, 2, 2), target.transform.localScale);
        }
    }
}
