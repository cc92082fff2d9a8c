/*
 * Declares the COM collection of custom XML parts held in a document; Storage uses it to add a
 * part from an XML string and later to find that part again by its id.
 */
namespace Microsoft.Office.Core {
    using System;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Collections;

    [ComImport(), Guid("000CDB09-0000-0000-C000-000000000046"), DefaultMember("Item")]
    public interface _CustomXMLParts : _IMsoDispObj, IEnumerable {
        
        /// <summary>
        /// XML defaults to an empty string and SchemaCollection is optional; Storage passes
        /// Type.Missing for it.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(1610809347)]
        CustomXMLPart Add([In, MarshalAs(UnmanagedType.BStr), Optional, DefaultParameterValue("")] string XML, [In, MarshalAs(UnmanagedType.Struct), Optional] object SchemaCollection);

        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(1610809348)]
        CustomXMLPart SelectByID([In, MarshalAs(UnmanagedType.BStr)] string Id);
    }
}
