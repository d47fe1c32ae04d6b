/// <summary>
/// File names of the helper libraries whose versions the version tab shows.
/// </summary>
internal static class LibFileName
{
    public const string SYSSET_DLL_FILE = "SysSet.dll";
    public const string NPLF_DLL_FILE = "Nplf.dll";
    public const string SES2_DLL_FILE = "Ses2.dll";
    public const string FFI_DLL_FILE = "Ffi.dll";
}

internal static class LibNameFixed
{
    /// <summary>
    /// Device name shown at the foot of the version tab.
    /// </summary>
    public const string ESC_NAME = "TSE Signature Device";
}

internal static class EnvNameFixed
{
    public const string USERPROFILE = "USERPROFILE";
}

internal static class LogFixed
{
    /// <summary>
    /// Placeholder in the configured log folder for the user's profile folder.
    /// </summary>
    public const string LOG_INI_ENV_USERPROFILE = "%USERPROFILE%";
}
