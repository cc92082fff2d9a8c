/*
 * Declares three ribbon COM interfaces by GUID: a control that reports its Id, a hook that returns
 * custom UI markup for a ribbon id, and a ribbon handle that can invalidate a control or activate
 * a tab.
 */
namespace Microsoft.Office.Core {
    using System;
    using System.Runtime.InteropServices;

    [ComImport()]
    [Guid("000C0395-0000-0000-C000-000000000046")]
    public interface IRibbonControl {
        [DispId(1)]
        string Id { [DispId(1)] [return: MarshalAs(UnmanagedType.BStr)] get; }
    }

    [ComImport()]
    [Guid("000C0396-0000-0000-C000-000000000046")]
    public interface IRibbonExtensibility {
        /// <summary>
        /// The markup comes back as a BStr, and RibbonID names the ribbon it is requested for.
        /// </summary>
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(1)]
        string GetCustomUI([In, MarshalAs(UnmanagedType.BStr)] string RibbonID);
    }

    [ComImport()]
    [Guid("000C03A7-0000-0000-C000-000000000046")]
    public interface IRibbonUI {
        /// <summary>
        /// The DispIds are fixed by the COM type and must stay as written.
        /// </summary>
        [DispId(2)]
        void InvalidateControl([In, MarshalAs(UnmanagedType.BStr)] string ControlID);

        [DispId(4)]
        void ActivateTab([In, MarshalAs(UnmanagedType.BStr)] string ControlID);
    }
}
