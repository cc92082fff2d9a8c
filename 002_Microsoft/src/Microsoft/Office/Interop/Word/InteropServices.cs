/*
 * Declares delegate types that match application window events: activation and deactivation
 * receive the document and window, and selection change receives the selection.
 */
namespace Microsoft.Office.Interop.Word {
    using System.Runtime.InteropServices;

    public delegate void ApplicationEvents4_WindowActivateEventHandler([In, MarshalAs(UnmanagedType.Interface)] Document Doc, [In, MarshalAs(UnmanagedType.Interface)] Window Wn);

    /// <summary>
    /// A handler can set Cancel to true through the ref parameter to tell Word to skip its own
    /// double-click handling.
    /// </summary>
    public delegate void ApplicationEvents4_WindowBeforeDoubleClickEventHandler([In, MarshalAs(UnmanagedType.Interface)] Selection Sel, [In, Out] ref bool Cancel);

    public delegate void ApplicationEvents4_WindowDeactivateEventHandler([In, MarshalAs(UnmanagedType.Interface)] Document Doc, [In, MarshalAs(UnmanagedType.Interface)] Window Wn);

    public delegate void ApplicationEvents4_WindowSelectionChangeEventHandler([In, MarshalAs(UnmanagedType.Interface)] Selection Sel);
}
