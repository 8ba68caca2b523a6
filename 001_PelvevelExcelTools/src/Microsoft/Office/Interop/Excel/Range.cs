/*
 * Declares late-bound COM views of an Excel cell range and its font and fill, so managed code can
 * read and write cells through the server's IDispatch. Members carry DispId attributes, and for
 * dispatch calls those numbers, not the C# names, decide which server member a call reaches.
 * Accessors that take arguments appear as get_/set_ methods marked SpecialName, while the indexer,
 * Value and Offset return dynamic so results can be chained without casts. Values cross as
 * VARIANTs and surface as object. Sub-objects such as Font, Interior and EntireColumn cross as
 * interface pointers typed with the interfaces declared here.
 */
using System;
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Marks Font as an existing COM interface identified by the GUID below; InterfaceIsIDispatch
    /// makes every call go through IDispatch::Invoke rather than a vtable slot.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(
        System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    [System.Runtime.InteropServices.GuidAttribute("0002084D-0000-0000-C000-000000000046")]
    public interface Font
    {
        /// <summary>
        /// Bold crosses as a VARIANT (UnmanagedType.Struct on an object), so reads return object
        /// that callers must convert, and any assigned value is boxed into a VARIANT.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(96)]
        object Bold
        {
            // InternalCall tells the runtime it supplies the implementation, which is why the
            // accessor has no body; the getter repeats the property's DispId.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(96)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
            get;
            // [In] marks the new value as sent to the server only, with nothing copied back.
            [param: System.Runtime.InteropServices.In()]
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(96)]
            set;
        }
    }

    /// <summary>
    /// Same IDispatch-only setup as Font, for the fill object that Range.Interior returns.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(
        System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    [System.Runtime.InteropServices.GuidAttribute("00020870-0000-0000-C000-000000000046")]
    public interface Interior
    {
        /// <summary>
        /// Color is its own dispatch member with its own DispId, read and written as a VARIANT.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(99)]
        object Color
        {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(99)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
            get;
            [param: System.Runtime.InteropServices.In()]
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(99)]
            set;
        }

        /// <summary>
        /// ColorIndex uses DispId 97, distinct from Color's 99; swapping the attributes would route
        /// reads and writes to the other member.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(97)]
        object ColorIndex
        {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(97)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
            get;
            [param: System.Runtime.InteropServices.In()]
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(97)]
            set;
        }
    }

    /// <summary>
    /// Range also derives from IEnumerable, so a foreach over a Range enumerates through the COM
    /// object's GetEnumerator rather than through any managed collection.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(
        System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    [System.Runtime.InteropServices.GuidAttribute("00020846-0000-0000-C000-000000000046")]
 
    public interface Range : System.Collections.IEnumerable
    {
        /// <summary>
        /// ClearContents returns the server's result as a VARIANT; callers that only need the side
        /// effect can ignore it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(
            System.Runtime.CompilerServices.MethodImplOptions.PreserveSig |
            System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(113)]
        [return:
           System.Runtime.InteropServices.MarshalAs(
                System.Runtime.InteropServices.UnmanagedType.Struct)]
        object ClearContents();

        /// <summary>
        /// Column comes back as a plain int, with no VARIANT conversion needed; Excel numbers
        /// columns from 1.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(240)]
        int Column { [System.Runtime.CompilerServices.MethodImplAttribute(
            System.Runtime.CompilerServices.MethodImplOptions.PreserveSig |
            System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(240)]
        get; }

        /// <summary>
        /// ColumnWidth is read and written as a VARIANT, so a numeric width such as 20 is boxed on
        /// set and must be converted after get.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(242)]
        object ColumnWidth
        {
            [System.Runtime.CompilerServices.MethodImplAttribute(
                System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | 
                System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(242)]
            [return: System.Runtime.InteropServices.MarshalAs(
                System.Runtime.InteropServices.UnmanagedType.Struct)]
            get;

            [param: System.Runtime.InteropServices.In()]
            [param: System.Runtime.InteropServices.MarshalAs(
                System.Runtime.InteropServices.UnmanagedType.Struct)]
            [System.Runtime.CompilerServices.MethodImplAttribute(
                System.Runtime.CompilerServices.MethodImplOptions.PreserveSig |
                System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(242)]
            set;
        }

        /// <summary>
        /// The indexer is the dispatch default member: DispId 0 is DISPID_VALUE in COM, and
        /// IndexerName("_Default") gives the compiled indexer that name. With RowIndex 2 and
        /// ColumnIndex 3 it addresses the cell in the range's second row and third column;
        /// returning dynamic lets a chained call like .Value compile without a cast.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerNameAttribute("_Default")]
        [System.Runtime.InteropServices.DispIdAttribute(0)]
        dynamic this[
            [System.Runtime.InteropServices.In()]
        [System.Runtime.InteropServices.Optional()]
        [System.Runtime.InteropServices.MarshalAs(
                System.Runtime.InteropServices.UnmanagedType.Struct)]
        object RowIndex,
            [System.Runtime.InteropServices.In()]
        [System.Runtime.InteropServices.Optional()]
        [System.Runtime.InteropServices.MarshalAs(
                System.Runtime.InteropServices.UnmanagedType.Struct)]
        object ColumnIndex]
        {
            // Getter and setter both carry DispId 0, so reads and writes go to the same default
            // member.
            [System.Runtime.CompilerServices.MethodImplAttribute(
                System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | 
                System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(0)]
            [return: System.Runtime.InteropServices.MarshalAs(
                System.Runtime.InteropServices.UnmanagedType.Struct)]
            get;
            // The setter repeats the Optional and Struct attributes for its value parameter, so
            // that value also crosses as a VARIANT.
            [param: System.Runtime.InteropServices.In()]
            [param: System.Runtime.InteropServices.Optional()]
            [param: System.Runtime.InteropServices.MarshalAs(
                System.Runtime.InteropServices.UnmanagedType.Struct)]
            [System.Runtime.CompilerServices.MethodImplAttribute(
                System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | 
                System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(0)]
            set;
        }

        /// <summary>
        /// EntireColumn returns a Range covering the whole worksheet columns this range touches,
        /// marshalled as an interface pointer.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(246)]
        Range EntireColumn
        {
            [System.Runtime.CompilerServices.MethodImplAttribute(
                System.Runtime.CompilerServices.MethodImplOptions.PreserveSig |
                System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(246)]
            [return: System.Runtime.InteropServices.MarshalAs(
                System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// Font hands back the Font interface declared above, which gives access to Bold for this
        /// range.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(146)]
        Font Font
        {
            [System.Runtime.CompilerServices.MethodImplAttribute(
                System.Runtime.CompilerServices.MethodImplOptions.PreserveSig |
                System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(146)]
            [return: System.Runtime.InteropServices.MarshalAs(
                System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// Insert takes Shift and CopyOrigin as optional VARIANTs sent to the server only, and
        /// returns the server's result as object.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(
            System.Runtime.CompilerServices.MethodImplOptions.PreserveSig |
            System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(252)]
        [return: System.Runtime.InteropServices.MarshalAs(
            System.Runtime.InteropServices.UnmanagedType.Struct)]
        object Insert(
            [System.Runtime.InteropServices.In()]
        [System.Runtime.InteropServices.Optional()]
        [System.Runtime.InteropServices.MarshalAs(
                System.Runtime.InteropServices.UnmanagedType.Struct)]
        object Shift,
            [System.Runtime.InteropServices.In()]
        [System.Runtime.InteropServices.Optional()]
        [System.Runtime.InteropServices.MarshalAs(
                System.Runtime.InteropServices.UnmanagedType.Struct)]
        object CopyOrigin);

        /// <summary>
        /// Interior returns the fill object declared above, whose Color and ColorIndex set the
        /// range's background.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(129)]
        Interior Interior
        {
            [System.Runtime.CompilerServices.MethodImplAttribute(
                System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | 
                System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(129)]
            [return: System.Runtime.InteropServices.MarshalAs(
                System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// Offset takes arguments, so it is declared as the get_Offset accessor with SpecialName
        /// rather than as a C# property. For example, get_Offset(1, 0) on A1 yields A2, one row
        /// down in the same column.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(
            System.Runtime.CompilerServices.MethodImplOptions.PreserveSig |
            System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        [System.Runtime.InteropServices.DispIdAttribute(254)]
        [return: System.Runtime.InteropServices.MarshalAs(
            System.Runtime.InteropServices.UnmanagedType.Interface)]
        Range get_Offset(
            [System.Runtime.InteropServices.In()]
        [System.Runtime.InteropServices.Optional()]
        [System.Runtime.InteropServices.MarshalAs(
                System.Runtime.InteropServices.UnmanagedType.Struct)]
        object RowOffset,
            [System.Runtime.InteropServices.In()]
        [System.Runtime.InteropServices.Optional()]
        [System.Runtime.InteropServices.MarshalAs(
                System.Runtime.InteropServices.UnmanagedType.Struct)]
        object ColumnOffset);

        /// <summary>
        /// Row pairs with Column to give the top-left cell of the range: a range starting at C5
        /// gives Row 5 and Column 3.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(257)]
        int Row { [System.Runtime.CompilerServices.MethodImplAttribute(
            System.Runtime.CompilerServices.MethodImplOptions.PreserveSig |
            System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(257)]
        get; }

        /// <summary>
        /// get_Value and set_Value share DispId 6 because they are the two halves of one
        /// parameterised property; the leading RangeValueDataType argument is optional and travels
        /// as a VARIANT.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(
            System.Runtime.CompilerServices.MethodImplOptions.PreserveSig |
            System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        [System.Runtime.InteropServices.DispIdAttribute(6)]
        [return: System.Runtime.InteropServices.MarshalAs(
            System.Runtime.InteropServices.UnmanagedType.Struct)]
        object get_Value(
            [System.Runtime.InteropServices.In()]
        [System.Runtime.InteropServices.Optional()]
        [System.Runtime.InteropServices.MarshalAs(
                System.Runtime.InteropServices.UnmanagedType.Struct)]
        object RangeValueDataType);

        /// <summary>
        /// set_Value takes the value to write last, as p1, after the RangeValueDataType argument.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(
            System.Runtime.CompilerServices.MethodImplOptions.PreserveSig |
            System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        [System.Runtime.InteropServices.DispIdAttribute(6)]
        void set_Value(
            [System.Runtime.InteropServices.In()]
        [System.Runtime.InteropServices.Optional()]
        [System.Runtime.InteropServices.MarshalAs(
                System.Runtime.InteropServices.UnmanagedType.Struct)]
        object RangeValueDataType,
            [System.Runtime.InteropServices.In()]
        [System.Runtime.InteropServices.Optional()]
        [System.Runtime.InteropServices.MarshalAs(
                System.Runtime.InteropServices.UnmanagedType.Struct)]
        object p1);
         
        /// <summary>
        /// AddComment attaches a note with the given Text, an optional VARIANT, and returns the new
        /// comment object as an interface pointer.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(
            System.Runtime.CompilerServices.MethodImplOptions.PreserveSig |
            System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(1389)]
        [return:
           System.Runtime.InteropServices.MarshalAs(
                System.Runtime.InteropServices.UnmanagedType.Interface)]
        Comment AddComment(
            [System.Runtime.InteropServices.In()]
        [System.Runtime.InteropServices.Optional()]
        [System.Runtime.InteropServices.MarshalAs(
                System.Runtime.InteropServices.UnmanagedType.Struct)]
        object Text);

        /// <summary>
        /// ClearComments removes the range's comments and returns nothing.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(
            System.Runtime.CompilerServices.MethodImplOptions.PreserveSig |
            System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(1390)]
        void ClearComments();

        /// <summary>
        /// Value exposes the cell data as a parameterless dynamic property, so its use is bound at
        /// run time and misuse shows up as a runtime error rather than a compile error.
        /// </summary>
        dynamic Value { get; set; }

        /// <summary>
        /// Offset is read-only and typed dynamic, so calls made through it are also bound at run
        /// time.
        /// </summary>
        dynamic Offset { get; }
    }
}
