/*
 * Declares a COM table-column interface that exposes its read-only Index.
 */
namespace Microsoft.Office.Interop.Word {
    using System;
    using System.Runtime.InteropServices;
    using Microsoft.Office.Core;

    [ComImport(), Guid("0002094F-0000-0000-C000-000000000046")]
    public interface Column {
        [DispId(6)]
        int Index { [DispId(6)] get; }
    }
}
