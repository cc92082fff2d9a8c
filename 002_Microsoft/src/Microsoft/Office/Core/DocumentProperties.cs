/*
 * Declares the COM interface for a document's property collection, which .NET code can enumerate
 * and whose default member is Item.
 */
namespace Microsoft.Office.Core {
    using System;
    using System.Collections;
    using System.Reflection;
    using System.Runtime.InteropServices;

    [ComImport(), Guid("2DF8D04D-5BFA-101B-BDE5-00AA0044DE52"), DefaultMember("Item")]
    public interface DocumentProperties : IEnumerable {
        /// <summary>
        /// The custom marshaler turns the COM enumerator into a .NET IEnumerator, which lets
        /// foreach walk the properties.
        /// </summary>
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
    }
}
