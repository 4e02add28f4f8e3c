/*
 * Declares the managed entry points into a native tracking library linked into the app itself,
 * plus a small helper for freeing the native objects it hands out. Each native object is an opaque
 * IntPtr handle: a ctor call creates it, the matching dtor frees it, and every other call takes
 * that handle as its first argument. The handles plug into each other: attachCamera takes a Camera
 * handle, attachStreamer takes a FrameStreamer handle, process takes a frame handle, and
 * loadTargetBlocked takes a target handle. AutoRelease collects the dtor calls for handles made
 * during one piece of work and runs them all when disposed, so a using block can release them
 * together.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace GallaRex.LibNFT
{
    public static class NativeAPI_IOS
    {
        /// <summary>
        /// "__Internal" makes the Mono/IL2CPP runtime look the symbols up in the main executable
        /// instead of loading a separate dynamic library, which is how statically linked native
        /// code is reached on iOS.
        /// </summary>
        public const string LibraryName = "__Internal";

        /// <summary>
        /// Deleters run in the order they were added, not in reverse, so a handle that another
        /// handle depends on is freed first if it was registered first.
        /// </summary>
        public class AutoRelease : IDisposable
        {

            /// <summary>
            /// Registers a cleanup that takes no handle, for example one that frees a buffer made
            /// with Marshal.AllocHGlobal.
            /// </summary>
            public void Add(Action deleter)
            {
                if (actions == null)
                {
                    actions = new List<Action>();
                }
                actions.Add(deleter);
            }

            /// <summary>
            /// Returns p unchanged so creation can be wrapped inline, as in
            /// ar.Add(libnft_Camera_ctor(), libnft_Camera_dtor). When p equals default(T), which is
            /// IntPtr.Zero for handles, nothing is registered, so a creation that yields zero never
            /// reaches the deleter.
            /// </summary>
            public T Add<T>(T p, Action<T> deleter)
            {
                if (p.Equals(default(T)))
                {
                    return p;
                }
                if (actions == null)
                {
                    actions = new List<Action>();
                }
                // The lambda captures p, so the deleter later receives exactly the value returned
                // here.
                actions.Add(()=>{deleter(p);});
                return p;
            }

            public void Dispose()
            {
                if (actions != null)
                {
                    foreach (Action deleter in actions)
                    {
                        deleter();
                    }
                    // Setting the list to null makes a second Dispose do nothing, and a later Add
                    // starts a new list, so the instance can be reused.
                    actions = null;
                }
            }

            /// <summary>
            /// Created on the first Add; null means nothing is registered.
            /// </summary>
            private List<Action> actions;
        }

        // Calibration

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr libnft_Calibration_ctor(IntPtr calib);

        /// <summary>
        /// Has the Action&lt;IntPtr&gt; shape, so it can be passed straight to AutoRelease.Add as
        /// the deleter for a handle from libnft_Calibration_ctor.
        /// </summary>
        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libnft_Calibration_dtor(IntPtr obj);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr libnft_Calibration_getImpl(IntPtr obj);

        /// <summary>
        /// These struct results are returned by value, so the managed Vector2i, Vector2f and
        /// Vector4f layouts must match the native return types field for field.
        /// </summary>
        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern Vector2i libnft_Calibration_getSize(IntPtr obj);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern Vector2f libnft_Calibration_getFocalLength(IntPtr obj);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern Vector2f libnft_Calibration_getPrincipalPoint(IntPtr obj);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern Vector4f libnft_Calibration_getDistortionParameters(IntPtr obj);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libnft_Calibration_getRotation(IntPtr obj);

        /// <summary>
        /// screenRotation is passed as a plain int; both projection calls take the aspect ratio
        /// from the caller rather than reading it from the calibration handle.
        /// </summary>
        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern Matrix44f libnft_Calibration_getImageProjection(IntPtr calibration, float aspectRatio, int screenRotation);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern Matrix44f libnft_Calibration_getProjectionGL(IntPtr calibration, float nearPlane, float farPlane, float aspectRatio, int screenRotation);

        // Camera

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr libnft_Camera_ctor();

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libnft_Camera_dtor(IntPtr camera);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr libnft_Camera_getImpl(IntPtr obj);

        /// <summary>
        /// With no MarshalAs attribute, a bool return is marshalled as a 4-byte value, so the
        /// native side must return a 4-byte value for the result to be read correctly.
        /// </summary>
        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool libnft_Camera_open(IntPtr camera, int cameraIndex);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool libnft_Camera_start(IntPtr camera);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool libnft_Camera_stop(IntPtr camera);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool libnft_Camera_close(IntPtr camera);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern Vector2i libnft_Camera_size(IntPtr camera);

        /// <summary>
        /// Count and indexed getter form a pair: valid indexes for libnft_Camera_supportedSize run
        /// from 0 to count minus 1, so a count of 3 allows 0, 1 and 2.
        /// </summary>
        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libnft_Camera_supportedSizeCount(IntPtr obj);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern Vector2i libnft_Camera_supportedSize(IntPtr obj, int index);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool libnft_Camera_setSize(IntPtr obj, Vector2i size);

        /// <summary>
        /// Lower and upper bounds are read separately with the same index, so one range is fetched
        /// by calling both with one index below this count.
        /// </summary>
        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libnft_Camera_supportedFrameRateRangeCount(IntPtr obj);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern float libnft_Camera_supportedFrameRateRangeLower(IntPtr obj, int index);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern float libnft_Camera_supportedFrameRateRangeUpper(IntPtr obj, int index);

        /// <summary>
        /// Returns an int, the same kind of value libnft_Camera_setFrameRateRange takes as its
        /// index.
        /// </summary>
        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libnft_Camera_frameRateRange(IntPtr obj);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool libnft_Camera_setFrameRateRange(IntPtr obj, int index);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool libnft_Camera_setFlashTorchMode(IntPtr obj, bool on);

        /// <summary>
        /// FocusMode crosses as its underlying int in declaration order, so Normal is 0 and Macro
        /// is 4; reordering the enum changes what the native side receives.
        /// </summary>
        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool libnft_Camera_setFocusMode(IntPtr camera, FocusMode focusMode);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool libnft_Camera_autoFocus(IntPtr obj);

        /// <summary>
        /// Returns a handle that can be passed to the libnft_Calibration getters above.
        /// </summary>
        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr libnft_Camera_cameraCalibration(IntPtr camera);

        // Frame

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr libnft_Frame_ctor();

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libnft_Frame_dtor(IntPtr frame);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr libnft_Frame_getImpl(IntPtr obj);

        /// <summary>
        /// Returns a raw pointer with no length; the byte count follows from format and size. For
        /// tightly packed rows, a 640x480 NV21 frame is 307200 Y bytes plus 153600 chroma bytes,
        /// 460800 in all, and PIX_FMT_RGBA8 at the same size is 1228800.
        /// </summary>
        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr libnft_Frame_getFrameData(IntPtr frame);

        /// <summary>
        /// The int returned is read as PixelFormat in declaration order, PIX_FMT_UNK being 0.
        /// </summary>
        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern PixelFormat libnft_Frame_getFormat(IntPtr frame);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern Vector2i libnft_Frame_getSize(IntPtr frame);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern double libnft_Frame_getTimeStamp(IntPtr obj);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libnft_Frame_getIndex(IntPtr obj);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr libnft_Frame_getTargets(IntPtr obj);

        // FrameStreamer

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr libnft_FrameStreamer_ctor();

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libnft_FrameStreamer_dtor(IntPtr frameStreamer);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr libnft_FrameStreamer_getImpl(IntPtr frameStreamer);

        /// <summary>
        /// Takes a Camera handle from libnft_Camera_ctor.
        /// </summary>
        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool libnft_FrameStreamer_attachCamera(IntPtr frameStreamer, IntPtr camera);

        /// <summary>
        /// Returns a frame handle, which libnft_TargetTracker_process and the libnft_Frame getters
        /// accept.
        /// </summary>
        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr libnft_FrameStreamer_peek(IntPtr frameStreamer);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool libnft_FrameStreamer_start(IntPtr frameStreamer);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool libnft_FrameStreamer_stop(IntPtr frameStreamer);
        
        // ITarget

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr libnft_ITarget_ctor();

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr libnft_ITarget_ctor1(IntPtr other);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libnft_ITarget_dtor(IntPtr obj);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr libnft_ITarget_getImpl(IntPtr obj);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libnft_ITarget_getRuntimeID(IntPtr obj);

        /// <summary>
        /// UID, name and meta come back as raw pointers rather than string, so the marshaller
        /// neither converts nor frees them; the caller reads them itself, for example with
        /// Marshal.PtrToStringAnsi.
        /// </summary>
        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr libnft_ITarget_getUID(IntPtr obj);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr libnft_ITarget_getName(IntPtr obj);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr libnft_ITarget_getMeta(IntPtr obj);

        /// <summary>
        /// Takes a pointer, so a managed string must first be copied into native memory, for
        /// example with Marshal.StringToHGlobalAnsi, whose buffer can then be released through an
        /// AutoRelease deleter.
        /// </summary>
        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libnft_ITarget_setMeta(IntPtr obj, IntPtr meta);

        /// <summary>
        /// If the result is IntPtr.Zero, AutoRelease.Add&lt;T&gt; registers no deleter for it.
        /// </summary>
        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr libnft_ITarget_tryCastToTarget2D(IntPtr obj);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr libnft_ITarget_tryCastToTargetCylinder(IntPtr obj);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr libnft_ITarget_type(IntPtr obj);

        /// <summary>
        /// Negative results are meaningful here: -1 reads as TRACKING_LOST, 0 as
        /// TRACKING_RELOCALIZED and 1 as TRACKING_GOOD.
        /// </summary>
        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern TrackingStatus libnft_ITarget_status(IntPtr obj);

        /// <summary>
        /// libnft_ITarget_pose returns a 3x4 matrix, while libnft_ITarget_poseGL below returns a
        /// 4x4 one.
        /// </summary>
        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern Matrix34f libnft_ITarget_pose(IntPtr obj);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern Matrix44f libnft_ITarget_poseGL(IntPtr libnft_Target2D);

        // Target2D

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr libnft_Target2D_ctor();

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr libnft_Target2D_ctor1(IntPtr other);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libnft_Target2D_dtor(IntPtr obj);

        /// <summary>
        /// The two strings are copied into temporary native buffers for the call and freed when it
        /// returns; storageType crosses as an int, APP being 0 and StreamingAssets 5.
        /// </summary>
        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libnft_Target2D_setup(IntPtr libnft_Target2D, string path, StorageType storageType, string name);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern Vector2f libnft_Target2D_size(IntPtr obj);

        // TargetCylinder

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr libnft_TargetCylinder_ctor();

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr libnft_TargetCylinder_ctor1(IntPtr other);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libnft_TargetCylinder_dtor(IntPtr obj);

        /// <summary>
        /// Same string and StorageType marshalling as libnft_Target2D_setup, plus a Vector3f passed
        /// by value.
        /// </summary>
        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libnft_TargetCylinder_setup(IntPtr obj, string path, StorageType storage_type, string name, Vector3f parameters);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern Vector2f libnft_TargetCylinder_size(IntPtr obj);

        // TargetTracker

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr libnft_TargetTracker_ctor();

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libnft_TargetTracker_dtor(IntPtr targetTracker);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr libnft_TargetTracker_getImpl(IntPtr obj);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libnft_TargetTracker_getSimultaneousNum(IntPtr obj);

        /// <summary>
        /// The requested count travels as a plain int, and the bool result reports whether the
        /// native side accepted it.
        /// </summary>
        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool libnft_TargetTracker_setSimultaneousNum(IntPtr targetTracker, int num);

        /// <summary>
        /// Takes a frame handle, such as one from libnft_FrameStreamer_peek or libnft_Frame_ctor.
        /// </summary>
        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libnft_TargetTracker_process(IntPtr targetTracker, IntPtr mframe);

        /// <summary>
        /// Takes a target handle from any of the target ctors, since all of them return an IntPtr.
        /// </summary>
        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool libnft_TargetTracker_loadTargetBlocked(IntPtr targetTracker, IntPtr target);

        /// <summary>
        /// Takes a FrameStreamer handle, completing the chain from camera to streamer to tracker.
        /// </summary>
        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool libnft_TargetTracker_attachStreamer(IntPtr targetTracker, IntPtr streamer);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool libnft_TargetTracker_start(IntPtr targetTracker);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool libnft_TargetTracker_stop(IntPtr targetTracker);

        /// <summary>
        /// Unlike the start and stop calls, clearAll returns nothing, so a caller gets no success
        /// flag from it.
        /// </summary>
        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libnft_TargetTracker_clearAll(IntPtr obj);
    }
}
