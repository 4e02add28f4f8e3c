/*
 * Generates meshes for tracking targets: a flat quad with the image's aspect ratio, and a capped
 * cylinder or cone frustum with prec = 20 segments. Cylinder lays out vertices as bottom centre
 * and rim, then top centre and rim, then top/bottom pairs around the side, and builds triangles
 * and UVs over that same index layout. When the diameters differ, side UVs come from unrolling the
 * cone into an annulus sector. CalculateConeUV writes R1, R2 and Phi to static fields, and the UV
 * loop then decrements Phi, so calls share that state.
 */
using System;
using UnityEngine;

namespace GallaRex.LibNFT
{
    public static class CreateShape
    {
        private static float R1;
        private static float R2;
        private static float Phi;

        /// <summary>
        /// The longer side spans -1 to 1: width 1920 and height 1080 give max 1920, scaleX 1 and
        /// scaleY 0.5625.
        /// </summary>
        public static Mesh Plane(int width, int height, string meshName)
        {
            float max = Math.Max(width, height);
            float scaleX = width / max;
            float scaleY = height / max;

            Mesh mesh = new Mesh();
            mesh.name = "Mesh_" + meshName;

            mesh.vertices = new Vector3[] {
                new Vector3(-scaleX, 0, -scaleY),
                new Vector3(scaleX,  0, -scaleY),
                new Vector3(-scaleX, 0, scaleY),
                new Vector3(scaleX,  0, scaleY)
            };

            mesh.triangles = new int[] { 0, 2, 1, 2, 3, 1 };

            mesh.uv = new Vector2[] {
                new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1)
            };
            return mesh;
        }

