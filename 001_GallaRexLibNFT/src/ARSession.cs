/*
 * Owns the native capture pipeline and runs it once per Unity frame. Start gathers the scene's
 * ARCamera, the configuration, and every Target2D and TargetCylinder, including inactive ones. It
 * then calls Init directly, or on Android after camera permission is granted. Init opens the
 * camera, chains the device to the frame streamer and the streamer to the target tracker, loads
 * each target, and starts the three in that order. Only a successful Init sets initialized, which
 * gates both Update and OnDisable. Each Update peeks the latest frame, lets the tracker process
 * it, hands it to ARCamera (which disposes it) and then updates the tracked targets.
 */
using System;
using UnityEngine;
using UnityEngine.Android;

namespace GallaRex.LibNFT
{
    public class ARSession : MonoBehaviour
    {
        public CameraDevice device;
        public FrameStreamer streamer1;
        public TargetTracker tracker;
        private ARCamera arCamera;
        private bool initialized = false;
        private Frame frame;
        private Calibration calibration;
        private Target2D[] targets2D;
        private TargetCylinder[] targetsCylinder;
        private LibNFTConfiguration configuration;

        void RequestPermission()
        {
            if (!Permission.HasUserAuthorizedPermission(Permission.Camera))
            {
                // On denial the callbacks do nothing, so Init never runs and Update stays a no-op.
                AndroidPermissionsManager.RequestPermission(new string[] { Permission.Camera }, new AndroidPermissionCallback(
                    grantedPermission => {this.Init();},
                    deniedPermission => {},
                    deniedPermissionAndDontAskAgain => {}
                    ));
            }
            else
            {
                this.Init();
            }
        }

        void RequestCameraPermissionIOS()
        {
            this.Init();
        }

		void Start ()
        {
            arCamera = FindObjectOfType<ARCamera>();
            configuration = Utils.SingletonScriptableObject<LibNFTConfiguration>.Instance;
            targets2D = FindObjectsOfType<Target2D>(true);
            targetsCylinder = FindObjectsOfType<TargetCylinder>(true);
            // Set before Init, so it is in place before any Update can reach TrackingImageTarget.
            TargetTrackerBehaviour.camera = arCamera.gameObject;
            switch (Application.platform)
            {
                case RuntimePlatform.OSXEditor:
                case RuntimePlatform.OSXPlayer:
                case RuntimePlatform.WindowsPlayer:
                case RuntimePlatform.WindowsEditor:
                    this.Init();
                    break;
                case RuntimePlatform.Android:
                    this.RequestPermission();
                    break;
                case RuntimePlatform.IPhonePlayer:
                    this.RequestCameraPermissionIOS();
                    break;
                default:
                    this.Init();
                    break;
            }
        }

        void Init()
        {
            device = new CameraDevice();
            streamer1 = new FrameStreamer();
            tracker = new TargetTracker();

            Debug.Log("Start LibNFT");
            
            // Size, focus mode and calibration are applied after the device opens and before it
            // starts.
            if (device.OpenWithIndex((int)arCamera.cameraIndex))
            {
                device.SetSize(arCamera.cameraSize.ToNFTVector2i());
                device.SetFocusMode(arCamera.cameraFocusMode);
                device.CameraCalibration();
                streamer1.AttachCamera(device);
                tracker.AttachStreamer(streamer1);

                if (targets2D != null)
                {
                    foreach (Target2D target2D in targets2D)
                    {
                        tracker.LoadTargetBlocked(target2D.Target);
                    }
                }

                if (targetsCylinder != null)
                {
                    foreach (TargetCylinder target in targetsCylinder)
                    {
                        tracker.LoadTargetBlocked(target.Target);
                    }
                }

                // Applied after all targets are loaded and before the tracker starts.
                tracker.SetSimultaneousNum(configuration.SimultaneousNum);

                device.Start();
                streamer1.Start();
                tracker.Start();

                calibration = new Calibration();
                this.initialized = true;
            }
            else
            {
                // On failure all three objects are disposed and initialized stays false, so Update
                // and OnDisable do nothing.
                Debug.LogError("Camera device not found");
                tracker.Dispose();
                streamer1.Dispose();
                device.Dispose();
            }
        }

        void Update()
        {
            if (!initialized)
                return;

            // A zero handle skips processing and rendering, but TrackingImageTarget still runs
            // below.
            frame = new Frame() { cdata_ = streamer1.Peek() };

            if (frame.cdata_ != IntPtr.Zero)
            {
                // Tracking must run before UpdateFrame, because UpdateFrame disposes the frame.
                tracker.Process(frame);
                arCamera.UpdateFrame(frame, device);
            }

            TargetTrackerBehaviour.TrackingImageTarget();
        }

        void OnDisable()
        {
            if (!initialized)
                return;

            // Cleared first, so a repeated disable returns early instead of stopping and disposing
            // twice.
            initialized = false;

            Debug.Log("Stop LibNFT");

            // Stopped in reverse of the start order, then disposed in the same order.
            tracker.Stop();
            streamer1.Stop();
            device.Stop();
            
            tracker.Dispose();
            streamer1.Dispose();
            device.Dispose();
        }
    }
}
