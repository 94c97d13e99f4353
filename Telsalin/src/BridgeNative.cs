/*
 * Copies values between .NET objects and arrays held in the interpreter's memory. ObjectToPock
 * builds a new array, recursing into nested elements, and PockToType reads one back, using Element
 * for each item and MakeArray to rebuild .NET arrays. Both rely on Localp's layout helpers: a
 * header, then rank shape lengths, then row-major data, so an int[2,3] and its array share the
 * same element order.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Telsalin;

/// <summary>
/// Moves values between .NET and the interpreter's arrays.
/// </summary>
internal static unsafe class BridgeNative
{
    /// <summary>
    /// The file the assembly was loaded from; null for a dynamic assembly or one with no file.
    /// </summary>
    public static string AssemblyCodeBase(Assembly a)
    {
        // Location is empty for an assembly loaded from bytes, so that case also gives null.
        return (a.IsDynamic || String.IsNullOrEmpty(a.Location)) ? null : a.Location;
    }

    public static string PockToString(Pocket* p)
    {
        if (null == p || p->eltype != Interop.ELTYPES.CHAR)
            throw new InvalidCastException();
        // The length is the product of the shape, so a character matrix comes back as all its rows
        // run together.
        return new string((char*)Localp.pock_data(p), 0, (int)Localp.fast_bndcalc(p));
    }

    public static Pocket* StringToPock(sTelsalinInterfaces* s, string str)
    {
        // A rank-1 array of str.Length UTF-16 units; an empty string gives shape [0] and copies
        // nothing.
        Pocket* p = Localp.new_pocket(s, Interop.ELTYPES.CHAR, new ulong[] { (ulong)str.Length });
        str.AsSpan().CopyTo(new Span<char>(Localp.pock_data(p), str.Length));
        return p;
    }

    /// <summary>
    /// null leaves the slot empty; strings and chars become characters, small integers and bool
    /// a 32-bit integer, other numbers a double; an array keeps its shape; anything else is held
    /// as a reference.
    /// </summary>
    public static Pocket* ObjectToPock(sTelsalinInterfaces* s, object obj)
    {
        Pocket* p;
        switch (obj)
        {
            case null:
                return null;
            case string str:
                return StringToPock(s, str);
            case char c:
                // An empty shape makes a scalar, whose bound is 1.
                p = Localp.new_pocket(s, Interop.ELTYPES.CHAR, new ulong[0]);
                *(char*)Localp.pock_data(p) = c;
                return p;
            // These always fit in 32 bits; true becomes 1.
            case bool or sbyte or byte or short or ushort or int:
                p = Localp.new_pocket(s, Interop.ELTYPES.INT32, new ulong[0]);
                *(int*)Localp.pock_data(p) = Convert.ToInt32(obj);
                return p;
            // These may not fit in an int, so they are all stored as doubles.
            case uint or long or ulong or float or double or decimal:
                p = Localp.new_pocket(s, Interop.ELTYPES.DOUBLE, new ulong[0]);
                *(double*)Localp.pock_data(p) = Convert.ToDouble(obj);
                return p;
            case Array a:
                ulong[] shape = new ulong[a.Rank];
                for (int r = 0; r < a.Rank; ++r) shape[r] = (ulong)a.GetLength(r);
                Type et = a.GetType().GetElementType();
                // Only int, double and char arrays are copied raw; any other element type, such as
                // bool[] or string[], becomes a nested array of converted elements.
                Interop.ELTYPES eltype = (et == typeof(int)) ? Interop.ELTYPES.INT32
                    : (et == typeof(double)) ? Interop.ELTYPES.DOUBLE
                    : (et == typeof(char)) ? Interop.ELTYPES.CHAR
                    : Interop.ELTYPES.NESTED;
                p = Localp.new_pocket(s, eltype, shape);
                byte* d = Localp.pock_data(p);
                if (eltype == Interop.ELTYPES.NESTED)
                {
                    int i = 0;
                    // foreach walks a multidimensional array in row-major order, so i matches the
                    // ravel position.
                    foreach (object e in a) ((Pocket**)d)[i++] = ObjectToPock(s, e);
                }
                else
                {
                    // For example an int[2,3] is 6 × 4 = 24 bytes.
                    long bytes = a.LongLength * Localp.el_size(eltype);
                    fixed (byte* src = &MemoryMarshal.GetArrayDataReference(a))
                        Buffer.MemoryCopy(src, d, bytes, bytes);
                }
                return p;
            default:
                p = Localp.new_pocket(s, Interop.ELTYPES.REFERENCE, new ulong[0]);
                *(IntPtr*)Localp.pock_data(p) = GCHandle.ToIntPtr(GCHandle.Alloc(obj));
                return p;
        }
    }

    /// <summary>
    /// The reverse of ObjectToPock; where t is given and the result is not already a t, it is
    /// converted to t, an array element by element.
    /// </summary>
    public static object PockToType(sTelsalinInterfaces* s, Pocket* p, int n, Type t)
    {
        if (null == p) return null;
        object r;
        if (0 == p->rank)
            r = Element(p, 0);
        else if (p->eltype == Interop.ELTYPES.CHAR && 1 == p->rank)
            r = PockToString(p);
        else
        {
            // BOOL through INT32 all read back as int through get_int.
            Type et = (p->eltype <= Interop.ELTYPES.INT32) ? typeof(int)
                : (p->eltype == Interop.ELTYPES.DOUBLE) ? typeof(double)
                : (p->eltype == Interop.ELTYPES.CHAR) ? typeof(char)
                : typeof(object);
            object[] ravel = new object[Localp.fast_bndcalc(p)];
            for (int i = 0; i < ravel.Length; ++i) ravel[i] = Element(p, (ulong)i);
            r = MakeArray(et, Array.ConvertAll(Localp.pock_shape(p), l => (int)l), ravel);
        }
        // A result is returned as it is when no type is asked for or it already fits.
        if (null == t || null == r || t.IsInstanceOfType(r))
            return r;
        if (r is Array a && t.IsArray)
        {
            Type et = t.GetElementType();
            int[] lengths = Enumerable.Range(0, a.Rank).Select(a.GetLength).ToArray();
            // Each element goes through Convert.ChangeType, so an int[] asked for as double[]
            // becomes a new double[] of the same lengths.
            return MakeArray(et, lengths, a.Cast<object>().Select(e => Convert.ChangeType(e, et)).ToArray());
        }
        return Convert.ChangeType(r, t);
    }

    static object Element(Pocket* p, ulong i)
    {
        byte* d = Localp.pock_data(p);
        switch (p->eltype)
        {
            case Interop.ELTYPES.DOUBLE: return ((double*)d)[i];
            case Interop.ELTYPES.CHAR: return ((char*)d)[i];
            case Interop.ELTYPES.NESTED: return PockToType(null, ((Pocket**)d)[i], -1, null);
            case Interop.ELTYPES.REFERENCE: return GCHandle.FromIntPtr(((IntPtr*)d)[i]).Target;
            default: return (int)Localp.get_int(p, i);
        }
    }

    /// <summary>
    /// An array of et with the given lengths, filled from ravel in row-major order.
    /// </summary>
    static Array MakeArray(Type et, int[] lengths, object[] ravel)
    {
        Array a = Array.CreateInstance(et, lengths);
        int[] at = new int[lengths.Length];
        foreach (object e in ravel)
        {
            a.SetValue(e, at);
            // Steps the index like an odometer, last axis fastest: for lengths [2,3], at runs
            // [0,0], [0,1], [0,2], [1,0], and so on.
            for (int r = at.Length - 1; r >= 0 && ++at[r] == lengths[r]; --r) at[r] = 0;
        }
        return a;
    }
}