        /// <summary>
        /// Creates a realtime cylinder with caps.
        /// </summary>
        /// <param name="lengthSide">Length of Cylinder.</param>
        public static Mesh Cylinder(float diameterTop, float diameterBottom, float lengthSide, bool topCap, bool bottomCap, UnityEngine.Texture2D[] textures, string meshName)
        {
            Mesh mesh = new Mesh();
            mesh.name = "Mesh_" + meshName;
            float max = Math.Max(diameterTop, diameterBottom) / 2;
            // For example, diameters 4 and 4 with side 10 give max 2, length 10/2 = 5 and both
            // radii 1. If the radius difference exceeds lengthSide, the square root gives NaN.
            float length = Mathf.Sqrt(Mathf.Pow(lengthSide, 2) - Mathf.Pow((diameterBottom - diameterTop) / 2, 2)) / max;
            float radiusTop = diameterTop / 2 / max;
            float radiusBottom = diameterBottom / 2 / max;
            int prec = 20;
            int width = 1;

            int prec1 = prec + 1;
            int prec2 = prec + 1;

            // With prec 20 this is 21 + 21 + 40 + 2 = 84 vertices. Indices 0–20 are the bottom
            // centre and rim, 21–41 the top centre and rim, and 42–83 the side.
            Vector3[] Vertices = new Vector3[prec1 + prec2 + prec * width * 2 + 2];
            int i = 0;

            float ang = (float)2.0f * Mathf.PI;
            Vertices[i++] = new Vector3(0.0f, -length / 2, 0.0f);
            for (; i <= prec; i++) 
            {
                float angle = (float)i / (float)prec * ang;
                // When a cap is off, its rim slots keep the default zero vector.
                if (bottomCap == true)
                {
                    Vertices[i] = new Vector3(Mathf.Cos(angle) * radiusBottom, -length / 2, Mathf.Sin(angle) * radiusBottom);
                }
            }
            Vertices[i++] = new Vector3(0.0f, length / 2, 0.0f);
            for (; i <= prec * 2 + 1; i++) 
            {
                float angle = (float)(i - prec - 1) / (float)prec * ang;
                if (topCap == true)
                {
                    Vertices[i] = new Vector3(Mathf.Cos(angle) * radiusTop, length / 2, Mathf.Sin(angle) * radiusTop);
                }
            }

            int v = 0;
            // Side pairs run from v = 0 to 20, so the last pair repeats the first angle and closes
            // the seam. The start is shifted back by a quarter turn.
            while (i <= Vertices.Length - 2) 
            {
                float angle = (float)v / (float)prec * ang;
                angle -= (float)Math.PI / 2;
                Vertices[i] = new Vector3(Mathf.Cos(angle) * radiusTop, length / 2, Mathf.Sin(angle) * radiusTop);
                Vertices[i + 1] = new Vector3(Mathf.Cos(angle) * radiusBottom, -length / 2, Mathf.Sin(angle) * radiusBottom);
                i += 2;
                v += 1;
            }

            // p = 80 gives 243 indices, or 81 triangles: 20 for the bottom fan, 21 around vertex
            // prec1, and 40 for the side.
            int p = prec + prec + prec * width * 2;
            int[] triangles = new int[p * 3 + 3];

            //Bottom Cap
            int j = 0;
            int ti = 0;
            while (j < prec - 1) 
            {
                triangles[ti] = 0; triangles[ti + 1] = j + 1; triangles[ti + 2] = j + 2;
                j += 1;
                ti += 3;
            }
            triangles[ti] = 0; triangles[ti + 1] = j + 1; triangles[ti + 2] = 1;
            j += 1;
            ti += 3;

            //middle
            while (j < prec * 2) 
            {
                // Fans triangles around vertex prec1 (21), the top centre, using indices j+1 and
                // j+2.
                triangles[ti] = j + 2; triangles[ti + 1] = j + 1; triangles[ti + 2] = prec1;
                j += 1;
                ti += 3;
            }

            triangles[ti] = prec1 + 1; triangles[ti + 1] = j + 1; triangles[ti + 2] = prec1;
            j += 1;
            ti += 3;

            //top cap
            j += 1;
            // j starts at 42, the first side vertex. Each pass adds two triangles over one
            // top/bottom pair and the next pair; the last pass reaches indices 81–83.
            while (j <= p) 
            {
                triangles[ti] = j + 2; triangles[ti + 1] = j + 1; triangles[ti + 2] = j;
                j += 1;
                ti += 3;

                triangles[ti] = j + 1; triangles[ti + 1] = j + 2; triangles[ti + 2] = j;
                j += 1;
                ti += 3;
            }

            Vector2[] uvs = new Vector2[Vertices.Length];

            int u = 0;
            uvs[u++] = new Vector2(0.5f, 0.5f);

            for (; u <= prec; u++) 
            {
                float angle = (float)u / (float)prec * ang;
                uvs[u] = new Vector2(Mathf.Cos(angle) * 0.5f + 0.5f, Mathf.Sin(angle) * 0.5f + 0.5f);
            }
            uvs[u++] = new Vector2(0.5f, 0.5f);
            for (; u <= prec * 2 + 1; u++) 
            {
                float angle = (float)(u - prec - 1) / (float)prec * ang;
                uvs[u] = new Vector2(Mathf.Cos(angle) * 0.5f + 0.5f, Mathf.Sin(angle) * 0.5f + 0.5f);
            }

            int a = 0;
            // Equal diameters map the side directly: U runs from 0 to 1 over the 21 pairs, and V
            // is 1 on top vertices and 0 on bottom ones.
            if (diameterTop == diameterBottom)
            {
                while (u <= uvs.Length - 2) 
                {
                    float angle = (float)a / (float)prec;
                    uvs[u + 1] = new Vector3(angle, 0.0f);
                    uvs[u] = new Vector3(angle, 1.0f);
                    u += 2;
                    a += 1;
                }
            }
            else
            {
                // Example: top diameter 2, bottom 4 and side 10 give R1 = 10, R2 = 20 and Phi =
                // 36, before the radii's sign is flipped by scale -1.
                CalculateConeUV(diameterTop/2, diameterBottom/2, lengthSide, -1);
                // prec/2 is the integer 10, so Phi 36 steps down by 3.6. The direction angle Phi/2
                // then sweeps from 18 down to -18 degrees over the 21 pairs.
                float currentPhi = Phi / (prec/2);
                Vector2 dir;
                float R = -R1 + lengthSide/2;
                Vector2 centerPos = new Vector3(0, R);

                // textures[0] is read here, so the array must be non-empty whenever the diameters
                // differ.
                float u1 = 1f / (textures[0].width / 1000f);
                float v1 = 1f / (textures[0].height / 1000f);

                float uvScale = 1f / (R1 + lengthSide) * 1.75f;

                while (u <= uvs.Length - 2)
                {
                    dir = DirFromAngle(Phi / 2f);
                    Vector2 firstCone = centerPos + dir * R1;
                    Vector2 secondCone = centerPos + dir * R2;
                    // Points on the two arcs are scaled by uvScale and offset into the texture;
                    // top vertices use radius R1 and bottom vertices use R2.
                    uvs[u] = new Vector2((firstCone.x * uvScale + 1f * 0.5f), firstCone.y * uvScale * 1.1f * 2f + 0.57f);
                    uvs[u + 1] = new Vector2((secondCone.x * uvScale + 1f * 0.5f), secondCone.y * uvScale * 1.1f * 2f + 0.57f);
                    Phi -= currentPhi;

                    u += 2;
                    a += 1;
                }
            }

            //Assign data to Mesh
            mesh.vertices = Vertices;
            mesh.triangles = triangles;
            mesh.uv = uvs;

            return mesh;
        }

        /// <summary>
        /// Unrolls a cone frustum with radii r1 and r2 and slant sL. R1 is the apex-to-r1-edge
        /// distance l·r1/(r2−r1), R2 is R1 plus the slant, and Phi is the sector angle in degrees.
        /// Dividing by scale -1 negates both radii.
        /// </summary>
        private static void CalculateConeUV(float r1, float r2, float sL, float scale)
        {
            float l = sL;
            R1 = (l * r1) / (r2 - r1);
            R2 = l + R1;
            Phi = 360.0f * ((r2 - r1) / l);

            R1 /= scale;
            R2 /= scale;
        }

        /// <summary>
        /// Angle 0 points along +Y, and increasing angles turn toward +X.
        /// </summary>
        private static Vector2 DirFromAngle(float angleInDegrees)
        {
            return new Vector2(
                Mathf.Sin(angleInDegrees * Mathf.Deg2Rad),
                Mathf.Cos(angleInDegrees * Mathf.Deg2Rad)
            );
        }

        /// <summary>
        /// Returns an empty mesh with no vertices or triangles.
        /// </summary>
        public static Mesh Box()
        {
            Mesh m = new Mesh();
            return m;
        }
    }
}
