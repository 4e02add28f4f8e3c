/*
 * Wraps native camera and tracking objects for Unity. Each wrapper class holds a pointer to a
 * native object and forwards its methods to native entry points. It uses the NativeAPI_IOS binding
 * when the app runs as an iPhone player and NativeAPI everywhere else. RefBase owns the pointer
 * and its two release functions, frees it on Dispose or finalization, and makes any later use
 * throw. Objects are connected only by their native handles: AttachCamera gives a streamer a
 * camera's handle, AttachStreamer gives a tracker a streamer's handle, and LoadTargetBlocked gives
 * it a target's. Calibration returns 4x4 projections as Matrix44f values.
 */
namespace GallaRex.LibNFT
{
    using System;
    using System.Runtime.InteropServices;
    using UnityEngine;
    using AOT;

    /// <summary>
    /// Sixteen floats laid out sequentially with no other instance fields, so the struct matches a
    /// native block of 16 consecutive floats and can be returned by value from the native getters,
    /// such as the projection calls in Calibration. Which element is a row or a column is decided
    /// by the native side, not by this type.
    /// </summary>
    [StructLayoutAttribute(LayoutKind.Sequential)]
    public struct Matrix44f {
        /// <summary>
        /// First of the sixteen elements: data_0 through data_15 map to indices 0 through 15 of the
        /// data property. They must stay declared in this order, because sequential layout places
        /// fields in declaration order.
        /// </summary>
        public float data_0;
        public float data_1;
        public float data_2;
        public float data_3;
        public float data_4;
        public float data_5;
        public float data_6;
        public float data_7;
        public float data_8;
        public float data_9;
        public float data_10;
        public float data_11;
        public float data_12;
        public float data_13;
        public float data_14;
        public float data_15;
        /// <summary>
        /// Computed view over the sixteen fields; being a property, it adds no storage to the
        /// marshaled layout.
        /// </summary>
        public float[] data {
            get {
                // Builds a fresh array on every read, so editing the returned array does not
                // change the matrix. Write it back through the setter, for example var a = m.data;
                // a[12] = 1f; m.data = a;
                return new float[]{data_0, data_1, data_2, data_3, data_4, data_5, data_6, data_7, data_8, data_9, data_10, data_11, data_12, data_13, data_14, data_15};
            }
            set {
                // Only an array of exactly 16 elements is accepted. A 9- or 17-element array
                // throws ArgumentException before any field changes, and a null array throws
                // NullReferenceException when Length is read.
                if (value.Length != 16)
                    throw new System.ArgumentException();
                // Copies element i into data_i. Because Matrix44f is a struct, this changes only
                // the variable the setter is called on, not copies already held elsewhere.
                data_0 = value[0];
                data_1 = value[1];
                data_2 = value[2];
                data_3 = value[3];
                data_4 = value[4];
                data_5 = value[5];
                data_6 = value[6];
                data_7 = value[7];
                data_8 = value[8];
                data_9 = value[9];
                data_10 = value[10];
                data_11 = value[11];
                data_12 = value[12];
                data_13 = value[13];
                data_14 = value[14];
                data_15 = value[15];
            }
        }
        /// <summary>
        /// Takes the elements in index order, so argument k becomes data_k and data[k].
        /// </summary>
        public Matrix44f(float data_0, float data_1, float data_2, float data_3, float data_4, float data_5, float data_6, float data_7, float data_8, float data_9, float data_10, float data_11, float data_12, float data_13, float data_14, float data_15) {
            this.data_0 = data_0;
            this.data_1 = data_1;
            this.data_2 = data_2;
            this.data_3 = data_3;
            this.data_4 = data_4;
            this.data_5 = data_5;
            this.data_6 = data_6;
            this.data_7 = data_7;
            this.data_8 = data_8;
            this.data_9 = data_9;
            this.data_10 = data_10;
            this.data_11 = data_11;
            this.data_12 = data_12;
            this.data_13 = data_13;
            this.data_14 = data_14;
            this.data_15 = data_15;
        }
    }

