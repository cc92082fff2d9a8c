/*
 * Declares the COM border collection with readable and writable inside and outside colors, each
 * bound to its DispId on both accessors.
 */
namespace Microsoft.Office.Interop.Word {
    using System;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Collections;

    [ComImport(), Guid("0002093C-0000-0000-C000-000000000046"), DefaultMember("Item")]
    public interface Borders : IEnumerable {
        [DispId(0x20)]
        WdColor InsideColor {
            [DispId(0x20)]
            get;
            [DispId(0x20)]
            [param: In]
            set;
        }

        [DispId(0x21)]
        WdColor OutsideColor {
            [DispId(0x21)]
            get;
            [DispId(0x21)]
            [param: In]
            set;
        }
    }
}
