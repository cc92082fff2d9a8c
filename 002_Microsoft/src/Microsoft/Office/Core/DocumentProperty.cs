/*
 * Declares the COM interface for one document property: a BStr name, a VARIANT value, and Delete,
 * which Storage calls to drop a saved entry.
 */
namespace Microsoft.Office.Core {
    using System;
    using System.Reflection;
    using System.Runtime.InteropServices;

    [ComImport(), DefaultMember("Value"), Guid("2DF8D04E-5BFA-101B-BDE5-00AA0044DE52")]
    public interface DocumentProperty {
        void Delete();
        [DispId(3)]
        string Name { [LCIDConversion(0)] [return: MarshalAs(UnmanagedType.BStr)] get; [LCIDConversion(0)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        /// <summary>
        /// DispId 0 makes Value the COM default member, matching the DefaultMember attribute on the
        /// interface.
        /// </summary>
        [DispId(0)]
        object Value { [LCIDConversion(0)] [return: MarshalAs(UnmanagedType.Struct)] get; [LCIDConversion(0)] [param: In, MarshalAs(UnmanagedType.Struct)] set; }
    }
}
