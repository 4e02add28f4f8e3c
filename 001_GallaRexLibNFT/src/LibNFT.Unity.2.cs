/*
 * Declares fixed-layout float matrix structs and P/Invoke bindings to the native "nft" library,
 * whose calibration, camera, frame, frame streamer, target and tracker objects are only reached
 * through opaque IntPtr handles. Each object kind has a _ctor returning a handle and a _dtor that
 * takes it back, and every other binding takes that handle as its first argument. The signatures
 * link the objects: a camera is attached to a streamer, a streamer to a tracker, targets are
 * loaded into a tracker, and a peeked frame can be passed to process. AutoRelease gathers the
 * matching dtor calls so a group of handles can be freed in one Dispose.
 */
using System;
using System.Runtime.InteropServices;

namespace GallaRex.LibNFT {

/// <summary>
/// Sequential layout keeps the fields in declared order so the struct can be copied to and from
/// native memory as it stands; the fields are named r&lt;row&gt;&lt;col&gt;, so the nine floats lie
/// one row after another.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct Matrix33f {
    public float r00;
    public float r01;
    public float r02;
    public float r10;
    public float r11;
    public float r12;
    public float r20;
    public float r21;
    public float r22;
}
/// <summary>
/// Same scheme as Matrix33f with a fourth column (r03, r13, r23), giving twelve floats in three
/// rows; libnft_ITarget_pose returns it by value.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct Matrix34f {
    public float r00;
    public float r01;
    public float r02;
    public float r03;
    public float r10;
    public float r11;
    public float r12;
    public float r13;
    public float r20;
    public float r21;
    public float r22;
    public float r23;
}
/// <summary>
/// Every binding uses the Cdecl calling convention, and the argument and return types must match
/// the native export exactly, since P/Invoke checks nothing beyond the entry point name.
/// </summary>
public static class NativeAPI {
    /// <summary>
    /// Passed as a bare name, so the runtime's DllImport probing adds the platform prefix and
    /// extension when it looks for the file.
    /// </summary>
    public const string LibraryName = "nft";
    /// <summary>
    /// Unlike the other ctors, this one takes an existing pointer, so a calibration is built from
    /// something already held rather than from nothing.
    /// </summary>
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr libnft_Calibration_ctor(IntPtr calib);
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern void libnft_Calibration_dtor(IntPtr obj);
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr libnft_Calibration_getImpl(IntPtr obj);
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
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern Matrix44f libnft_Calibration_getImageProjection(IntPtr calibration, float aspectRatio, int screenRotation);
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern Matrix44f libnft_Calibration_getProjectionGL(IntPtr calibration, float nearPlane, float farPlane, float aspectRatio, int screenRotation);

    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr libnft_Camera_ctor();
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern void libnft_Camera_dtor(IntPtr camera);
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr libnft_Camera_getImpl(IntPtr obj);
    /// <summary>
    /// A bool return with no MarshalAs attribute is marshaled as a 4-byte Win32 BOOL, so the native
    /// function is read as returning an int-sized value where nonzero means true.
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
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern int libnft_Camera_supportedSizeCount(IntPtr obj);
    /// <summary>
    /// Queried together with supportedSizeCount; the int index picks one entry of the list that
    /// count describes.
    /// </summary>
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern Vector2i libnft_Camera_supportedSize(IntPtr obj, int index);
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern bool libnft_Camera_setSize(IntPtr obj, Vector2i size);
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern int libnft_Camera_supportedFrameRateRangeCount(IntPtr obj);
    /// <summary>
    /// Lower and upper bounds come from separate calls that share the same index, so one range is
    /// read with two calls at one index.
    /// </summary>
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern float libnft_Camera_supportedFrameRateRangeLower(IntPtr obj, int index);
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern float libnft_Camera_supportedFrameRateRangeUpper(IntPtr obj, int index);
    /// <summary>
    /// Returns an int, the same type as the index that setFrameRateRange takes.
    /// </summary>
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern int libnft_Camera_frameRateRange(IntPtr obj);
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern bool libnft_Camera_setFrameRateRange(IntPtr obj, int index);
    /// <summary>
    /// The bool argument also goes out as a 4-byte BOOL under the default marshaling.
    /// </summary>
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern bool libnft_Camera_setFlashTorchMode(IntPtr obj, bool on);
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern bool libnft_Camera_setFocusMode(IntPtr camera, FocusMode focusMode);
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern bool libnft_Camera_autoFocus(IntPtr obj);
    /// <summary>
    /// The calibration comes back as a raw handle, which can then be passed to the
    /// libnft_Calibration_* getters.
    /// </summary>
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr libnft_Camera_cameraCalibration(IntPtr camera);

    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr libnft_Frame_ctor();
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern void libnft_Frame_dtor(IntPtr frame);
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr libnft_Frame_getImpl(IntPtr obj);
    /// <summary>
    /// A raw pointer to the pixel data; how to read it depends on getFormat and getSize for the
    /// same frame.
    /// </summary>
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr libnft_Frame_getFrameData(IntPtr frame);
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern PixelFormat libnft_Frame_getFormat(IntPtr frame);
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern Vector2i libnft_Frame_getSize(IntPtr frame);
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern double libnft_Frame_getTimeStamp(IntPtr obj);
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern int libnft_Frame_getIndex(IntPtr obj);
    /// <summary>
    /// The targets come back as one IntPtr; the managed side gets no count or element type from
    /// this signature.
    /// </summary>
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr libnft_Frame_getTargets(IntPtr obj);

    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr libnft_FrameStreamer_ctor();
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern void libnft_FrameStreamer_dtor(IntPtr frameStreamer);
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr libnft_FrameStreamer_getImpl(IntPtr frameStreamer);
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern bool libnft_FrameStreamer_attachCamera(IntPtr frameStreamer, IntPtr camera);
    /// <summary>
    /// Returns a frame handle, which matches the mframe argument of libnft_TargetTracker_process.
    /// </summary>
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr libnft_FrameStreamer_peek(IntPtr frameStreamer);
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern bool libnft_FrameStreamer_start(IntPtr frameStreamer);
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern bool libnft_FrameStreamer_stop(IntPtr frameStreamer);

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
    /// Text is returned as IntPtr rather than string, because a string return makes the marshaler
    /// free the native buffer with CoTaskMemFree; callers convert it with a Marshal.PtrToString*
    /// method.
    /// </summary>
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr libnft_ITarget_getUID(IntPtr obj);
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr libnft_ITarget_getName(IntPtr obj);
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr libnft_ITarget_getMeta(IntPtr obj);
    /// <summary>
    /// The metadata also goes in as a raw pointer, so the caller has to marshal the text and manage
    /// that buffer.
    /// </summary>
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern void libnft_ITarget_setMeta(IntPtr obj, IntPtr meta);
    /// <summary>
    /// Both tryCast bindings return a bare IntPtr typed no further than any other handle, and the
    /// result is then used with the Target2D or TargetCylinder functions.
    /// </summary>
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr libnft_ITarget_tryCastToTarget2D(IntPtr obj);
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr libnft_ITarget_tryCastToTargetCylinder(IntPtr obj);
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr libnft_ITarget_type(IntPtr obj);
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern TrackingStatus libnft_ITarget_status(IntPtr obj);
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern Matrix34f libnft_ITarget_pose(IntPtr obj);
    /// <summary>
    /// The parameter name says Target2D, but this is an ITarget binding and accepts any target
    /// handle the native side takes.
    /// </summary>
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern Matrix44f libnft_ITarget_poseGL(IntPtr libnft_Target2D);

    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr libnft_Target2D_ctor();
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr libnft_Target2D_ctor1(IntPtr other);
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern void libnft_Target2D_dtor(IntPtr obj);
    /// <summary>
    /// The string arguments use the default DllImport character set, so they are converted to
    /// native narrow strings for the length of the call only.
    /// </summary>
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern void libnft_Target2D_setup(IntPtr libnft_Target2D, string path, StorageType storageType, string name);
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern Vector2f libnft_Target2D_size(IntPtr obj);

    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr libnft_TargetCylinder_ctor();
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr libnft_TargetCylinder_ctor1(IntPtr other);
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern void libnft_TargetCylinder_dtor(IntPtr obj);
    /// <summary>
    /// The same as Target2D setup plus a Vector3f parameters argument passed by value.
    /// </summary>
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern void libnft_TargetCylinder_setup(IntPtr obj, string path, StorageType storage_type, string name, Vector3f parameters);
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern Vector2f libnft_TargetCylinder_size(IntPtr obj);

    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr libnft_TargetTracker_ctor();
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern void libnft_TargetTracker_dtor(IntPtr targetTracker);
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr libnft_TargetTracker_getImpl(IntPtr obj);
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern int libnft_TargetTracker_getSimultaneousNum(IntPtr obj);
    /// <summary>
    /// Returns a bool, so the caller can tell whether the native side accepted the new count.
    /// </summary>
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern bool libnft_TargetTracker_setSimultaneousNum(IntPtr targetTracker, int num);
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern void libnft_TargetTracker_process(IntPtr targetTracker, IntPtr mframe);
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern bool libnft_TargetTracker_loadTargetBlocked(IntPtr targetTracker, IntPtr target);
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern bool libnft_TargetTracker_attachStreamer(IntPtr targetTracker, IntPtr streamer);
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern bool libnft_TargetTracker_start(IntPtr targetTracker);
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern bool libnft_TargetTracker_stop(IntPtr targetTracker);
    /// <summary>
    /// clearAll takes only the tracker handle and returns nothing, so the caller gets no success
    /// value from it.
    /// </summary>
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern void libnft_TargetTracker_clearAll(IntPtr obj);

