/*
 * Builds and poses a textured quad, parented to the camera, that shows the camera image behind the
 * scene. CreateMesh must run before SetPose or SetMaterial, because both use the GameObject it
 * creates. SetPose takes the matrix ARCamera builds from the inverse projection and the texture
 * matrix. From it, the quad's scale comes from column lengths, its orientation from columns 1 and
 * 2, and its depth from the matrix's far plane.
 */
using UnityEngine;

namespace GallaRex.LibNFT
{
    public class BackgroundVideoPlane
    {
        private GameObject backgroundPlane;

        /// <summary>
        /// The quad lies in the local XZ plane, spanning -1 to 1 on both axes. Its Unlit/Texture
        /// material is replaced whenever SetMaterial is called.
        /// </summary>
        public void CreateMesh(Transform parent)
        {
            float distance = 1f;
            float size = 1f;

            backgroundPlane = new GameObject("Background");
            var meshFilter = backgroundPlane.gameObject.AddComponent<MeshFilter>();
            var meshRenderer = backgroundPlane.gameObject.AddComponent<MeshRenderer>();
            meshRenderer.sharedMaterial = new Material(Shader.Find("Unlit/Texture"));

            Mesh mesh = new Mesh();
            mesh.name = "Background";

            mesh.vertices = new Vector3[] {
                new Vector3(-distance, 0,  -size),
                new Vector3(distance,  0,  -size),
                new Vector3(-distance, 0,  size),
                new Vector3(distance,  0,  size)
            };

            // The two triangles share vertices 1 and 2 to cover the quad.
            mesh.triangles = new int[] { 0, 2, 1, 2, 3, 1 };

            mesh.uv = new Vector2[] {
                new Vector2(0, 0),
                new Vector2(1, 0),
                new Vector2(0, 1),
                new Vector2(1, 1)
            };

            meshFilter.mesh = mesh;
            // Parented to the camera, so SetPose works in the camera's local space.
            backgroundPlane.transform.SetParent(parent.transform);
        }

        public void SetPose(Matrix4x4 matrix)
        {
            Vector3 scale = Vector3.one;
            if (Application.platform == RuntimePlatform.Android ||
                Application.platform == RuntimePlatform.IPhonePlayer)
            {
                // In portrait, x and y both take column 1's length and z takes column 0's,
                // swapping axes relative to landscape. Any other orientation value leaves scale at
                // 1.
                switch (Screen.orientation)
                {
                    case ScreenOrientation.Portrait:
                    case ScreenOrientation.PortraitUpsideDown:
                        scale.x = Mathf.Sqrt(matrix.GetColumn(1).sqrMagnitude);
                        scale.y = Mathf.Sqrt(matrix.GetColumn(1).sqrMagnitude);
                        scale.z = Mathf.Sqrt(matrix.GetColumn(0).sqrMagnitude);
                        break;
                    case ScreenOrientation.LandscapeLeft:
                    case ScreenOrientation.LandscapeRight:
                        scale.x = Mathf.Sqrt(matrix.GetColumn(0).sqrMagnitude);
                        scale.y = Mathf.Sqrt(matrix.GetColumn(1).sqrMagnitude);
                        scale.z = Mathf.Sqrt(matrix.GetColumn(1).sqrMagnitude);
                        break;
                }
            }
            else
            {
                scale.x = Mathf.Sqrt(matrix.GetColumn(0).sqrMagnitude);
                scale.y = Mathf.Sqrt(matrix.GetColumn(1).sqrMagnitude);
                scale.z = Mathf.Sqrt(matrix.GetColumn(1).sqrMagnitude);
            }
                
            Matrix4x4 modifiedM = new Matrix4x4();
            modifiedM.SetColumn(0, matrix.GetColumn(0));
            modifiedM.SetColumn(1, matrix.GetColumn(1));
            modifiedM.SetColumn(2, matrix.GetColumn(2));
            modifiedM.SetColumn(3, matrix.GetColumn(3));

            // Column 1 serves as the forward direction and column 2 as up.
            Quaternion rotation = Quaternion.LookRotation(modifiedM.GetColumn(1), modifiedM.GetColumn(2));
            Vector4 position = modifiedM.GetColumn(3);
            Matrix4x4 mTmp = matrix.transpose.inverse;
            // Half the far distance decomposed from the transposed inverse. Both scale and depth
            // use it, so a farther quad grows in proportion.
            float distance = (mTmp).decomposeProjection.zFar / 2f;
            backgroundPlane.transform.localScale = scale * distance;
            backgroundPlane.transform.localRotation = new Quaternion() { w = rotation.w, x = rotation.x, y = rotation.y, z = rotation.z };
            // x and y come from column 3, but depth is replaced by distance.
            backgroundPlane.transform.localPosition = new Vector3() { x = position.x, y = position.y, z = distance };
        }

        public void SetMaterial(Material material)
        {
            backgroundPlane.GetComponent<MeshRenderer>().material = material;
        }
    }
}
