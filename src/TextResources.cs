/// <summary>
/// The English text of the user interface.
/// </summary>
internal static class TextResources
{
    public static string NG_LastReceived() { return "Last Data Received:"; }
    /// <summary>
    /// The tests find the status tab's refresh button by comparing each button's text with this
    /// value, and they expect exactly one match.
    /// </summary>
    public static string NG_Refresh() { return "Refresh"; }
    /// <summary>
    /// The tests use this text as the label of the button that writes the last reply out, and also
    /// as the sign that a reply is shown: they expect it hidden while no reply is held.
    /// </summary>
    public static string NG_OUTPUT() { return "Output"; }
    /// <summary>
    /// The tests take the parent of the label with this text as the detail panel that the check box
    /// shows and hides.
    /// </summary>
    public static string NG_Details() { return "Details"; }
    public static string NG_TSEStatus() { return "Data Integrity"; }
    public static string NG_EraseLifetimeStatus() { return "Erase Lifetime Status"; }
    public static string NG_SpareBlockStatus() { return "Spare Block Status"; }
    public static string NG_DetailsEachFields() { return "Details of Each Field"; }

    public static string MSG_USB_NOT_FOUND() { return "The TSE USB device was not found."; }
    public static string MSG_NOT_FINDTSE() { return "The TSE could not be found."; }
    // followed by the application's name
    public static string MSG_SESSIONUSED_BY() { return "The TSE session is in use by "; }
    /// <summary>
    /// The tests expect this text to be visible straight after a refresh click, before any messages
    /// are pumped.
    /// </summary>
    public static string MSG_ACQUIREING() { return "Acquiring TSE information..."; }
    public static string MSG_HEALTH_OK() { return "The TSE is healthy."; }
    public static string MSG_HEALTH_WARNING() { return "The TSE needs to be replaced soon."; }
    public static string MSG_HEALTH_FATAL() { return "The TSE has failed and must be replaced."; }
    public static string MSG_CERTIFICATE_EXPIRED() { return "The TSE certificate has expired."; }
    public static string MSG_NO_SIGNATURES_LEFT() { return "The TSE has no signatures left."; }
    // followed by the count
    public static string MSG_FEW_SIGNATURES_LEFT() { return "Few signatures left on the TSE: "; }
    // followed by the number of days, then MSG_DAYS
    public static string MSG_CERTIFICATE_EXPIRES_IN() { return "The TSE certificate expires in "; }
    /// <summary>
    /// The text starts with a space, so with 60 days the joined message reads "The TSE certificate
    /// expires in 60 days."
    /// </summary>
    public static string MSG_DAYS() { return " days."; }
    public static string MSG_CERTIFICATE_OK() { return "The TSE certificate is valid."; }
    /// <summary>
    /// The evaluator's tests expect this message, at level NONE, for a reply whose result is not
    /// success.
    /// </summary>
    public static string MSG_NO_STATUS() { return "No status."; }

    public static string initializing() { return "Initializing"; }
    public static string consoleAppDllVersion() { return "Console application version"; }
    public static string exeVersion() { return "Monitor version"; }
    /// <summary>
    /// These labels are named like the libraries in LibFileName: Ffi.dll, Ses2.dll, Nplf.dll and
    /// SysSet.dll.
    /// </summary>
    public static string ffiDllVersion() { return "FFI library version"; }
    public static string ses2DllVersion() { return "SES2 library version"; }
    public static string nplfDllVersion() { return "NPLF library version"; }
    public static string syssetDllVersion() { return "SysSet library version"; }
    public static string logItem() { return "Item"; }
    public static string saveStatus() { return "Version"; }
    public static string openLogFolderButtonLabel() { return "Open Log Folder"; }
    // followed by the configured folder
    public static string openLogFolder() { return "Open log folder: "; }
    public static string openLogFolderFail() { return "The log folder could not be opened."; }
}
