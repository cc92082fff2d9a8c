/*
 * Declares a COM table-cell interface whose one member, also its default, returns the cell's
 * Range.
 */
namespace Microsoft.Office.Interop.Word {
    using System;
    using System.Reflection;
    using System.Runtime.InteropServices;

    [ComImport(), DefaultMember("Range"), Guid("0002094E-0000-0000-C000-000000000046")]
    public interface Cell
    {
        [DispId(0)]
        Microsoft.Office.Interop.Word.Range Range { [DispId(0)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }
}
