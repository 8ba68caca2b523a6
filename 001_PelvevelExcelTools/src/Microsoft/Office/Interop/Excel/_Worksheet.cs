/*
 * Declares the worksheet members used to reach cells as Range objects: Cells for every cell,
 * Columns and Rows for whole columns and rows, and an indexer for an address or a pair of corner
 * cells. Each member is a getter only and returns a COM interface pointer typed as Range, so any
 * further work goes through that interface.
 */
namespace Microsoft.Office.Interop.Excel
{
    [System.Runtime.InteropServices.ComImportAttribute]
    [System.Runtime.InteropServices.GuidAttribute("000208D8-0000-0000-C000-000000000046")]
    public interface _Worksheet
    {
        /// <summary>
        /// Cells covers every cell on the sheet; indexing it, as in Cells[2, 3], reaches one cell
        /// through Range's default member.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(238)]
        Range Cells
        {
            [System.Runtime.CompilerServices.MethodImplAttribute(
                System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(238)]
            [return: System.Runtime.InteropServices.MarshalAs(
                System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// Columns returns the sheet's columns as a single Range.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(241)]
        Range Columns
        {
            [System.Runtime.CompilerServices.MethodImplAttribute(
                System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(241)]
            [return: System.Runtime.InteropServices.MarshalAs(
                System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// IndexerName("Range") gives the compiled indexer the name Range. Cell1 is required and
        /// Cell2 optional: sheet["A1"] gives one cell, and sheet["A1", "C3"] gives the block
        /// between those corners.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerNameAttribute("Range")]
        [System.Runtime.InteropServices.DispIdAttribute(197)]
        Range this[
            [System.Runtime.InteropServices.In()]
        [System.Runtime.InteropServices.MarshalAs(
                System.Runtime.InteropServices.UnmanagedType.Struct)]
        object Cell1,
            [System.Runtime.InteropServices.In()]
        [System.Runtime.InteropServices.Optional()]
        [System.Runtime.InteropServices.MarshalAs(
                System.Runtime.InteropServices.UnmanagedType.Struct)]
        object Cell2] {
            [System.Runtime.CompilerServices.MethodImplAttribute(
                System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(197)]
            [return: System.Runtime.InteropServices.MarshalAs(
                System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// Rows, like Columns, returns whole rows as one Range, marshalled as an interface pointer.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(258)]
        Range Rows
        {
            [System.Runtime.CompilerServices.MethodImplAttribute(
                System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(258)]
            [return: System.Runtime.InteropServices.MarshalAs(
                System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
    }
}