    // Base class of the native object wrappers
    public abstract class RefBase : IDisposable {
        // Corresponding native address
        internal IntPtr cdata_;
        // Unmanaged function pointer of cdata's destructor
        internal Action<IntPtr> deleter_;
		/// <summary>
		/// Release function used instead of deleter_ when running as an iPhone player. Constructors
		/// pass NativeAPI's destructor as deleter and NativeAPI_IOS's as deleter2, so the platform
		/// check at release time picks the binding that created the object.
		/// </summary>
		internal Action<IntPtr> deleter2_;
        /// <summary>
        /// Optional function that yields another handle to the same native object; CloneObject
        /// reads it, and release clears it. It starts null.
        /// </summary>
        internal Retainer retainer_ = null;
		// Return a clone of an object. It is a virtual function called by a public function.
		protected abstract object CloneObject();
        // Constructor of RefBase used by Reference-type objects
        internal RefBase (IntPtr cdata, Action<IntPtr> deleter, Action<IntPtr> deleter2) {
            // The pointer may be IntPtr.Zero here. Subclasses whose default constructor creates a
            // native object store its pointer into cdata_ after this base constructor has run, so
            // the deleters are already in place by then.
            cdata_  = cdata;			
            deleter_ = deleter;
			deleter2_ = deleter2;
        }
        // Native object address
        internal IntPtr cdata {
            // Every forwarding method reads the handle through this getter. After Dispose or
            // finalization, or on a wrapper that never got a native object, any call throws
            // ObjectDisposedException naming the concrete type, and IntPtr.Zero is never handed to
            // native code.
            get{
                if (cdata_ == IntPtr.Zero)
                    throw new ObjectDisposedException(this.GetType().FullName);
                return cdata_;
            }
        }
        // Finalizer
        ~RefBase () {
            // Releases only when both a pointer and a release function are present. The platform
            // check chooses deleter2_ on iPhone players and deleter_ elsewhere, matching the
            // binding used in the constructors.
            if (cdata_ != IntPtr.Zero && deleter_ != null) {
                if (Application.platform != RuntimePlatform.IPhonePlayer) {
                    deleter_(cdata_);
                } else {
                    deleter2_(cdata_);
                }
                // Clearing the fields marks the wrapper released, so the cdata getter throws from
                // now on and any later release attempt does nothing.
                cdata_   = IntPtr.Zero;
                deleter_ = null;
    			deleter2_ = null;
    			retainer_ = null;
            }
        }
        // Dellocate the actual object
        public void Dispose () {
            // Same release steps as the finalizer. A second Dispose finds cdata_ zero and frees
            // nothing, so this wrapper releases its handle at most once.
            if (cdata_ != IntPtr.Zero && deleter_ != null) {
                if (Application.platform != RuntimePlatform.IPhonePlayer) {
                    deleter_(cdata_);
                } else {
                    deleter2_(cdata_);
                }
                cdata_   = IntPtr.Zero;
                deleter_ = null;
    			deleter2_ = null;
    			retainer_ = null;
            }
            // Runs even when nothing was released, because in either case the handle is gone or
            // was never held and the finalizer has nothing left to do.
            GC.SuppressFinalize(this);
        }
    	// Return a clone of an object
    	public RefBase Clone () {
    		// Dispatches to the subclass's CloneObject, so calling Clone through a RefBase
    		// reference still yields a wrapper of the runtime type.
    		return (RefBase)CloneObject();
    	}
        // Retainer of cdata's reference counter
        internal delegate void Retainer (IntPtr This, out IntPtr Return);
    }

    // CameraDevice provides video capture functionality.
    public class CameraDevice : RefBase {
    
        //Default constructor
        public CameraDevice () : base(IntPtr.Zero, NativeAPI.libnft_Camera_dtor, NativeAPI_IOS.libnft_Camera_dtor) {
            // Creates the native camera after the base constructor has stored both destructors.
            // The AutoRelease scope is disposed as soon as the call returns, and every native call
            // below uses the same pattern.
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                using (new NativeAPI_IOS.AutoRelease())
                    cdata_ = NativeAPI_IOS.libnft_Camera_ctor();
            } else {
                using (new NativeAPI.AutoRelease())
                    cdata_ = NativeAPI.libnft_Camera_ctor();
            }

        }
        
        // Factory
        internal CameraDevice (IntPtr cdata, Action<IntPtr> deleter, Action<IntPtr> deleter2) : base(cdata, deleter, deleter2) {			
        }
        
        // Return a clone of an object.
        protected override object CloneObject() {
            // When no retainer is set, out0 stays IntPtr.Zero and the clone holds no native
            // object, so any call on it throws ObjectDisposedException. Reading cdata here also
            // throws if this wrapper is already released.
            IntPtr out0 = IntPtr.Zero;
            if (retainer_ != null)
                retainer_(cdata, out out0);
            return new CameraDevice(out0, deleter_, deleter2_);
        }
        
        
        // Return a clone of an object.
        public new CameraDevice Clone() {
 			// Hides RefBase.Clone to return the concrete type; the cast cannot fail because
 			// CloneObject builds a CameraDevice.
 			return (CameraDevice)CloneObject();
        }
        

