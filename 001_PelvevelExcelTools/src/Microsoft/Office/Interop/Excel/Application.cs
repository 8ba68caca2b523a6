/*
 * Declares the Excel COM interfaces the add-in reaches: the application's active workbook, that
 * workbook's active sheet and a worksheet's Range. ComImport with each Guid binds the interface to
 * that COM interface ID, so calls on a cast object go through COM.
 */
namespace Microsoft.Office.Interop.Excel
{
    [System.Runtime.InteropServices.ComImportAttribute]
    [System.Runtime.InteropServices.GuidAttribute("000208D5-0000-0000-C000-000000000046")]
    public interface Application
    {
        Workbook ActiveWorkbook { get; }
    }

    [System.Runtime.InteropServices.ComImportAttribute]
    [System.Runtime.InteropServices.GuidAttribute("000208DA-0000-0000-C000-000000000046")]
    public interface Workbook
    {
        dynamic ActiveSheet { get; }
    }

    [System.Runtime.InteropServices.ComImportAttribute]
    [System.Runtime.InteropServices.GuidAttribute("000208D8-0000-0000-C000-000000000046")]
    public interface Worksheet : _Worksheet
    {
        dynamic Range { get; }
    }

    [System.Runtime.InteropServices.ComImportAttribute]
    [System.Runtime.InteropServices.GuidAttribute("00024427-0000-0000-C000-000000000046")]
    public interface Comment
    {
    }
}
