namespace GallaRex.LibNFT
{
    /// <summary>
    /// Permissions status returned by request processes.
    /// </summary>
    public enum PermissionStatus
    {
        /// <summary>
        /// Returned if the user says yes.
        /// </summary>
        GRANTED,
        /// <summary>
        /// Returned if the user says no.
        /// </summary>
        DENIED,
        /// <summary>
        /// If there was an error during process.
        /// </summary>
        ERROR,
    }

    /// <summary>
    /// Pixel format mode.
    /// </summary>
    public enum PixelFormat
    {
        /// <summary>
        /// Undefined or unknown bits per pixel.
        /// </summary>
        PIX_FMT_UNK,
        /// <summary>
        /// 8 bit gray.
        /// </summary>
        PIX_FMT_GRAY,
        /// <summary>
        /// 12 bit per pixel. 8 bit Y plane followed by 8 bit 2x2 subsampled V and U planes.
        /// </summary>
        PIX_FMT_NV21,
        /// <summary>
        /// 12 bit per pixel. 8 bit Y plane followed by 8 bit 2x2 subsampled U and V planes.
        /// </summary>
        PIX_FMT_NV12,
        /// <summary>
        /// 24 bit per pixel. R, G, B (3 bytes per pixel).
        /// </summary>
        PIX_FMT_RGB8,
        /// <summary>
        /// 24 bit per pixel. B, G, R (3 bytes per pixel).
        /// </summary>
        PIX_FMT_BGR8,
        /// <summary>
        /// 32 bit per pixel. R, G, B, A (4 bytes per pixel).
        /// </summary>
        PIX_FMT_RGBA8,
        /// <summary>
        /// 32 bit per pixel. B, G, R, A (4 bytes per pixel).
        /// </summary>
        PIX_FMT_BGRA8,
    }

    /// <summary>
    /// Camera device type.
    /// </summary>
    public enum DeviceType
    {
        /// <summary>
        /// Don't care.
        /// </summary>
        ANY,
        /// <summary>
        /// Back camera.
        /// </summary>
        BACK,
        /// <summary>
        /// Front camera.
        /// </summary>
        FRONT,
    }

    /// <summary>
    /// Camera autofocus mode.
    /// </summary>
    public enum FocusMode
    {
        /// <summary>
        /// Values are passed to native code by position, starting at Normal = 0, so new modes must
        /// be appended at the end. The misspelling in ContiniousAuto is part of the public name.
        /// </summary>
        Normal,
        /// <summary>
        /// Support for camera autofocus per call autoFocus.
        /// </summary>
        TriggerAuto,
        /// <summary>
        /// Support for camera continuous autofocus.
        /// </summary>
        ContiniousAuto,
        /// <summary>
        /// No mechanical support for autofocus, set infinity if it is supported.
        /// </summary>
        Infinity,
        /// <summary>
        /// If available, set macro.
        /// </summary>
        Macro
    }

    /// <summary>
    /// Types of data storage.
    /// </summary>
    public enum StorageType
    {
        /// <summary>
        /// App documents sandbox.
        /// </summary>
        APP,
        /// <summary>
        /// App bundle's embedded assets.
        /// </summary>
        ASSETS,
        /// <summary>
        /// Absolute path or internet address.
        /// </summary>
        ABSOLUTE,
        /// <summary>
        /// JSON formatted string.
        /// </summary>
        JSON,
        /// <summary>
        /// Memory postfix.
        /// </summary>
        MEMORY,
        /// <summary>
        /// Unity StreamingAssets.
        /// </summary>
        StreamingAssets,
    }

    /// <summary>
    /// Target type that is tracked. 
    /// </summary>
    public enum TargetType
    {
        /// <summary>
        /// Unknown target.
        /// </summary>
        TARGET_UNK = -1,
        /// <summary>
        /// Planar target, includes image and text.
        /// </summary>
        TARGET_2D = 0,
        /// <summary>
        /// Cylindrical target.
        /// </summary>
        TARGET_CYLINDER = 1,
        /// <summary>
        /// Box.
        /// </summary>
        TARGET_BOX = 2,
        /// <summary>
        /// Reserved for 3D model target.
        /// </summary>
        TARGET_MODEL = 3,
    }

    /// <summary>
    /// Status of the target pose estimation.
    /// </summary>
    public enum TrackingStatus
    {
        /// <summary>
        /// Pose is not availible.
        /// </summary>
        TRACKING_LOST = -1,
        /// <summary>
        /// Pose is availible but inglobal and can be inacurate.
        /// </summary>
        TRACKING_RELOCALIZED = 0,
        /// <summary>
        /// Pose is availible and it is reliable.
        /// </summary>
        TRACKING_GOOD = 1,
    }
}