        //Open the camera device with the given index
        public virtual bool OpenWithIndex(int cameraIndex) {
            // The index goes straight to native code with no range check in this wrapper, and the
            // native boolean comes back unchanged.
            bool ret;
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                using (new NativeAPI_IOS.AutoRelease())
                    ret = NativeAPI_IOS.libnft_Camera_open(cdata, cameraIndex);
                return ret;
            } else {
                using (new NativeAPI.AutoRelease())
                    ret =  NativeAPI.libnft_Camera_open(cdata, cameraIndex);
                return ret;
            }
        }
        
        //Begin/Resume the video capturing
        public virtual bool Start() {
            // Reads cdata first, so calling Start after Dispose throws ObjectDisposedException
            // before any native code runs.
            bool ret;
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                using (new NativeAPI_IOS.AutoRelease())
                    ret =  NativeAPI_IOS.libnft_Camera_start(cdata);
                return ret;
            } else {
                using (new NativeAPI.AutoRelease())
                    ret =  NativeAPI.libnft_Camera_start(cdata);
                return ret;
            }
        }
        
        //Stop the video capturing
        public virtual void Stop() {
            // Returns nothing, so unlike Start there is no native result to check.
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                using (new NativeAPI_IOS.AutoRelease())
                    NativeAPI_IOS.libnft_Camera_stop(cdata);
            } else {
                using (new NativeAPI.AutoRelease())
                    NativeAPI.libnft_Camera_stop(cdata);
            }
        }
        
        //Close the camera device
        public virtual void Close() {
            // Forwards to the native close call. The wrapper keeps its handle, so Dispose is still
            // needed to release it.
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                using (new NativeAPI_IOS.AutoRelease())
                    NativeAPI_IOS.libnft_Camera_close(cdata);
            } else {
                using (new NativeAPI.AutoRelease())
                    NativeAPI.libnft_Camera_close(cdata);
            }
        }
        
        //Get the video size.
        public virtual Vector2i Size() {
            // The size comes back by value, so the Vector2i is a copy that a later SetSize does
            // not update.
            Vector2i ret;
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                using (new NativeAPI_IOS.AutoRelease())
                    ret =  NativeAPI_IOS.libnft_Camera_size(cdata);
                return ret;
            } else {
                using (new NativeAPI.AutoRelease())
                    ret =  NativeAPI.libnft_Camera_size(cdata);
                return ret;
            }
        }
        
        //Get the number of supported video sizes
        public virtual int SupportedSizeCount() {
            // Used with SupportedSize to enumerate the listed sizes by index, counting from 0.
            // This wrapper does not check that count against the index itself.
            int ret;
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                using (new NativeAPI_IOS.AutoRelease())
                    ret =  NativeAPI_IOS.libnft_Camera_supportedSizeCount(cdata);
                return ret;
            } else {
                using (new NativeAPI.AutoRelease())
                    ret =  NativeAPI.libnft_Camera_supportedSizeCount(cdata);
                return ret;
            }
        }
        
        //Get the video size at the given index
        public virtual Vector2i SupportedSize(int index) {
            // There is no range check here; an index outside what SupportedSizeCount reports is
            // left to native code.
            Vector2i ret;
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                using (new NativeAPI_IOS.AutoRelease())
                    ret =  NativeAPI_IOS.libnft_Camera_supportedSize(cdata, index);
                return ret;
            } else {
                using (new NativeAPI.AutoRelease())
                    ret =  NativeAPI.libnft_Camera_supportedSize(cdata, index);
                return ret;
            }
        }
        
        //Set the new video size.
        public virtual bool SetSize(Vector2i size) {
            // The size is passed by value, and the native boolean is returned unchanged.
            bool ret;
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                using (new NativeAPI_IOS.AutoRelease())
                    ret =  NativeAPI_IOS.libnft_Camera_setSize(cdata, size);
                return ret;
            } else {
                using (new NativeAPI.AutoRelease())
                    ret =  NativeAPI.libnft_Camera_setSize(cdata, size);
                return ret;
            }
        }
        
        /// <summary>
        /// Counts the frame-rate ranges that SupportedFrameRateRangeLower,
        /// SupportedFrameRateRangeUpper and SetFrameRateRange address by index.
        /// </summary>
        public virtual int SupportedFrameRateRangeCount() {
            int ret;
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                using (new NativeAPI_IOS.AutoRelease())
                    ret =  NativeAPI_IOS.libnft_Camera_supportedFrameRateRangeCount(cdata);
                return ret;
            } else {
                using (new NativeAPI.AutoRelease())
                    ret =  NativeAPI.libnft_Camera_supportedFrameRateRangeCount(cdata);
                return ret;
            }
        }
        
        /// <summary>
        /// Lower bound of the range at index; read it together with SupportedFrameRateRangeUpper at
        /// the same index to get the whole range.
        /// </summary>
        public virtual float SupportedFrameRateRangeLower(int index) {
            float ret;
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                using (new NativeAPI_IOS.AutoRelease())
                    ret =  NativeAPI_IOS.libnft_Camera_supportedFrameRateRangeLower(cdata, index);
                return ret;
            } else {
                using (new NativeAPI.AutoRelease())
                    ret =  NativeAPI.libnft_Camera_supportedFrameRateRangeLower(cdata, index);
                return ret;
            }
        }
        
        /// <summary>
        /// Upper bound of the range at index, paired with SupportedFrameRateRangeLower.
        /// </summary>
        public virtual float SupportedFrameRateRangeUpper(int index) {
            float ret;
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                using (new NativeAPI_IOS.AutoRelease())
                    ret =  NativeAPI_IOS.libnft_Camera_supportedFrameRateRangeUpper(cdata, index);
                return ret;
            } else {
                using (new NativeAPI.AutoRelease())
                    ret =  NativeAPI.libnft_Camera_supportedFrameRateRangeUpper(cdata, index);
                return ret;
            }
        }
        
        /// <summary>
        /// Returns an int, like the index SetFrameRateRange takes, not a float bound.
        /// </summary>
        public virtual int FrameRateRange() {
            int ret;
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                using (new NativeAPI_IOS.AutoRelease())
                    ret =  NativeAPI_IOS.libnft_Camera_frameRateRange(cdata);
                return ret;
            } else {
                using (new NativeAPI.AutoRelease())
                    ret =  NativeAPI.libnft_Camera_frameRateRange(cdata);
                return ret;
            }
        }

        /// <summary>
        /// The index is forwarded without a range check, and the native result is returned
        /// unchanged.
        /// </summary>
        public virtual bool SetFrameRateRange(int index) {
            bool ret;
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                using (new NativeAPI_IOS.AutoRelease())
                    ret =  NativeAPI_IOS.libnft_Camera_setFrameRateRange(cdata, index);
                return ret;
            } else {
                using (new NativeAPI.AutoRelease())
                    ret =  NativeAPI.libnft_Camera_setFrameRateRange(cdata, index);
                return ret;
            }
        }
        
        /// <summary>
        /// The flag is passed as a C# bool; how it is marshaled is fixed by the native
        /// declarations.
        /// </summary>
        public virtual bool SetFlashTorchMode(bool on) {
            bool ret;
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                using (new NativeAPI_IOS.AutoRelease())
                    ret =  NativeAPI_IOS.libnft_Camera_setFlashTorchMode(cdata, on);
                return ret;
            } else {
                using (new NativeAPI.AutoRelease())
                    ret =  NativeAPI.libnft_Camera_setFlashTorchMode(cdata, on);
                return ret;
            }
        }
        
        /// <summary>
        /// The FocusMode value is passed through as is; this wrapper does no mapping.
        /// </summary>
        public virtual bool SetFocusMode(FocusMode focusMode) {
            bool ret;
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                using (new NativeAPI_IOS.AutoRelease())
                    ret =  NativeAPI_IOS.libnft_Camera_setFocusMode(cdata, focusMode);
                return ret;
            } else {
                using (new NativeAPI.AutoRelease())
                    ret =  NativeAPI.libnft_Camera_setFocusMode(cdata, focusMode);
                return ret;
            }
        }
        
        /// <summary>
        /// Forwards to native focus and returns its boolean result.
        /// </summary>
        public virtual bool AutoFocus() {
            bool ret;
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                using (new NativeAPI_IOS.AutoRelease())
                    ret =  NativeAPI_IOS.libnft_Camera_autoFocus(cdata);
                return ret;
            } else {
                using (new NativeAPI.AutoRelease())
                    ret =  NativeAPI.libnft_Camera_autoFocus(cdata);
                return ret;
            }
        }
        
        /// <summary>
        /// Returns a raw pointer with no wrapper or deleter, so nothing in this class releases it.
        /// Calibration.ImageProjection and ProjectionGL pass it straight back to native code.
        /// </summary>
        public virtual IntPtr CameraCalibration() {
            IntPtr ret;
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                using (new NativeAPI_IOS.AutoRelease())
                    ret =  NativeAPI_IOS.libnft_Camera_cameraCalibration(cdata);
                return ret;
            } else {
                using (new NativeAPI.AutoRelease())
                    ret =  NativeAPI.libnft_Camera_cameraCalibration(cdata);
                return ret;
            }
        }
    }

    /// <summary>
    /// Its getters read calibration values from its own handle, while the two projection methods
    /// use a CameraDevice's calibration pointer instead. Its public constructor stores the
    /// destructors but creates no native object, so cdata_ starts as IntPtr.Zero.
    /// </summary>
    public class Calibration : RefBase {
    
        //Default constructor
        public Calibration () : base(IntPtr.Zero, NativeAPI.libnft_Calibration_dtor, NativeAPI_IOS.libnft_Calibration_dtor) {
        }
        
        // Factory
        internal Calibration (IntPtr cdata, Action<IntPtr> deleter, Action<IntPtr> deleter2) : base(cdata, deleter, deleter2) {			
        }
        
        // Return a clone of an object.
        protected override object CloneObject() {
            // Same rule as CameraDevice: retain the handle through retainer_ if it is set,
            // otherwise return a wrapper holding IntPtr.Zero.
            IntPtr out0 = IntPtr.Zero;
            if (retainer_ != null)
                retainer_(cdata, out out0);
            return new Calibration(out0, deleter_, deleter2_);
        }
        
        
        // Return a clone of an object.
        public new Calibration Clone() {
 			// Hides RefBase.Clone to return the concrete type; CloneObject builds a Calibration,
 			// so the cast holds.
 			return (Calibration)CloneObject();
        }
        

        /// <summary>
        /// Read through the native getSize getter and returned as a copy.
        /// </summary>
        public virtual Vector2i Size() {
            Vector2i ret;
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                using (new NativeAPI_IOS.AutoRelease())
                    ret =  NativeAPI_IOS.libnft_Calibration_getSize(cdata);
                return ret;
            } else {
                using (new NativeAPI.AutoRelease())
                    ret =  NativeAPI.libnft_Calibration_getSize(cdata);
                return ret;
            }
        }
        
        /// <summary>
        /// Two focal-length values copied out of native memory as one Vector2f.
        /// </summary>
        public virtual Vector2f FocalLength() {
            Vector2f ret;
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                using (new NativeAPI_IOS.AutoRelease())
                    ret =  NativeAPI_IOS.libnft_Calibration_getFocalLength(cdata);
                return ret;
            } else {
                using (new NativeAPI.AutoRelease())
                    ret =  NativeAPI.libnft_Calibration_getFocalLength(cdata);
                return ret;
            }
        }
        
        /// <summary>
        /// Two principal-point coordinates copied out as one Vector2f.
        /// </summary>
        public virtual Vector2f PrincipalPoint() {
            Vector2f ret;
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                using (new NativeAPI_IOS.AutoRelease())
                    ret =  NativeAPI_IOS.libnft_Calibration_getPrincipalPoint(cdata);
                return ret;
            } else {
                using (new NativeAPI.AutoRelease())
                    ret =  NativeAPI.libnft_Calibration_getPrincipalPoint(cdata);
                return ret;
            }
        }
        
        /// <summary>
        /// Four distortion values packed into one Vector4f.
        /// </summary>
        public virtual Vector4f DistortionParameters() {
            Vector4f ret;
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                using (new NativeAPI_IOS.AutoRelease())
                    ret =  NativeAPI_IOS.libnft_Calibration_getDistortionParameters(cdata);
                return ret;
            } else {
                using (new NativeAPI.AutoRelease())
                    ret =  NativeAPI.libnft_Calibration_getDistortionParameters(cdata);
                return ret;
            }
        }
        
        /// <summary>
        /// Reads the native rotation getter; the int is returned without conversion.
        /// </summary>
        public virtual int CameraOrientation() {
            int ret;
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                using (new NativeAPI_IOS.AutoRelease())
                    ret =  NativeAPI_IOS.libnft_Calibration_getRotation(cdata);
                return ret;
            } else {
                using (new NativeAPI.AutoRelease())
                    ret =  NativeAPI.libnft_Calibration_getRotation(cdata);
                return ret;
            }
        }
        
        /// <summary>
        /// Does not read this object's handle: the matrix comes from
        /// cameraDevice.CameraCalibration(), so it works even while cdata_ is zero. A null
        /// cameraDevice throws NullReferenceException. CameraCalibration runs its own AutoRelease
        /// scope nested inside this one, because arguments are evaluated inside the using body.
        /// </summary>
        public virtual Matrix44f ImageProjection(CameraDevice cameraDevice, float viewportAspectRatio, int screenRotation) {
            Matrix44f ret;
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                using (new NativeAPI_IOS.AutoRelease())
                    ret =  NativeAPI_IOS.libnft_Calibration_getImageProjection(cameraDevice.CameraCalibration(), viewportAspectRatio, screenRotation);
                return ret;
            } else {
                using (new NativeAPI.AutoRelease())
                    ret =  NativeAPI.libnft_Calibration_getImageProjection(cameraDevice.CameraCalibration(), viewportAspectRatio, screenRotation);
                return ret;
            }
        }
        
        /// <summary>
        /// Same source as ImageProjection, with near and far plane distances added. The sixteen
        /// floats come back as a Matrix44f, whose data property lists them in the order the native
        /// side wrote them.
        /// </summary>
        public virtual Matrix44f ProjectionGL(CameraDevice cameraDevice, float nearPlane, float farPlane, float viewportAspectRatio, int screenRotation) {
            Matrix44f ret;
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                using (new NativeAPI_IOS.AutoRelease())
                    ret =  NativeAPI_IOS.libnft_Calibration_getProjectionGL(cameraDevice.CameraCalibration(), nearPlane, farPlane, viewportAspectRatio, screenRotation);
                return ret;
            } else {
                using (new NativeAPI.AutoRelease())
                    ret =  NativeAPI.libnft_Calibration_getProjectionGL(cameraDevice.CameraCalibration(), nearPlane, farPlane, viewportAspectRatio, screenRotation);
                return ret;
            }
        }
    }

    /// <summary>
    /// Wraps one image from the capture path: pixel pointer, format, size, timestamp and index.
    /// Each value is read from native code on every call, so nothing is cached here.
    /// </summary>
    public class Frame : RefBase {
    
        //Default constructor
        public Frame () : base(IntPtr.Zero, NativeAPI.libnft_Frame_dtor, NativeAPI_IOS.libnft_Frame_dtor) {
            // Creates an empty native frame in the same way CameraDevice creates its camera.
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                using (new NativeAPI_IOS.AutoRelease())
                    cdata_ = NativeAPI_IOS.libnft_Frame_ctor();
            } else {
                using (new NativeAPI.AutoRelease())
                    cdata_ = NativeAPI.libnft_Frame_ctor();
            }

        }
        
        // Factory
        internal Frame (IntPtr cdata, Action<IntPtr> deleter, Action<IntPtr> deleter2) : base(cdata, deleter, deleter2) {			
        }
        
        // Return a clone of an object.
        protected override object CloneObject() {
            // Same retain-or-empty clone rule as the other wrappers.
            IntPtr out0 = IntPtr.Zero;
            if (retainer_ != null)
                retainer_(cdata, out out0);
            return new Frame(out0, deleter_, deleter2_);
        }
        
        
        // Return a clone of an object.
        public new Frame Clone() {
 			// Typed Clone; CloneObject builds a Frame, so the cast holds.
 			return (Frame)CloneObject();
        }
        

        /// <summary>
        /// Raw pointer to the frame's data. No length comes with it, and this wrapper does not
        /// manage its lifetime.
        /// </summary>
        public virtual IntPtr FrameData() {
            IntPtr ret;
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                using (new NativeAPI_IOS.AutoRelease())
                    ret =  NativeAPI_IOS.libnft_Frame_getFrameData(cdata);
                return ret;
            } else {
                using (new NativeAPI.AutoRelease())
                    ret =  NativeAPI.libnft_Frame_getFrameData(cdata);
                return ret;
            }
        }
        
        /// <summary>
        /// Pixel format value taken from native code.
        /// </summary>
        public virtual PixelFormat Format() {
            PixelFormat ret;
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                using (new NativeAPI_IOS.AutoRelease())
                    ret =  NativeAPI_IOS.libnft_Frame_getFormat(cdata);
                return ret;
            } else {
                using (new NativeAPI.AutoRelease())
                    ret =  NativeAPI.libnft_Frame_getFormat(cdata);
                return ret;
            }
        }
        
        /// <summary>
        /// One native call returns both dimensions.
        /// </summary>
        public virtual Vector2i Size() {
            Vector2i ret;
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                using (new NativeAPI_IOS.AutoRelease())
                    ret =  NativeAPI_IOS.libnft_Frame_getSize(cdata);
                return ret;
            } else {
                using (new NativeAPI.AutoRelease())
                    ret =  NativeAPI.libnft_Frame_getSize(cdata);
                return ret;
            }
        }
        
        /// <summary>
        /// Calls the native size getter and keeps only x. Calling Width and then Height makes two
        /// native calls, while Size() returns both from one.
        /// </summary>
        public virtual int Width() {
            int ret;
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                using (new NativeAPI_IOS.AutoRelease())
                    ret =  NativeAPI_IOS.libnft_Frame_getSize(cdata).x;
                return ret;
            } else {
                using (new NativeAPI.AutoRelease())
                    ret =  NativeAPI.libnft_Frame_getSize(cdata).x;
                return ret;
            }
        }
        
        /// <summary>
        /// Calls the native size getter again and keeps only y.
        /// </summary>
        public virtual int Height() {
            int ret;
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                using (new NativeAPI_IOS.AutoRelease())
                    ret =  NativeAPI_IOS.libnft_Frame_getSize(cdata).y;
                return ret;
            } else {
                using (new NativeAPI.AutoRelease())
                    ret =  NativeAPI.libnft_Frame_getSize(cdata).y;
                return ret;
            }
        }
        
        /// <summary>
        /// Returned as a double straight from native code; its units are set there.
        /// </summary>
        public virtual double TimeStamp() {
            double ret;
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                using (new NativeAPI_IOS.AutoRelease())
                    ret =  NativeAPI_IOS.libnft_Frame_getTimeStamp(cdata);
                return ret;
            } else {
                using (new NativeAPI.AutoRelease())
                    ret =  NativeAPI.libnft_Frame_getTimeStamp(cdata);
                return ret;
            }
        }
        
        /// <summary>
        /// Native frame index, returned unchanged.
        /// </summary>
        public virtual int Index() {
            int ret;
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                using (new NativeAPI_IOS.AutoRelease())
                    ret =  NativeAPI_IOS.libnft_Frame_getIndex(cdata);
                return ret;
            } else {
                using (new NativeAPI.AutoRelease())
                    ret =  NativeAPI.libnft_Frame_getIndex(cdata);
                return ret;
            }
        }
    }

    /// <summary>
    /// Sits between a camera and a tracker: AttachCamera gives it a camera's handle,
    /// TargetTracker.AttachStreamer passes its handle on, and Start and Stop control it.
    /// </summary>
    public class FrameStreamer : RefBase {
    
        //Default constructor
        public FrameStreamer () : base(IntPtr.Zero, NativeAPI.libnft_FrameStreamer_dtor, NativeAPI_IOS.libnft_FrameStreamer_dtor) {
            // Creates the native streamer once both destructors are stored by the base
            // constructor.
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                using (new NativeAPI_IOS.AutoRelease())
                    cdata_ = NativeAPI_IOS.libnft_FrameStreamer_ctor();
            } else {
                using (new NativeAPI.AutoRelease())
                    cdata_ = NativeAPI.libnft_FrameStreamer_ctor();
            }

        }
        
        // Factory
        internal FrameStreamer (IntPtr cdata, Action<IntPtr> deleter, Action<IntPtr> deleter2) : base(cdata, deleter, deleter2) {			
        }
        
        // Return a clone of an object.
        protected override object CloneObject() {
            // Same retain-or-empty clone rule as the other wrappers.
            IntPtr out0 = IntPtr.Zero;
            if (retainer_ != null)
                retainer_(cdata, out out0);
            return new FrameStreamer(out0, deleter_, deleter2_);
        }
        
        
        // Return a clone of an object.
        public new FrameStreamer Clone() {
 			// Typed Clone; the cast holds because CloneObject builds a FrameStreamer.
 			return (FrameStreamer)CloneObject();
        }
        

        /// <summary>
        /// Reads both handles before the call, so a disposed camera throws ObjectDisposedException
        /// here and a null one throws NullReferenceException. Only the pointer is passed on; no
        /// reference to cameraDevice is stored, so the caller must keep it reachable, or
        /// finalization will release its handle.
        /// </summary>
        public virtual bool AttachCamera(CameraDevice cameraDevice) {
            bool ret;
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                using (new NativeAPI_IOS.AutoRelease())
                    ret =  NativeAPI_IOS.libnft_FrameStreamer_attachCamera(cdata, cameraDevice.cdata);
                return ret;
            } else {
                using (new NativeAPI.AutoRelease())
                    ret =  NativeAPI.libnft_FrameStreamer_attachCamera(cdata, cameraDevice.cdata);
                return ret;
            }
        }
        
        /// <summary>
        /// Returns a raw frame pointer, not a Frame wrapper, so no deleter is attached to it here.
        /// </summary>
        public virtual IntPtr Peek() {
            IntPtr ret;
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                using (new NativeAPI_IOS.AutoRelease())
                    ret = NativeAPI_IOS.libnft_FrameStreamer_peek(cdata);
                return ret;
            } else {
                using (new NativeAPI.AutoRelease())
                    ret = NativeAPI.libnft_FrameStreamer_peek(cdata);
                return ret;
            }
        }
        
        /// <summary>
        /// Forwards to the native start call and returns its result.
        /// </summary>
        public virtual bool Start() {
            bool ret;
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                using (new NativeAPI_IOS.AutoRelease())
                    ret =  NativeAPI_IOS.libnft_FrameStreamer_start(cdata);
                return ret;
            } else {
                using (new NativeAPI.AutoRelease())
                    ret =  NativeAPI.libnft_FrameStreamer_start(cdata);
                return ret;
            }
        }
        
        /// <summary>
        /// Unlike CameraDevice.Stop, this returns the native result.
        /// </summary>
        public virtual bool Stop() {
            bool ret;
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                using (new NativeAPI_IOS.AutoRelease())
                    ret =  NativeAPI_IOS.libnft_FrameStreamer_stop(cdata);
                return ret;
            } else {
                using (new NativeAPI.AutoRelease())
                    ret =  NativeAPI.libnft_FrameStreamer_stop(cdata);
                return ret;
            }
        }
    }

    /// <summary>
    /// Tracks loaded targets in frames, either given one at a time to Process or supplied by an
    /// attached FrameStreamer. It holds no C# references to the frames, targets or streamers it is
    /// given.
    /// </summary>
    public class TargetTracker : RefBase {
    
        //Default constructor
        public TargetTracker () : base(IntPtr.Zero, NativeAPI.libnft_TargetTracker_dtor, NativeAPI_IOS.libnft_TargetTracker_dtor) {
            // Creates the native tracker once both destructors are stored.
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                using (new NativeAPI_IOS.AutoRelease())
                    cdata_ = NativeAPI_IOS.libnft_TargetTracker_ctor();
            } else {
                using (new NativeAPI.AutoRelease())
                    cdata_ = NativeAPI.libnft_TargetTracker_ctor();
            }

        }
        
        // Factory
        internal TargetTracker (IntPtr cdata, Action<IntPtr> deleter, Action<IntPtr> deleter2) : base(cdata, deleter, deleter2) {			
        }
        
        // Return a clone of an object.
        protected override object CloneObject() {
            // Same retain-or-empty clone rule as the other wrappers.
            IntPtr out0 = IntPtr.Zero;
            if (retainer_ != null)
                retainer_(cdata, out out0);
            return new TargetTracker(out0, deleter_, deleter2_);
        }
        
        
        // Return a clone of an object.
        public new TargetTracker Clone() {
 			// Typed Clone; CloneObject builds a TargetTracker, so the cast holds.
 			return (TargetTracker)CloneObject();
        }
        

        /// <summary>
        /// Current native setting, returned unchanged.
        /// </summary>
        public virtual int SimultaneousNum() {
            int ret;
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                using (new NativeAPI_IOS.AutoRelease())
                    ret =  NativeAPI_IOS.libnft_TargetTracker_getSimultaneousNum(cdata);
                return ret;
            } else {
                using (new NativeAPI.AutoRelease())
                    ret =  NativeAPI.libnft_TargetTracker_getSimultaneousNum(cdata);
                return ret;
            }
        }
        
        /// <summary>
        /// num is forwarded with no range check, and the native result is returned unchanged.
        /// </summary>
        public virtual bool SetSimultaneousNum(int num) {
            bool ret;
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                using (new NativeAPI_IOS.AutoRelease())
                    ret =  NativeAPI_IOS.libnft_TargetTracker_setSimultaneousNum(cdata, num);
                return ret;
            } else {
                using (new NativeAPI.AutoRelease())
                    ret =  NativeAPI.libnft_TargetTracker_setSimultaneousNum(cdata, num);
                return ret;
            }
        }
        
        /// <summary>
        /// Both handles are read first, so a disposed or empty frame throws ObjectDisposedException
        /// before native code runs.
        /// </summary>
        public virtual void Process(Frame frame) {
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                using (new NativeAPI_IOS.AutoRelease())
                    NativeAPI_IOS.libnft_TargetTracker_process(cdata, frame.cdata);
            } else {
                using (new NativeAPI.AutoRelease())
                    NativeAPI.libnft_TargetTracker_process(cdata, frame.cdata);
            }
        }
        
        /// <summary>
        /// Only target's handle is passed and no reference to target is kept, so the caller has to
        /// keep it reachable for as long as the native side uses it.
        /// </summary>
        public virtual bool LoadTargetBlocked(Target target) {
            bool ret;
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                using (new NativeAPI_IOS.AutoRelease())
                    ret =  NativeAPI_IOS.libnft_TargetTracker_loadTargetBlocked(cdata, target.cdata);
                return ret;
            } else {
                using (new NativeAPI.AutoRelease())
                    ret =  NativeAPI.libnft_TargetTracker_loadTargetBlocked(cdata, target.cdata);
                return ret;
            }
        }

        /// <summary>
        /// The streamer's handle is passed on; as with AttachCamera, the caller must keep the
        /// FrameStreamer wrapper reachable, or its finalizer will release the handle.
        /// </summary>
        public virtual bool AttachStreamer(FrameStreamer frameStreamer) {
            bool ret;
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                using (new NativeAPI_IOS.AutoRelease())
                    ret =  NativeAPI_IOS.libnft_TargetTracker_attachStreamer(cdata, frameStreamer.cdata);
                return ret;
            } else {
                using (new NativeAPI.AutoRelease())
                    ret =  NativeAPI.libnft_TargetTracker_attachStreamer(cdata, frameStreamer.cdata);
                return ret;
            }
        }
        
        /// <summary>
        /// Forwards to the native start call and returns its boolean.
        /// </summary>
        public virtual bool Start() {
            bool ret;
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                using (new NativeAPI_IOS.AutoRelease())
                    ret =  NativeAPI_IOS.libnft_TargetTracker_start(cdata);
                return ret;
            } else {
                using (new NativeAPI.AutoRelease())
                    ret =  NativeAPI.libnft_TargetTracker_start(cdata);
                return ret;
            }
        }
        
        /// <summary>
        /// Forwards to the native stop call and returns its boolean.
        /// </summary>
        public virtual bool Stop() {
            bool ret;
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                using (new NativeAPI_IOS.AutoRelease())
                    ret =  NativeAPI_IOS.libnft_TargetTracker_stop(cdata);
                return ret;
            } else {
                using (new NativeAPI.AutoRelease())
                    ret =  NativeAPI.libnft_TargetTracker_stop(cdata);
                return ret;
            }
        }
        
        /// <summary>
        /// Forwards the clear request to native code; no result is returned.
        /// </summary>
        public virtual void ClearAll() {
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                using (new NativeAPI_IOS.AutoRelease())
                    NativeAPI_IOS.libnft_TargetTracker_clearAll(cdata);
            } else {
                using (new NativeAPI.AutoRelease())
                    NativeAPI.libnft_TargetTracker_clearAll(cdata);
            }
        }
    }

}
