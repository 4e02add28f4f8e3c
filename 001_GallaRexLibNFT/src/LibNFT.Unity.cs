/*
 * Wraps a native natural-feature-tracking library for Unity and ties its targets to scene objects.
 * The wrapper classes hold a native handle (cdata) through RefBase, and each native call goes to
 * the iOS binding or the other-platform binding, chosen by Application.platform and run inside
 * that binding's AutoRelease scope. The Target2D and TargetCylinder MonoBehaviours create and set
 * up their native target in Awake and register with the static TargetTrackerBehaviour.
 * TargetTrackerBehaviour.TrackingImageTarget then walks the registered controllers, shows or hides
 * each by tracking status, and places tracked ones from the OpenGL pose according to the
 * configured world-center mode.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GallaRex.LibNFT {
/// <summary>
/// <para>ITarget: Target object</para>
/// </summary>
public class Target : RefBase {
  /// <summary>
  /// Wraps an already existing native handle with both platform deleters; CloneObject uses it so
  /// the copy releases its handle through the same functions.
  /// </summary>
  internal Target(IntPtr cdata, Action<IntPtr> deleter, Action<IntPtr> deleter2) : base(cdata, deleter, deleter2) {}

  /// <summary>
  /// Asks retainer_, when set, to produce a retained handle for cdata through the out parameter;
  /// with no retainer the copy holds IntPtr.Zero. The copy shares deleter_ and deleter2_.
  /// </summary>
  protected override System.Object CloneObject() {
    var p = IntPtr.Zero;
    if (retainer_ != null) {
       retainer_(cdata, out p);
    }
    return new Target(p, deleter_, deleter2_);
  }

  /// <summary>
  /// Hides the base Clone to return the typed wrapper; the cast holds because CloneObject always
  /// constructs a Target.
  /// </summary>
  public new Target Clone() {
    return (Target) CloneObject();
  }
 

    /// <summary>
    /// <para>| 0</para>
    /// <para>extern &quot;C&quot; RTTR_API nft::ITarget* libnft_ITarget_ctor(); 0@</para>
    /// </summary>
    public Target() : base(IntPtr.Zero, NativeAPI.libnft_ITarget_dtor, NativeAPI_IOS.libnft_ITarget_dtor) {
      // The base receives a zero handle plus both destructors, and cdata_ is filled here from the
      // native constructor. iOS uses NativeAPI_IOS; every other platform, the editor included,
      // uses NativeAPI.
      if (Application.platform == RuntimePlatform.IPhonePlayer) {
        using (new NativeAPI_IOS.AutoRelease()) {
          var ret = NativeAPI_IOS.libnft_ITarget_ctor();
        
          cdata_ = ret;
        }
      } else {
        using (new NativeAPI.AutoRelease()) {
          var ret = NativeAPI.libnft_ITarget_ctor();
        
          cdata_ = ret;
        }
      }
    }
    /// <summary>
    /// <para>| 1</para>
    /// <para>RuntimeID</para>
    /// </summary>
    public virtual int RuntimeID() {
      // Same dispatch as every method below: the value is returned from inside the using block, so
      // the AutoRelease scope is disposed only after the native result has been read.
      if (Application.platform == RuntimePlatform.IPhonePlayer) {
        using (new NativeAPI_IOS.AutoRelease()) {
          var ret = NativeAPI_IOS.libnft_ITarget_getRuntimeID(cdata);
          return ret;
        }
      } else {
        using (new NativeAPI.AutoRelease()) {
          var ret = NativeAPI.libnft_ITarget_getRuntimeID(cdata);
          return ret;
        }
      }
    }
    /// <summary>
    /// <para>| 2</para>
    /// <para>UID: unique identifier of target.</para>
    /// </summary>
    public virtual IntPtr UID() {
      // Returns the raw native pointer unmarshalled; reading it as a string or object is up to the
      // caller.
      if (Application.platform == RuntimePlatform.IPhonePlayer) {
        using (new NativeAPI_IOS.AutoRelease()) {
          var ret = NativeAPI_IOS.libnft_ITarget_getUID(cdata);
          return ret;
        }
      } else {
        using (new NativeAPI.AutoRelease()) {
          var ret = NativeAPI.libnft_ITarget_getUID(cdata);
          return ret;
        }
      }
    }
    /// <summary>
    /// <para>| 3</para>
    /// <para>Name</para>
    /// </summary>
    public virtual IntPtr Name() {
      if (Application.platform == RuntimePlatform.IPhonePlayer) {
        using (new NativeAPI_IOS.AutoRelease()) {
          var ret = NativeAPI_IOS.libnft_ITarget_getName(cdata);
          return ret;
        }
      } else {
        using (new NativeAPI.AutoRelease()) {
          var ret = NativeAPI.libnft_ITarget_getName(cdata);
          return ret;
        }
      }
    }
    /// <summary>
    /// <para>| 4</para>
    /// <para>arbitrary metadata</para>
    /// </summary>
    public virtual IntPtr Meta() {
      // Gives back the pointer stored by SetMeta as a raw IntPtr.
      if (Application.platform == RuntimePlatform.IPhonePlayer) {
        using (new NativeAPI_IOS.AutoRelease()) {
          var ret = NativeAPI_IOS.libnft_ITarget_getMeta(cdata);
          return ret;
        }
      } else {
        using (new NativeAPI.AutoRelease()) {
          var ret = NativeAPI.libnft_ITarget_getMeta(cdata);
          return ret;
        }
      }
    }
    /// <summary>
    /// <para>| 5</para>
    /// <para>arbitrary metadata; NOTES: meta blob must remain active while target</para>
    /// <para>is used.</para>
    /// </summary>
    public virtual void SetMeta(IntPtr meta) {
      // Passes the pointer straight through; the wrapper neither copies nor holds the blob, so the
      // caller must keep it alive while the target is in use.
      if (Application.platform == RuntimePlatform.IPhonePlayer) {
        using (new NativeAPI_IOS.AutoRelease()) {
          NativeAPI_IOS.libnft_ITarget_setMeta(cdata, meta);
        }
      } else {
        using (new NativeAPI.AutoRelease()) {
          NativeAPI.libnft_ITarget_setMeta(cdata, meta);
        }
      }
    }
    /// <summary>
    /// <para>| 6</para>
    /// <para>cast the target to Target2D instance.</para>
    /// </summary>
    public virtual IntPtr TryCastToTarget2D() {
      // Returns a raw handle rather than a Target2D_1 wrapper, so the caller must wrap it and
      // manage its lifetime.
      if (Application.platform == RuntimePlatform.IPhonePlayer) {
        using (new NativeAPI_IOS.AutoRelease()) {
          var ret = NativeAPI_IOS.libnft_ITarget_tryCastToTarget2D(cdata);
          return ret;
        }
      } else {
        using (new NativeAPI.AutoRelease()) {
          var ret = NativeAPI.libnft_ITarget_tryCastToTarget2D(cdata);
          return ret;
        }
      }
    }
    /// <summary>
    /// <para>| 7</para>
    /// <para>cast the target to TargetCylinder instance.</para>
    /// </summary>
    public virtual IntPtr TryCastToTargetCylinder() {
      if (Application.platform == RuntimePlatform.IPhonePlayer) {
        using (new NativeAPI_IOS.AutoRelease()) {
          var ret = NativeAPI_IOS.libnft_ITarget_tryCastToTargetCylinder(cdata);
          return ret;
        }
      } else {
        using (new NativeAPI.AutoRelease()) {
          var ret = NativeAPI.libnft_ITarget_tryCastToTargetCylinder(cdata);
          return ret;
        }
      }
    }
    /// <summary>
    /// <para>| 8</para>
    /// <para>get the target type.</para>
    /// </summary>
    public virtual IntPtr Type() {
      if (Application.platform == RuntimePlatform.IPhonePlayer) {
        using (new NativeAPI_IOS.AutoRelease()) {
          var ret = NativeAPI_IOS.libnft_ITarget_type(cdata);
          return ret;
        }
      } else {
        using (new NativeAPI.AutoRelease()) {
          var ret = NativeAPI.libnft_ITarget_type(cdata);
          return ret;
        }
      }
    }
    /// <summary>
    /// <para>| 9</para>
    /// <para>get the tracking status.</para>
    /// </summary>
    public virtual TrackingStatus Status() {
      // The enum comes straight from the native side; TrackingImageTarget treats only
      // TRACKING_GOOD as tracked.
      if (Application.platform == RuntimePlatform.IPhonePlayer) {
        using (new NativeAPI_IOS.AutoRelease()) {
          var ret = NativeAPI_IOS.libnft_ITarget_status(cdata);
          return ret;
        }
      } else {
        using (new NativeAPI.AutoRelease()) {
          var ret = NativeAPI.libnft_ITarget_status(cdata);
          return ret;
        }
      }
    }
    /// <summary>
    /// <para>| 10</para>
    /// <para>estimate transform matrix from camera to target (row-major). i.e. `cameraInTarget'</para>
    /// </summary>
    public virtual Matrix34f Pose() {
      // Row-major 3x4 camera-in-target pose returned by value; the tracker uses PoseGL instead.
      if (Application.platform == RuntimePlatform.IPhonePlayer) {
        using (new NativeAPI_IOS.AutoRelease()) {
          var ret = NativeAPI_IOS.libnft_ITarget_pose(cdata);
          return ret;
        }
      } else {
        using (new NativeAPI.AutoRelease()) {
          var ret = NativeAPI.libnft_ITarget_pose(cdata);
          return ret;
        }
      }
    }
    /// <summary>
    /// <para>| 11</para>
    /// <para>get transform matrix from target to camera (column-major). i.e. `targetInCamera'</para>
    /// <para>as OpenGL compatible format.</para>
    /// </summary>
    public virtual Matrix44f PoseGL() {
      // Column-major 4x4 target-in-camera pose; TrackingImageTarget converts it with
      // Utils.ToUnityMatrix4x4 and then transposes it.
      if (Application.platform == RuntimePlatform.IPhonePlayer) {
        using (new NativeAPI_IOS.AutoRelease()) {
          var ret = NativeAPI_IOS.libnft_ITarget_poseGL(cdata);
          return ret;
        }
      } else {
        using (new NativeAPI.AutoRelease()) {
          var ret = NativeAPI.libnft_ITarget_poseGL(cdata);
          return ret;
        }
      }
    }
}
} // nampesapce GallaRex.LibNFT

namespace GallaRex.LibNFT {
/// <summary>
/// <para>Target2D: Interface represents ImageTarget (2d images) provides image regist</para>
/// </summary>
public class Target2D_1 : GallaRex.LibNFT.Target {
  internal Target2D_1(IntPtr cdata, Action<IntPtr> deleter, Action<IntPtr> deleter2) : base(cdata, deleter, deleter2) {}

  /// <summary>
  /// Same retain-and-copy as Target.CloneObject, but constructs Target2D_1 so the typed Clone cast
  /// holds.
  /// </summary>
  protected override System.Object CloneObject() {
    var p = IntPtr.Zero;
    if (retainer_ != null) {
       retainer_(cdata, out p);
    }
    return new Target2D_1(p, deleter_, deleter2_);
  }

  public new Target2D_1 Clone() {
    return (Target2D_1) CloneObject();
  }
 

    /// <summary>
    /// <para>| 0</para>
    /// <para>extern &quot;C&quot; RTTR_API nft::Target2D* libnft_Target2D_ctor(); 0@</para>
    /// </summary>
    public Target2D_1() : base(IntPtr.Zero, NativeAPI.libnft_Target2D_dtor, NativeAPI_IOS.libnft_Target2D_dtor) {
      // Passing the Target2D destructor pair to the base means this handle is released through the
      // Target2D destructor rather than the ITarget one.
      if (Application.platform == RuntimePlatform.IPhonePlayer) {
        using (new NativeAPI_IOS.AutoRelease()) {
          var ret = NativeAPI_IOS.libnft_Target2D_ctor();
        
          cdata_ = ret;
        }
      } else {
        using (new NativeAPI.AutoRelease()) {
          var ret = NativeAPI.libnft_Target2D_ctor();
        
          cdata_ = ret;
        }
      }
    }
    /// <summary>
    /// <para>| 1</para>
    /// <para>setup, throw std::runtime_error when an error occurs.</para>
    /// </summary>
    public virtual void Setup(string path, StorageType storageType, string name) {
      // The Target2D controller calls this from Awake with StorageType.StreamingAssets and a path
      // from Utils.AppDataPath; per the native note, errors surface as a thrown runtime_error.
      if (Application.platform == RuntimePlatform.IPhonePlayer) {
        using (new NativeAPI_IOS.AutoRelease()) {
          NativeAPI_IOS.libnft_Target2D_setup(cdata, path, storageType, name);
        }
      } else {
        using (new NativeAPI.AutoRelease()) {
          NativeAPI.libnft_Target2D_setup(cdata, path, storageType, name);
        }
      }
    }
    /// <summary>
    /// <para>| 2</para>
    /// <para>get size of the image.</para>
    /// </summary>
    public virtual Vector2f Size(string path, StorageType storageType, string name) {
      // Reads the image size of the set-up native target as a Vector2f.
      if (Application.platform == RuntimePlatform.IPhonePlayer) {
        using (new NativeAPI_IOS.AutoRelease()) {
          var ret = NativeAPI_IOS.libnft_Target2D_size(cdata);
          return ret;
        }
      } else {
        using (new NativeAPI.AutoRelease()) {
          var ret = NativeAPI.libnft_Target2D_size(cdata);
          return ret;
        }
      }
    }
}
} // nampesapce GallaRex.LibNFT

namespace GallaRex.LibNFT {
/// <summary>
/// <para>Cylinder target interface.</para>
/// </summary>
public class TargetCylinder_1 : GallaRex.LibNFT.Target {
  internal TargetCylinder_1(IntPtr cdata, Action<IntPtr> deleter, Action<IntPtr> deleter2) : base(cdata, deleter, deleter2) {}

  /// <summary>
  /// Same retain-and-copy pattern, constructing TargetCylinder_1 so the typed Clone cast holds.
  /// </summary>
  protected override System.Object CloneObject() {
    var p = IntPtr.Zero;
    if (retainer_ != null) {
       retainer_(cdata, out p);
    }
    return new TargetCylinder_1(p, deleter_, deleter2_);
  }

  public new TargetCylinder_1 Clone() {
    return (TargetCylinder_1) CloneObject();
  }
 

    /// <summary>
    /// <para>| 0</para>
    /// <para>extern &quot;C&quot; RTTR_API nft::TargetCylinder* libnft_TargetCylinder_ctor(); 0@</para>
    /// </summary>
    public TargetCylinder_1() : base(IntPtr.Zero, NativeAPI.libnft_TargetCylinder_dtor, NativeAPI_IOS.libnft_TargetCylinder_dtor) {
      // The base gets the TargetCylinder destructor pair, so that destructor releases this handle.
      if (Application.platform == RuntimePlatform.IPhonePlayer) {
        using (new NativeAPI_IOS.AutoRelease()) {
          var ret = NativeAPI_IOS.libnft_TargetCylinder_ctor();
        
          cdata_ = ret;
        }
      } else {
        using (new NativeAPI.AutoRelease()) {
          var ret = NativeAPI.libnft_TargetCylinder_ctor();
        
          cdata_ = ret;
        }
      }
    }
    /// <summary>
    /// <para>| 1</para>
    /// <para>setup, throw std::runtime_error when an error occured.</para>
    /// </summary>
    public virtual void Setup(string path, StorageType storageType, string name, Vector3f parameters) {
      // Adds a Vector3f of shape parameters; the TargetCylinder controller builds it as
      // (topDiameter, bottomDiameter, sideLength).
      if (Application.platform == RuntimePlatform.IPhonePlayer) {
        using (new NativeAPI_IOS.AutoRelease()) {
          NativeAPI_IOS.libnft_TargetCylinder_setup(cdata, path, storageType, name, parameters);
        }
      } else {
        using (new NativeAPI.AutoRelease()) {
          NativeAPI.libnft_TargetCylinder_setup(cdata, path, storageType, name, parameters);
        }
      }
    }
    /// <summary>
    /// <para>| 2</para>
    /// <para>get size of the image.</para>
    /// <para>[0] width [1] height</para>
    /// </summary>
    public virtual Vector2f Size(string path, StorageType storageType, string name) {
      // The native size result is a Vector2f with width in [0] and height in [1].
      if (Application.platform == RuntimePlatform.IPhonePlayer) {
        using (new NativeAPI_IOS.AutoRelease()) {
          var ret = NativeAPI_IOS.libnft_TargetCylinder_size(cdata);
          return ret;
        }
      } else {
        using (new NativeAPI.AutoRelease()) {
          var ret = NativeAPI.libnft_TargetCylinder_size(cdata);
          return ret;
        }
      }
    }
}
} // nampesapce GallaRex.LibNFT

namespace GallaRex.LibNFT {
  /// This is a singleton scriptable object holding the configuration
  /// of the tracking library.
  public class LibNFTConfiguration : Utils.SingletonScriptableObject<LibNFTConfiguration> {
    /// <summary>
    /// license key obtained from license authentication. Determine only in the valid identifier range.
    /// </summary>
    [TextAreaAttribute(1, 10)]
    private string licenseKey = "== LicenseKey ==";
    /// <summary>
    /// license key obtained from license authentication. Determine only in the valid identifier range.
    /// </summary>
    public string LicenseKey { get { return licenseKey; } }

    /// <summary>
    /// The Range attribute limits only the inspector slider to 1..10; the public setter stores any
    /// value as given.
    /// </summary>
    [RangeAttribute(1, 10)]
    [SerializeField]
    int simultaneousNum = 1;
    public int SimultaneousNum { get { return simultaneousNum; } set { simultaneousNum = value; } }

    /// <summary>
    /// Read on every TrackingImageTarget call to decide whether the target object or the camera is
    /// moved.
    /// </summary>
    [SerializeField]
    Utils.WorldCenterMode worldCenterMode;

    public Utils.WorldCenterMode WorldCenterMode { get { return worldCenterMode; } set { worldCenterMode = value; } }

    
  
}
}

namespace GallaRex.LibNFT {
  /// <summary>
  /// Target behaviour controller for tracking image target entity.
  /// </summary>
  public abstract class TargetController : MonoBehaviour {
    /// <summary>
    /// Optional. Target
    /// </summary>
    public Target Target {get; set; }

  }
}

namespace GallaRex.LibNFT {
  /// <summary>
  /// Target behaviour controller for tracking image target entity.
  /// </summary>
  public class TargetCylinder : TargetController {

  
    /// <summary>
    /// After Awake this is the same object as the inherited Target property.
    /// </summary>
    [HideInInspector]
    public TargetCylinder_1 target;
    /// <summary>
    /// Set in Awake from Utils.AppDataPath before it is passed to Setup.
    /// </summary>
    private string targetPath;
    private StorageType targetType;
    /// <summary>
    /// Serialized but hidden; the same name feeds the Android copy, native Setup, the texture path
    /// and the material and mesh names.
    /// </summary>
    [HideInInspector]
    public string targetName;
  
  # region Private member variable.
    /// <summary>
    /// Filled by UpdateTexture and used by UpdateMesh.
    /// </summary>
    private Texture2D texture;
  #endregion
  
  #region Public member variable.
    /// <summary>
    /// When false, Start removes the mesh components so the target is never drawn.
    /// </summary>
    public bool renderTarget=false;
  #endregion

  #region Public Accessor
    public Texture2D Texture {
      get {
        return texture;
      }
      set {
        texture = value;
      }
    }
  #endregion

  #region Unity Event Handler.

    /// Turn off renderer at runtime.
    void Start() {
      // Awake has already created, set up and registered the native target; Destroy is deferred to
      // the end of the frame.
      if (renderTarget == false) {
        Destroy(this.gameObject.GetComponent<MeshFilter>());
        Destroy(this.gameObject.GetComponent<MeshRenderer>());
      }
      // Hidden until TrackingImageTarget sees TRACKING_GOOD and reactivates it.
      this.gameObject.SetActive(false);
    }
  
    /// <summary>
    /// Unity function to receive messages from Engine.
    /// </summary>
    void Awake() {
  
      // targetType is set to StreamingAssets here, so the branch below runs and targetPath comes
      // from Utils.AppDataPath.
      targetType = StorageType.StreamingAssets;
      // On Android a Utils coroutine copies the named cylinder target file into the app data path
      // so the native side can read it.
      if (Application.platform == RuntimePlatform.Android) {
        // appdata is not accessible from c++
        StartCoroutine(Utils.SaveFileToAppDataPath(Utils.TargetsType.CylinderTargets, targetName));
      }
      if (targetType == StorageType.StreamingAssets) {
        targetPath = Utils.AppDataPath(Utils.TargetsType.CylinderTargets);
      }
  
      // The native target is created and set up with the inspector dimensions (defaults 65, 50,
      // 75). Assigning the Target property lets the tracker reach Status and PoseGL through the
      // base controller type.
      this.target = new TargetCylinder_1 ();
  
      Vector3f param = new Vector3f (this.topDiameter, this.bottomDiameter, this.sideLength);
      this.target.Setup (targetPath, targetType, targetName, param);
      this.Target = target;
  
      // Once registered, the controller stays in the tracker's list; destroyed controllers are
      // later skipped by its null check.
      TargetTrackerBehaviour.AddTarget(this);
    }
  #endregion

    /// <summary>
    /// Loads StreamingAssets/LibNFT/CylinderTargets/&lt;targetName&gt; and puts it on a new
    /// Unlit/Texture material; for a targetName of can.jpg the material is named M_can.jpg.
    /// GetComponent returns null if Start has already destroyed the MeshRenderer.
    /// </summary>
    public void UpdateTexture() {
      var path = Application.streamingAssetsPath + "/LibNFT/CylinderTargets/" + targetName;
      Texture = Utils.LoadImage(path);
      var mat = new Material(Shader.Find("Unlit/Texture"));
      mat.name = "M_" + targetName;
      mat.mainTexture = Texture;
      var renderer = GetComponent<MeshRenderer>();
      renderer.material = mat;
    }

    /// <summary>
    /// Builds the cylinder from the same three dimensions given to Setup and the current Texture,
    /// so UpdateTexture should run first.
    /// </summary>
    public void UpdateMesh() {
      GetComponent<MeshFilter>().mesh = GallaRex.LibNFT.CreateShape.Cylinder(topDiameter, bottomDiameter, sideLength, false, false, new Texture2D[] {Texture}, targetName);
    }

  
    #region parameters for user

    /// <summary>
    /// These values reach the native target only through Setup in Awake; later edits change only
    /// what UpdateMesh builds.
    /// </summary>
    [Header("Parameters")]
    public float topDiameter = 65f;
    public float bottomDiameter = 50f;
    public float sideLength = 75f;

    #endregion
}
}

namespace GallaRex.LibNFT {
  /// <summary>
  /// Target behaviour controller for tracking image target entity.
  /// </summary>
  public class Target2D : TargetController {

    [HideInInspector]
    public Target2D_1 target;
    private string targetPath;
    private StorageType targetType;
    [HideInInspector]
    public string targetName;
  
  # region Private member variable.
    private Texture2D texture;
  #endregion
  
  #region Public member variable.
    public bool renderTarget=false;
  #endregion

  #region Public Accessor
    public Texture2D Texture {
      get {
        return texture;
      }
      set {
        texture = value;
      }
    }
  #endregion

  #region Unity Event Handler.

    /// Turn off renderer at runtime.
    void Start() {
      if (renderTarget == false) {
        Destroy(this.gameObject.GetComponent<MeshRenderer>());
        Destroy(this.gameObject.GetComponent<MeshFilter>());
      }
      this.gameObject.SetActive(false);
    }
  
    /// <summary>
    /// Unity function to receive messages from Engine.
    /// </summary>
    void Awake() {
      
      // Children start hidden; TrackingImageTarget reactivates them together with this object when
      // tracking is good.
      for(int i = 0; i < this.gameObject.transform.childCount; i++) {
        this.transform.GetChild(i).gameObject.SetActive(false);
      }

      // As in the cylinder controller, the branch below always runs, taking targetPath from the
      // ImageTargets data path.
      targetType = StorageType.StreamingAssets;
      if (Application.platform == RuntimePlatform.Android) {
        // appdata is not accessible from c++
        StartCoroutine(Utils.SaveFileToAppDataPath(Utils.TargetsType.ImageTargets, targetName));
      }
      if (targetType == StorageType.StreamingAssets) {
        targetPath = Utils.AppDataPath(Utils.TargetsType.ImageTargets);
      }
  
      // Created and set up before registration, so the tracker can query Status from its first
      // pass.
      this.target = new Target2D_1 ();
      this.target.Setup (targetPath, targetType, targetName);
      this.Target = target;
  
      TargetTrackerBehaviour.AddTarget(this);
    }
  #endregion

    /// <summary>
    /// Sizes the plane in texture pixels, so a 640x480 image gives Plane(640, 480, targetName). The
    /// material uses the field just filled through the Texture property.
    /// </summary>
    public void OnDrawTexture() {
      var path = Application.streamingAssetsPath + "/LibNFT/ImageTargets/" + targetName;
      Texture = Utils.LoadImage(path);
      var mat = new Material(Shader.Find("Unlit/Texture"));
      mat.name = "M_" + targetName;
      mat.mainTexture = texture;
      GetComponent<MeshFilter>().mesh = GallaRex.LibNFT.CreateShape.Plane(texture.width, texture.height, targetName);
      GetComponent<MeshRenderer>().material = mat;
    }

  
  }
}

namespace GallaRex.LibNFT {
  /// <summary>
  /// This component drives transform of the target entity by tracked result.
  /// </summary>
  public static class TargetTrackerBehaviour {
  
  #region Member Variable
    /// <summary>
    /// Must be assigned before tracking in Camera mode, because that mode writes the pose into this
    /// transform.
    /// </summary>
    public static GameObject camera;
    /// <summary>
    /// Holds every controller registered from Awake, in registration order; duplicates are not
    /// filtered.
    /// </summary>
    static private List<TargetController> targets;
  #endregion

  /// <summary>
  /// Read once in the static constructor and then shared by every tracking pass.
  /// </summary>
  static LibNFTConfiguration configuration;

  /// <summary>
  /// Runs on the first use of the class, normally the first AddTarget from a controller's Awake.
  /// </summary>
  static TargetTrackerBehaviour() {
    targets = new List<TargetController>();

    configuration = Utils.SingletonScriptableObject<LibNFTConfiguration>.Instance;
  }

  /// <summary>
  /// Does no duplicate check; a controller added twice is processed twice per pass.
  /// </summary>
  public static void AddTarget(TargetController targetController) {
    targets.Add(targetController);
  }

   /// <summary>
   /// Each registered controller is either shown and posed or hidden, according to its current
   /// native tracking status.
   /// </summary>
   public static void TrackingImageTarget() {

    foreach (TargetController targetController in targets) {
      // Unity's overloaded equality makes destroyed controllers compare equal to null, so they are
      // skipped while staying in the list.
      if (targetController != null) {
        // Any status other than TRACKING_GOOD falls to the else branch and hides the object.
        if(targetController.Target.Status() == TrackingStatus.TRACKING_GOOD ) {
          // The exact runtime type is compared, so a subclass of Target2D or TargetCylinder
          // matches neither branch and is only activated, not posed.
          var currentType = targetController.GetType();
          targetController.gameObject.SetActive(true);
          for (int i = 0; i < targetController.gameObject.transform.childCount; i++) {
            targetController.transform.GetChild(i).gameObject.SetActive(true);
          }
          // PoseGL is column-major; the conversion and transpose below bring it to the layout the
          // Utils setters expect.
          var mat = Utils.ToUnityMatrix4x4(targetController.Target.PoseGL());
          mat = mat.transpose;
          if (currentType == typeof(Target2D)) {
            // In Target mode the target object takes the pose; in Camera mode the inverted pose is
            // written to the camera transform.
            switch (configuration.WorldCenterMode) {
            case Utils.WorldCenterMode.Target:
              Utils.SetMatrixOnTransform (targetController.transform, mat, true, targetController.transform);
              break;
            case Utils.WorldCenterMode.Camera:
              Utils.SetMatrixOnTransform(camera.transform, mat.inverse, false, targetController.transform);
              break;
            }
          }

          // Cylinders go through the cylinder-specific setter with the same two world-center
          // cases.
          if (currentType == typeof(TargetCylinder)) {
            switch (configuration.WorldCenterMode) {
            case Utils.WorldCenterMode.Target:
              Utils.SetMatrixOnTransformCylinder(targetController.transform, mat, true, targetController.transform);
              break;
            case Utils.WorldCenterMode.Camera:
              Utils.SetMatrixOnTransformCylinder(camera.transform, mat.inverse, false, targetController.transform);
              break;
            }
          }

          // Activated again after the transform has been written.
          targetController.gameObject.SetActive(true);
        } else {
          targetController.gameObject.SetActive(false);
        }
      }
    }
  } 


    /// <summary>
    /// This function returns compensate amount between device display screen orientation and native trakcing image orientation.
    /// </summary>
    static Matrix4x4 GetCompensation(){
      // Converts the screen rotation from degrees to radians, so 90 gives π/2. The upper-left 2x2
      // becomes a rotation about z by the negated angle: for 90 degrees m00 = 0, m01 = 1, m10 =
      // -1, m11 = 0.
      float rotation = Utils.GetScreenRotation() / 180.0f * Mathf.PI;
      Matrix4x4 mat = Matrix4x4.identity;
    
      mat.m00 = Mathf.Cos(-rotation);
      mat.m01 = -Mathf.Sin(-rotation);
      mat.m10 = +Mathf.Sin(-rotation);
      mat.m11 = Mathf.Cos(-rotation);
      return mat;
    }

  }
}
