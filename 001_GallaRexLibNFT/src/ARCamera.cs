/*
 * Drives the AR camera each frame from tracker frames. Awake prepares a material helper, a
 * calibration object and, unless disabled, a background quad parented to the camera. ARSession
 * calls UpdateFrame with each non-empty frame, which does four things in order: it pushes the
 * frame's pixels through ARMaterial, builds projection and texture matrices from the calibration
 * for the current aspect and screen rotation, pins the camera at the origin with that projection,
 * and poses the background quad. Two render paths exist: with legacyRenderPipeline a
 * command-buffer blit draws the camera image before opaque geometry; otherwise the background
 * quad's material draws it. UpdateFrame takes ownership of the frame and disposes it before
 * returning.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;

namespace GallaRex.LibNFT
{
    [RequireComponent(typeof(Camera))]
    public class ARCamera : MonoBehaviour
    {
        /// <summary>
        /// Cached shader property ID, so SetMatrix on the camera material avoids a string lookup
        /// every frame.
        /// </summary>
        private int nameID = Shader.PropertyToID("_TextureRotation");
        private ARMaterial arMat;
        private Material mat;

        private Camera targetCamera;
        /// <summary>
        /// Selects the command-buffer path. Awake turns the video background off when this is set,
        /// so the two paths never run together.
        /// </summary>
        private bool legacyRenderPipeline = false;
        private CommandBuffer commandBuffer;
        private RenderTexture targetTexture;
        private Calibration calibration;
        /// <summary>
        /// Requested capture size. ARSession passes it to the camera device before starting it.
        /// </summary>
        public Vector2Int cameraSize = new Vector2Int(1280, 720);
        /// <summary>
        /// ARSession casts this to int and uses it as the index of the device to open.
        /// </summary>
        public DeviceType cameraIndex = 0;
        public FocusMode cameraFocusMode = FocusMode.ContiniousAuto;

        [SerializeField]
        private bool enableVideoBackground = true;
        /// <summary>
        /// Created in Awake only when the video background is enabled, and null otherwise;
        /// UpdateRender and UpdateFrame check for null.
        /// </summary>
        private BackgroundVideoPlane backgroundPlane;

        void Awake()
		{
            targetCamera = GetComponent<Camera>();
            // Unity's Camera.main returns the first enabled camera with this tag.
            targetCamera.tag = "MainCamera";
            arMat = new ARMaterial();
            calibration = new Calibration();

            if (legacyRenderPipeline)
            {
                enableVideoBackground = false;
            }

            var config = Utils.SingletonScriptableObject<LibNFTConfiguration>.Instance;
            if (config)
			{
                // In Target mode the camera starts at the origin with no rotation.
                if (config.WorldCenterMode == Utils.WorldCenterMode.Target)
                {
                    targetCamera.transform.position = Vector3.zero;
                    targetCamera.transform.rotation = Quaternion.identity;
                }
            }

            if (enableVideoBackground)
            {
                backgroundPlane = new BackgroundVideoPlane();
                backgroundPlane.CreateMesh(targetCamera.transform);
            }
        }

        void OnDestroy()
        {
            // Only the path that built a command buffer has to detach it from the camera before
            // disposing it.
            if (legacyRenderPipeline)
            {
                if (commandBuffer != null)
                {
                    targetCamera.RemoveCommandBuffer(CameraEvent.BeforeForwardOpaque, commandBuffer);
                    commandBuffer.Dispose();
                    arMat.Dispose();
                }

                Destroy(targetTexture);
            } else
            {
                arMat.Dispose();
            }
        }

        /// <summary>
        /// Sized to the camera's pixel viewport: a 1920x1080 screen with rect width 0.5 gives
        /// 960x1080. The texture is created on first access and recreated when that size changes,
        /// after which the command buffer is re-recorded.
        /// </summary>
        public RenderTexture RenderTexture {
            get {
                int width = Screen.width;
                int height = Screen.height;
                Rect rect = targetCamera.rect;
                float targetWidth = width * rect.width;
                float targetHeight = height * rect.height;
                if (targetTexture == null)
                {
                    targetTexture = new RenderTexture((int)targetWidth, (int)targetHeight, 0);
                } else if ((int)targetWidth != targetTexture.width || (int)targetHeight != targetTexture.height)
                {
                    Destroy(targetTexture);
                    targetTexture = new RenderTexture((int)targetWidth, (int)targetHeight, 0);
                    UpdateCommandBuffer();
                }
                return targetTexture;
            }
        }

        /// <summary>
        /// Does nothing until a command buffer exists. It removes every command buffer on the
        /// camera, not just this one, then re-records the material blit into the current target,
        /// followed by a copy into RenderTexture.
        /// </summary>
        private void UpdateCommandBuffer()
        {
            if (commandBuffer != null)
            {
                targetCamera.RemoveAllCommandBuffers();
                commandBuffer.Dispose();
                commandBuffer = new CommandBuffer();
                commandBuffer.Blit(null, BuiltinRenderTextureType.CurrentActive, mat);
                if (RenderTexture != null)
                {
                    commandBuffer.Blit(BuiltinRenderTextureType.CurrentActive, RenderTexture);
                }
                targetCamera.AddCommandBuffer(CameraEvent.BeforeForwardOpaque, commandBuffer);
            }
        }

        /// <summary>
        /// ARMaterial returns the same Material while the frame size and format are unchanged. The
        /// reference comparison therefore skips rebuilding the command buffer or reassigning the
        /// plane material on ordinary frames; a new reference means the texture was recreated.
        /// </summary>
        void UpdateRender(IntPtr image, Frame frame)
        {
            if (legacyRenderPipeline)
            {
                var matTmp = arMat.UpdateByImage(image, frame);
                if (mat == matTmp)
                    return;
                mat = matTmp;

                // Detach and release the previous buffer so that only one blit of the current
                // material stays registered.
                if (commandBuffer != null)
                {
                    targetCamera.RemoveCommandBuffer(CameraEvent.BeforeForwardOpaque, commandBuffer);
                    commandBuffer.Dispose();
                    commandBuffer = null;
                }

                commandBuffer = new CommandBuffer();
                commandBuffer.Blit(null, BuiltinRenderTextureType.CurrentActive, mat);
                targetCamera.AddCommandBuffer(CameraEvent.BeforeForwardOpaque, commandBuffer);
            }
            else
            {
                // With no plane there is nowhere to show the image, so the pixels are not uploaded
                // at all.
                if (!enableVideoBackground)
					return;
                if (backgroundPlane == null)
					return;

                var matTmp = arMat.UpdateByImage(image, frame);
                if (mat == matTmp)
                    return;
                mat = matTmp;
                backgroundPlane.SetMaterial(mat);
            }
        }

        /// <summary>
        /// The frame is disposed both on the empty-image return and at the normal end. Callers must
        /// therefore finish with it before this call; ARSession runs tracker.Process first.
        /// </summary>
        public void UpdateFrame(Frame frame, CameraDevice cameraDevice)
        {
            IntPtr image = frame.FrameData();
            if (image == IntPtr.Zero)
            {
                Debug.Log("[LibNFT] image is null");
                frame.Dispose();
                return;
            }

            UpdateRender(image, frame);

            // The projection and texture matrices both use this rotation and the same aspect.
            int rotation = Utils.GetScreenRotation();
            float aspect = targetCamera.aspect;

            // Calculate projection matrix
            Matrix4x4 projection = Utils.ToUnityMatrix4x4(calibration.ProjectionGL(cameraDevice, targetCamera.nearClipPlane, targetCamera.farClipPlane, aspect, rotation));

            // Calculate texture matrix which will rearrange the texture
            Matrix4x4 texturematrix = Utils.ToUnityMatrix4x4(calibration.ImageProjection(cameraDevice, aspect, rotation));

            // Reset camera's position and rotation, because we are using the projection matrix
            Transform transform = targetCamera.transform;
            transform.position = Vector3.zero;
            transform.rotation = Quaternion.identity;
            // The calibration matrix is transposed before Unity uses it as the projection.
            targetCamera.projectionMatrix = projection.transpose;
            if (legacyRenderPipeline)
            {
                targetCamera.projectionMatrix = projection.transpose * Matrix4x4.identity.inverse;
                mat.SetMatrix(nameID, texturematrix);
            }

            if (enableVideoBackground)
            {
                if (backgroundPlane != null)
                {
                    // The quad's pose combines the inverse projection with the texture matrix, and
                    // SetPose derives scale, orientation and depth from it.
                    Matrix4x4 matrix = projection.inverse * texturematrix.transpose;
                    backgroundPlane.SetPose(matrix);
                }
            }
            frame.Dispose();
        }
    }
}
