/*
 * Declares the small part of Excel's COM automation interfaces that the code uses: adding a
 * workbook, auto-fitting columns, and reading or writing cells through a Range's default indexer.
 * TypeIdentifier with each interface's Guid lets the runtime treat these as the same types as
 * Excel's own interop interfaces, and each member is reached by its DispId.
 */
namespace Microsoft.Office.Interop.Excel {
    using System;
    using System.Collections;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security.Permissions;

    [ComImport, CompilerGenerated, TypeIdentifier, DefaultMember("_Default"), Guid("000208DB-0000-0000-C000-000000000046")]
    public interface Workbooks : IEnumerable
    {
        /// <summary>
        /// LCIDConversion(1) passes the locale identifier as the second COM argument, after
        /// Template.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), LCIDConversion(1), DispId(0xb5)][return: MarshalAs(UnmanagedType.Interface)]
        Workbook Add([In, Optional, MarshalAs(UnmanagedType.Struct)] object Template);
    }

    /// <summary>
    /// InterfaceType 2 is InterfaceIsIDispatch, so every call on Range goes through IDispatch by
    /// DispId.
    /// </summary>
    [ComImport, CompilerGenerated, InterfaceType((short) 2), Guid("00020846-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface Range : IEnumerable
    {
        [MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig), DispId(0xed)][return: MarshalAs(UnmanagedType.Struct)]
        object AutoFit();

        [DispId(0xf1)]
        Microsoft.Office.Interop.Excel.Range Columns { [MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig), DispId(0xf1)][return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// Range's default member (DispId 0); both the row and column arguments are optional.
        /// </summary>
        [IndexerName("_Default"), DispId(0)]
        object this[[In, Optional, MarshalAs(UnmanagedType.Struct)] object RowIndex, [In, Optional, MarshalAs(UnmanagedType.Struct)] object ColumnIndex] { [MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig), DispId(0)][return: MarshalAs(UnmanagedType.Struct)] get; [MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig), DispId(0)] set; }
    }
}
