/*
 * Converts vectors and 4x4 matrices between Unity types and the library's Vector2i, Vector2f,
 * Vector3f and Matrix44f, and adds element-wise matrix arithmetic and a split of a matrix into
 * position, rotation and scale. SetMatrixOnTransform and SetMatrixOnTransformCylinder build on
 * that split to place a Transform from a pose matrix, with one branch for when the transform is
 * the target and one for when it is not. The rest finds per-platform folders for target data under
 * a LibNFT/<targets type> subfolder, copies such files out of the Android package into persistent
 * storage, loads images as textures and reports screen rotation in degrees. On Android,
 * SaveFileToAppDataPath must finish before files are read from the path AppDataPath returns,
 * because that path is where the copy is written.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

namespace GallaRex.LibNFT
{
    /**
     * \ingroup LibNFT.Unity
     * \brief This class contains useful methods to convert between Unity and NFT, or work with transforms.
     */
    public static class Utils
    {
        /// <summary>
        /// Member names are used verbatim as folder names through ToString, so ImageTargets gives
        /// the subfolder "ImageTargets"; renaming a member changes where data is looked for.
        /// </summary>
        public enum TargetsType
        {
            ImageTargets,
            CylinderTargets
        }

        public enum WorldCenterMode
        {
            Target,
            Camera
        }

        /// <summary>
        /// First segment of every data path built below, e.g. LibNFT/ImageTargets.
        /// </summary>
        static string libName = "LibNFT";

        /// <summary>
        /// Lazily loads one asset of type T from a Resources folder, looked up by the type's simple
        /// name, so the asset file must be named exactly like the class.
        /// </summary>
        public abstract class SingletonScriptableObject<T> : ScriptableObject where T : ScriptableObject
        {
            static T _instance;
            public static T Instance
            {
                get
                {
                    // Unity's bool conversion treats a destroyed object as false, so a destroyed
                    // instance is loaded again; if nothing is found the result stays null and the
                    // load is retried on every access.
                    if (!_instance)
                    {
                        _instance = Resources.Load(typeof(T).Name) as T;
                    }
                    return _instance;
                }
            }
        }

        public static Vector2i ToNFTVector2i(this Vector2Int vector2)
        {
            return new Vector2i(vector2.x, vector2.y);
        }

        public static Vector2f ToNFTVector2f(this Vector2 vector2)
        {
            return new Vector2f(vector2.x, vector2.y);
        }

        public static Vector3f ToNFTVector3f(this Vector3 vector3)
        {
            return new Vector3f(vector3.x, vector3.y, vector3.z);
        }

        /// <summary>
        /// Copies row by row: data_0..data_3 hold row 0 (m00..m03), so the layout is row-major and
        /// matches what ToUnityMatrix4x4 reads back.
        /// </summary>
        public static Matrix44f ToNFTMatrix44f(this Matrix4x4 matrix)
        {
            return new Matrix44f()
            {
                data_0 = matrix.m00,
                data_1 = matrix.m01,
                data_2 = matrix.m02,
                data_3 = matrix.m03,

                data_4 = matrix.m10,
                data_5 = matrix.m11,
                data_6 = matrix.m12,
                data_7 = matrix.m13,

                data_8 = matrix.m20,
                data_9 = matrix.m21,
                data_10 = matrix.m22,
                data_11 = matrix.m23,

                data_12 = matrix.m30,
                data_13 = matrix.m31,
                data_14 = matrix.m32,
                data_15 = matrix.m33
            };
        }

        public static Vector2Int ToUnityVector2Int(this Vector2i vector2)
        {
            return new Vector2Int(vector2.x, vector2.y);
        }

        public static Vector2 ToUnityVector2(this Vector2f vector2)
        {
            return new Vector2(vector2.x, vector2.y);
        }

        public static Vector3 ToUnityVector3(this Vector3f vector3)
        {
            return new Vector3(vector3.x, vector3.y, vector3.z);
        }

        /// <summary>
        /// Inverse of ToNFTMatrix44f: each group of four data fields is set as a row, so converting
        /// one way and back returns the same matrix.
        /// </summary>
        public static Matrix4x4 ToUnityMatrix4x4(this Matrix44f matrix)
        {
            Matrix4x4 unityMatrix = new Matrix4x4();
            unityMatrix.SetRow(0, new Vector4(matrix.data_0, matrix.data_1, matrix.data_2, matrix.data_3));
            unityMatrix.SetRow(1, new Vector4(matrix.data_4, matrix.data_5, matrix.data_6, matrix.data_7));
            unityMatrix.SetRow(2, new Vector4(matrix.data_8, matrix.data_9, matrix.data_10, matrix.data_11));
            unityMatrix.SetRow(3, new Vector4(matrix.data_12, matrix.data_13, matrix.data_14, matrix.data_15));
            return unityMatrix;
        }

        /// <summary>
        /// The Matrix4x4 constructor takes columns, so each Vector4 below is one column built from
        /// m0c..m3c; the sum is element by element, e.g. m00 = 2 plus m00 = 3 gives m00 = 5.
        /// </summary>
        public static Matrix4x4 Add(this Matrix4x4 matrix, Matrix4x4 matrixToAdd)
        {
            return new Matrix4x4(
                new Vector4(matrix.m00 + matrixToAdd.m00, matrix.m10 + matrixToAdd.m10, matrix.m20 + matrixToAdd.m20, matrix.m30 + matrixToAdd.m30),
                new Vector4(matrix.m01 + matrixToAdd.m01, matrix.m11 + matrixToAdd.m11, matrix.m21 + matrixToAdd.m21, matrix.m31 + matrixToAdd.m31),
                new Vector4(matrix.m02 + matrixToAdd.m02, matrix.m12 + matrixToAdd.m12, matrix.m22 + matrixToAdd.m22, matrix.m32 + matrixToAdd.m32),
                new Vector4(matrix.m03 + matrixToAdd.m03, matrix.m13 + matrixToAdd.m13, matrix.m23 + matrixToAdd.m23, matrix.m33 + matrixToAdd.m33)
            );
        }

        /// <summary>
        /// Element-wise difference in the same column order as Add.
        /// </summary>
        public static Matrix4x4 Subtract(this Matrix4x4 matrix, Matrix4x4 matrixToSubtract)
        {
            return new Matrix4x4(
                new Vector4(matrix.m00 - matrixToSubtract.m00, matrix.m10 - matrixToSubtract.m10, matrix.m20 - matrixToSubtract.m20, matrix.m30 - matrixToSubtract.m30),
                new Vector4(matrix.m01 - matrixToSubtract.m01, matrix.m11 - matrixToSubtract.m11, matrix.m21 - matrixToSubtract.m21, matrix.m31 - matrixToSubtract.m31),
                new Vector4(matrix.m02 - matrixToSubtract.m02, matrix.m12 - matrixToSubtract.m12, matrix.m22 - matrixToSubtract.m22, matrix.m32 - matrixToSubtract.m32),
                new Vector4(matrix.m03 - matrixToSubtract.m03, matrix.m13 - matrixToSubtract.m13, matrix.m23 - matrixToSubtract.m23, matrix.m33 - matrixToSubtract.m33)
            );
        }

        /// <summary>
        /// Scales every element, including the bottom row and the translation column, so a factor
        /// of 2 also doubles m33 from 1 to 2.
        /// </summary>
        public static Matrix4x4 MultiplyByNumber(this Matrix4x4 matrix, float number)
        {
            return new Matrix4x4(
                new Vector4(matrix.m00 * number, matrix.m10 * number, matrix.m20 * number, matrix.m30 * number),
                new Vector4(matrix.m01 * number, matrix.m11 * number, matrix.m21 * number, matrix.m31 * number),
                new Vector4(matrix.m02 * number, matrix.m12 * number, matrix.m22 * number, matrix.m32 * number),
                new Vector4(matrix.m03 * number, matrix.m13 * number, matrix.m23 * number, matrix.m33 * number)
            );
        }

        /// <summary>
        /// Extract position from this matrix.
        /// </summary>
        public static Vector3 PositionFromMatrix(this Matrix4x4 matrix)
        {
            Vector3 v;

            // The translation sits in column 3 (m03, m13, m23) of an affine matrix.
            v.x = matrix.m03;
            v.y = matrix.m13;
            v.z = matrix.m23;

            return v;
        }

        /// <summary>
        /// Extract rotation quaternion from this matrix.
        /// </summary>
        public static Quaternion RotationFromMatrix(this Matrix4x4 matrix)
        {
            // Column 2 is the local Z axis and column 1 the local Y axis; LookRotation normalises
            // both, so scale in the matrix does not change the result.
            Vector3 forward;
            forward.x = matrix.m02;
            forward.y = matrix.m12;
            forward.z = matrix.m22;

            Vector3 upwards;
            upwards.x = matrix.m01;
            upwards.y = matrix.m11;
            upwards.z = matrix.m21;

            return Quaternion.LookRotation(forward, upwards);
        }

        /// <summary>
        /// Extract scale from this matrix.
        /// </summary>
        public static Vector3 ScaleFromMatrix(this Matrix4x4 matrix)
        {
            Vector3 v;

            // Length of each basis column; for a TRS with scale (2,1,1) column 0 has length 2,
            // giving x = 2. The bottom-row entry is included, which is 0 for an affine matrix.
            v.x = new Vector4(matrix.m00, matrix.m10, matrix.m20, matrix.m30).magnitude;
            v.y = new Vector4(matrix.m01, matrix.m11, matrix.m21, matrix.m31).magnitude;
            v.z = new Vector4(matrix.m02, matrix.m12, matrix.m22, matrix.m32).magnitude;

            return v;
        }

        /// <summary>
        /// Apply position, rotation, and scale from a matrix to a local transform.
        /// </summary>
        public static void ApplyLocalTRS(this Transform transform, Matrix4x4 matrix)
        {
            // All three values are local, so the matrix is read relative to the transform's
            // parent.
            transform.localPosition = PositionFromMatrix(matrix);
            transform.localRotation = RotationFromMatrix(matrix);
            transform.localScale = ScaleFromMatrix(matrix);
        }

        public static Matrix4x4 ExtractLocalTRS(this Transform transform)
        {
            // Builds the matrix from local values, so passing it to ApplyLocalTRS restores the
            // same local pose when scale is positive.
            return Matrix4x4.TRS(transform.localPosition, transform.localRotation, transform.localScale);
        }

        /// <summary>
        /// Sets a unity matrix onto a local transform.
        /// </summary>
        public static void SetMatrixOnTransform(Transform t, Matrix4x4 mat, bool isTarget, Transform target)
        {
            // Scale is the length of each basis column; a zero-length column gives scale 0 and the
            // divisions below give non-finite values, so the matrix needs non-degenerate axes.
            var scale = new Vector3
            (
              Mathf.Sqrt(mat.GetColumn(0).sqrMagnitude),
              Mathf.Sqrt(mat.GetColumn(1).sqrMagnitude),
              Mathf.Sqrt(mat.GetColumn(2).sqrMagnitude)
            );
            // Dividing each axis by its length leaves a pure rotation in columns 0 to 2.
            Matrix4x4 rotationMatrix = new Matrix4x4();
            rotationMatrix.SetColumn(0, mat.GetColumn(0) / scale.x);
            rotationMatrix.SetColumn(1, mat.GetColumn(1) / scale.y);
            rotationMatrix.SetColumn(2, mat.GetColumn(2) / scale.z);
            // The translation column is multiplied by 2 * t.localScale.y; with localScale.y = 1 a
            // translation of 0.25 becomes 0.5. The w component is scaled too.
            rotationMatrix.SetColumn(3, (mat.GetColumn(3) * t.localScale.y) / 0.5f);
            // Column 3 of the target's world-to-local matrix, scaled by the target's X scale; only
            // the non-target branch subtracts it.
            var trans = target.transform.worldToLocalMatrix.GetColumn(3);
            trans *= target.localScale.x;
            Vector4 newPos = rotationMatrix.GetColumn(3) * target.localScale.x;
            // Both branches change the transform in place: rotation and position are set here,
            // scale after the branch.
            if (isTarget)
            {
                // Uses the negated Y axis as forward and the Z axis as up.
                var rotation = Quaternion.LookRotation(-rotationMatrix.GetColumn(1),
                                                   rotationMatrix.GetColumn(2));
                // Negating quaternion x and y, with position z negated below, mirrors the pose
                // across the XY plane.
                t.localRotation = new Quaternion { w = rotation.w, x = -rotation.x, y = -rotation.y, z = rotation.z };
                t.localPosition = new Vector3(newPos.x, newPos.y, -newPos.z);
            }
            else
            {
                // Uses the Y axis as forward and the negated Z axis as up, the reverse signs of
                // the target branch.
                var rotation = Quaternion.LookRotation(rotationMatrix.GetColumn(1),
                                                    -rotationMatrix.GetColumn(2));
                // Quaternion x is negated and y and z swapped, the same rearrangement applied to
                // the position axes on the next line before the target offset is subtracted.
                t.localRotation = new Quaternion { w = rotation.w, x = -rotation.x, y = rotation.z, z = rotation.y };
                t.localPosition = new Vector3(-newPos.x - trans.x, newPos.z - trans.y, newPos.y - trans.z);
            }
            t.localScale = scale;
        }

        /// <summary>
        /// Same rotation and translation preparation as SetMatrixOnTransform, but without the
        /// target's world-to-local offset or the target's scale on the position.
        /// </summary>
        public static void SetMatrixOnTransformCylinder(Transform t, Matrix4x4 mat, bool isTarget, Transform target)
        {
            var scale = new Vector3
            (
                Mathf.Sqrt(mat.GetColumn(0).sqrMagnitude),
                Mathf.Sqrt(mat.GetColumn(1).sqrMagnitude),
                Mathf.Sqrt(mat.GetColumn(2).sqrMagnitude)
            );
            Matrix4x4 rotationMatrix = new Matrix4x4();
            rotationMatrix.SetColumn(0, mat.GetColumn(0) / scale.x);
            rotationMatrix.SetColumn(1, mat.GetColumn(1) / scale.y);
            rotationMatrix.SetColumn(2, mat.GetColumn(2) / scale.z);
            rotationMatrix.SetColumn(3, (mat.GetColumn(3) * t.localScale.y) / 0.5f);
            Vector4 newPos = rotationMatrix.GetColumn(3);
            // Scale is applied before the branch here, unlike SetMatrixOnTransform, which sets it
            // last.
            t.localScale = scale;
            if (isTarget)
            {
                // Forward is the negated X axis and up the negated Y axis; the mirroring that
                // follows matches SetMatrixOnTransform's target branch.
                var rotation = Quaternion.LookRotation(-rotationMatrix.GetColumn(0),
                                                   -rotationMatrix.GetColumn(1));
                t.localRotation = new Quaternion { w = rotation.w, x = -rotation.x, y = -rotation.y, z = rotation.z };
                t.localPosition = new Vector3(newPos.x, newPos.y, -newPos.z);
            }
            else
            {
                // Sets world, not local, values: the position is the prepared translation column.
                t.position = PositionFromMatrix(rotationMatrix);
                // The target is forced to a fixed world rotation of (0, 90, 180) degrees on every
                // call.
                target.rotation = Quaternion.Euler(0, 90, 180);
                // Rotation comes from the unscaled mat, which is fine since LookRotation
                // normalises, then is turned 180 degrees about world up.
                t.rotation = RotationFromMatrix(mat) * Quaternion.AngleAxis(180, Vector3.up);
            }
        }

        /// <summary>
        /// Load the local .jpg image as Texture2D
        /// </summary>
        public static Texture2D LoadImage(string filePath)
        {
            // Returns null when the file does not exist, so callers must check the result.
            Texture2D tex2D = null;
            if (File.Exists(filePath))
            {
                byte[] fileData = File.ReadAllBytes(filePath);
                // The 2x2 size is only a placeholder; Texture2D.LoadImage resizes the texture to
                // the decoded PNG or JPG.
                tex2D = new Texture2D(2, 2);
                tex2D.LoadImage(fileData);
            }
            return tex2D;
        }

        /// <summary>
        /// Return a platform-specific path to AssetsData directory.
        /// </summary>
        public static string AppDataPath(TargetsType targetsType)
        {
            // Platforms not listed below get this empty string.
            var AssetsDataPath = string.Empty;
            // On Windows Path.Combine joins with a backslash, so the paths below can mix
            // separators, e.g. .../StreamingAssets/LibNFT\ImageTargets/.
            var libNameTargetTypePath = Path.Combine(libName, targetsType.ToString());
            switch (Application.platform)
            {
                case RuntimePlatform.OSXEditor:
                case RuntimePlatform.WindowsPlayer:
                case RuntimePlatform.WindowsEditor:
                    AssetsDataPath = Application.dataPath + "/StreamingAssets/" + libNameTargetTypePath + "/";
                    break;
                // Android points at persistent storage, with no trailing slash, because package
                // assets cannot be read as plain files; SaveFileToAppDataPath copies them there
                // first.
                case RuntimePlatform.Android:
                    AssetsDataPath = Path.Combine(Application.persistentDataPath, libNameTargetTypePath);
                    break;
                case RuntimePlatform.IPhonePlayer:
                    AssetsDataPath = Application.dataPath + "/Raw/" + libNameTargetTypePath + "/";
                    break;
                case RuntimePlatform.OSXPlayer:
                    AssetsDataPath = Application.dataPath + "/Resources/Data/StreamingAssets/" + libNameTargetTypePath + "/";
                    break;
                default:
                    break;
            }
            return AssetsDataPath;
        }

        /// <summary>
        /// Coroutine: it must be run through StartCoroutine, and the file exists only after it
        /// completes.
        /// </summary>
        public static IEnumerator SaveFileToAppDataPath(TargetsType targetsType, string targetName)
        {
            var libNameTargetTypePath = Path.Combine(libName, targetsType.ToString()) + "/";
            //workaround for Android which loads data from .jar package
            using var reader = new UnityWebRequest("jar:file://" + Application.dataPath + "!/assets/" + libNameTargetTypePath + targetName);
            reader.downloadHandler = new DownloadHandlerBuffer();
            yield return reader.SendWebRequest();
            // Only network errors are treated as failure; otherwise whatever bytes were downloaded
            // are written.
            if (!reader.isNetworkError)
            {
                // Same folder AppDataPath returns on Android, so later reads find the copied file.
                var destinationPath = Path.Combine(Application.persistentDataPath, libNameTargetTypePath);
                // Creates any missing folders; existing ones are left as they are.
                Directory.CreateDirectory(destinationPath);
                File.WriteAllBytes(destinationPath + targetName, reader.downloadHandler.data);
            }
            else
            {
                Debug.LogError(reader.error);
            }
        }

        /// <summary>
        /// Returns rotation of device.
        /// </summary>
        public static int GetScreenRotation()
        {
            // On Android the value comes from Display.getRotation through JNI; each using block
            // releases its Java reference.
            if (Application.platform == RuntimePlatform.Android)
            {
                //https://developer.android.com/reference/android/view/Surface
                //https://developer.android.com/reference/android/content/Context#WINDOW_SERVICE
                using (AndroidJavaClass c_Surface = new AndroidJavaClass("android.view.Surface"))
                {
                    using (AndroidJavaClass c_Context = new AndroidJavaClass("android.content.Context"))
                    {
                        using (AndroidJavaObject o_WINDOW_SERVICE = c_Context.GetStatic<AndroidJavaObject>("WINDOW_SERVICE"))
                        {
                            using (AndroidJavaClass c_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                            {
                                using (AndroidJavaObject o_CurrentActivity = c_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
                                {
                                    using (AndroidJavaObject o_WindowManager = o_CurrentActivity.Call<AndroidJavaObject>("getSystemService", o_WINDOW_SERVICE))
                                    {
                                        using (AndroidJavaObject o_Display = o_WindowManager.Call<AndroidJavaObject>("getDefaultDisplay"))
                                        {
                                            int i_Rotation = o_Display.Call<int>("getRotation");

                                            // Compares against the Surface constants read at
                                            // runtime rather than hard-coded numbers; any other
                                            // value gives 0.
                                            if (i_Rotation == c_Surface.GetStatic<int>("ROTATION_0")) return 0;
                                            if (i_Rotation == c_Surface.GetStatic<int>("ROTATION_90")) return 90;
                                            if (i_Rotation == c_Surface.GetStatic<int>("ROTATION_180")) return 180;
                                            if (i_Rotation == c_Surface.GetStatic<int>("ROTATION_270")) return 270;
                                            return 0;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // On iOS the value comes from Screen.orientation with a different mapping: Portrait
            // gives 270 and LandscapeLeft gives 0.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                //https://docs.unity3d.com/ScriptReference/ScreenOrientation.html
                switch (Screen.orientation)
                {
                    case ScreenOrientation.Portrait: return 270;
                    case ScreenOrientation.PortraitUpsideDown: return 90;
                    case ScreenOrientation.LandscapeLeft: return 0;
                    case ScreenOrientation.LandscapeRight: return 180;
                }
            }
            // Other platforms, and iOS orientations not listed such as AutoRotation, report 0.
            return 0;
        }
    }
}
