/*
 * Checks the meshes that CreateShape builds for flat and cylindrical targets. The checks cover
 * vertex positions scaled against the longer side or the larger radius, triangle indices, and UVs,
 * which are compared with a tolerant comparer.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace GallaRex.LibNFT.Tests
{
    public class ShapeTests
    {
        /// <summary>A vertex's distance from the y axis.</summary>
        internal static float Radius(Vector3 v) => (float)Math.Sqrt(v.x * v.x + v.z * v.z);

        [Fact]
        public void PlaneNormalisesTheLongerSide()
        {
            // For 800 by 600, the longer side spans −1 to 1 and the shorter spans 2 × 600 ÷ 800 =
            // 1.5, so ±0.75 in z.
            var mesh = CreateShape.Plane(800, 600, "poster");
            Assert.Equal("Mesh_poster", mesh.name);
            Assert.Equal(new[] { new Vector3(-1, 0, -0.75f), new Vector3(1, 0, -0.75f), new Vector3(-1, 0, 0.75f), new Vector3(1, 0, 0.75f) }, mesh.vertices);
            Assert.Equal(new[] { 0, 2, 1, 2, 3, 1 }, mesh.triangles);
        }

        [Fact]
        public void CylinderUnrollsItsSideAsARectangleAndLeavesAnOffCapAtTheOrigin()
        {
            var mesh = CreateShape.Cylinder(4, 4, 10, true, false, new Texture2D[] { null }, "can");
            // 84 vertices and 243 indices make 81 triangles, and every index points inside the
            // vertex array.
            Assert.Equal(84, mesh.vertices.Length);
            Assert.Equal(243, mesh.triangles.Length);
            Assert.All(mesh.triangles, i => Assert.InRange(i, 0, 83));
            // the length is divided by the larger radius
            Assert.Equal(2.5f, mesh.vertices[42].y, 5);
            Assert.Equal(-2.5f, mesh.vertices[43].y, 5);
            Assert.Equal(Vector3.zero, mesh.vertices[1]);
            // The radius of 4, divided by 4, becomes 1.
            Assert.Equal(1f, Radius(mesh.vertices[22]), 5);
            Assert.Equal(new[] { new Vector2(0, 1), new Vector2(0, 0) }, mesh.uv.Skip(42).Take(2).Select(v => v).ToArray(), new UvComparer());
            // The side unrolls from u = 0 at vertices 42 and 43 to u = 1 at 82 and 83, with v at 1
            // on the top rim and 0 on the bottom.
            Assert.Equal(new[] { new Vector2(1, 1), new Vector2(1, 0) }, mesh.uv.Skip(82).Take(2).ToArray(), new UvComparer());
        }

        [Fact]
        public void ConeSideTakesBothRadiiAndTheTexture()
        {
            var mesh = CreateShape.Cylinder(65, 50, 75, false, false, new[] { new Texture2D(1000, 400) }, "cup");
            Assert.Equal(1f, Radius(mesh.vertices[42]), 5);
            // 65 ÷ 65 = 1 at the top rim and 50 ÷ 65 ≈ 0.769 at the bottom.
            Assert.Equal(50f / 65f, Radius(mesh.vertices[43]), 5);
            // the side, from the top rim to the bottom rim, is as long as lengthSide (scaled like the radii)
            Assert.Equal(75f / 32.5f, (mesh.vertices[42] - mesh.vertices[43]).magnitude, 4);
            Assert.All(mesh.uv, uv => Assert.True(float.IsFinite(uv.x) && float.IsFinite(uv.y)));
            // A null texture entry, accepted in the cylinder test, throws here, where the first
            // flag is false and the radii differ.
            Assert.Throws<NullReferenceException>(() => CreateShape.Cylinder(65, 50, 75, false, false, new Texture2D[] { null }, "cup"));
        }

        class UvComparer : System.Collections.Generic.IEqualityComparer<Vector2>
        {
            public bool Equals(Vector2 a, Vector2 b) => Math.Abs(a.x - b.x) < 1e-5 && Math.Abs(a.y - b.y) < 1e-5;
            /// <summary>
            /// A constant hash sends every comparison to Equals, so hashing cannot undo the 1e-5
            /// tolerance.
            /// </summary>
            public int GetHashCode(Vector2 v) => 0;
        }
    }
}