    /// <summary>
    /// Collects cleanup callbacks and runs them in Dispose, so a using block can free every native
    /// handle registered in it.
    /// </summary>
    public class AutoRelease : System.IDisposable {
        /// <summary>
        /// Created on the first Add; null means nothing is registered yet or Dispose has already
        /// run.
        /// </summary>
        System.Collections.Generic.List<System.Action> actions;
        public void Add(System.Action deleter) {
            if (actions == null) actions = new System.Collections.Generic.List<System.Action>();
            actions.Add(deleter);
        }
        /// <summary>
        /// The value passes straight through, so a ctor call can be wrapped inline, e.g. var cam =
        /// ar.Add(NativeAPI.libnft_Camera_ctor(), NativeAPI.libnft_Camera_dtor). A default value
        /// (IntPtr.Zero for a handle) is returned without registering a deleter, so a failed ctor
        /// never reaches a dtor.
        /// </summary>
        public T Add<T>(T p, System.Action<T> deleter) {
            if (p.Equals(default(T))) return p;
            if (actions == null) actions = new System.Collections.Generic.List<System.Action>();
            // The lambda captures p, so the deleter gets the exact value that was registered even
            // if the caller's variable changes later.
            actions.Add(()=>deleter(p));
            return p;
        }
        /// <summary>
        /// Deleters run in the order they were added, not in reverse, so a handle that must be
        /// freed before another has to be registered first. After the loop the list is set to null,
        /// so a second Dispose does nothing. If a deleter throws, the loop stops before that line,
        /// and the list is left in place.
        /// </summary>
        public void Dispose() {
            if (actions != null) {
                foreach (var action in actions) {
                    action();
                }
                actions = null;
            }
        }
    }
}
}//namespace
