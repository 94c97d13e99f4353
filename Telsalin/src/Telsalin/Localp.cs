/*
 * Localp wraps a pointer to a LOCALP slot together with the sTelsalinInterfaces pointer taken from
 * a workspace provider. It exposes array queries, construction, resizing and value conversion to
 * and from pockets. Nearly every public method is an overload family whose variants take no index,
 * an int, a ulong or an int[]; each variant normalises that argument into a ulong[] path and
 * forwards it to the single ulong[] form, where an empty path stands for the slot itself.
 * Conversions into pockets go through BridgeNative and then install, and conversions out read the
 * slot's Pocket pointer through get_pp. TelsalinWorkspace is one provider that hands the interface
 * pointer to Localp's constructor.
 */
using System;
using System.Runtime.InteropServices;
using System.Reflection.Emit;

namespace Telsalin
{
    /// <summary>
    /// Has no members beyond a public parameterless constructor, so an instance carries only its
    /// identity and type.
    /// </summary>
    public class Null
    {
        public Null() { }
    }


    public unsafe partial class Localp
    {
        /// <summary>
        /// Points at the LOCALP whose first eight bytes are read and written by p and viewed by
        /// get_pp.
        /// </summary>
        private LOCALP* lp;
        /// <summary>
        /// Copied from the provider or from another Localp at construction, and passed to the
        /// BridgeNative conversions that take an interface pointer.
        /// </summary>
        private sTelsalinInterfaces* sdyalog;

        static int[] _null_i_index = null;
        /// <summary>
        /// Created on the first call and reused afterwards, so the no-index int[] overloads
        /// allocate nothing after that; a zero-length array has no elements a callee could change.
        /// </summary>
        static int[] null_i_index()
        {
            if (null == _null_i_index) _null_i_index = new int[] { };
            return _null_i_index;
        }

        static ulong[] _null_index = null;
        /// <summary>
        /// The ulong counterpart of null_i_index, supplied as the empty path to the ulong[] forms.
        /// </summary>
        static ulong[] null_index()
        {
            if (null == _null_index) _null_index = new ulong[] { };
            return _null_index;
        }

        /// <summary>
        /// int[] indices get the same non-negative check as shapes.
        /// </summary>
        static ulong[] new_index(int[] i)
        {
            return new_shape(i);
        }
        static ulong[] new_index(ulong i)
        {
            return new ulong[1] { i };
        }
        static ulong[] new_index(int i)
        {
            return new ulong[1] { (ulong)i };
        }

        /// <summary>
        /// Copies an int[] into a ulong[] element by element and throws ShapeException at the first
        /// negative entry: {2, 3} gives {2, 3}, {2, -1} throws at position 1, and an empty input
        /// gives an empty result.
        /// </summary>
        static ulong[] new_shape(int[] i)
        {
            int j;
            int elem;
            ulong[] retn;
            int l = i.Length;
            retn = new ulong[l];
            for (j = 0; j < l; ++j)
            {
                elem = i[j];
                if (elem >= 0)
                {
                    retn[j] = (ulong)elem;
                    continue;
                }
                throw new ShapeException();
            }
            return retn;
        }
        static ulong[] new_shape(ulong i)
        {
            return new ulong[1] { i };
        }
        /// <summary>
        /// Unlike the int[] form, a single int is cast to ulong without the negativity check.
        /// </summary>
        static ulong[] new_shape(int i)
        {
            return new ulong[1] { (ulong)i };
        }

        [System.Serializable]
        private class AccessException : System.Exception
        {
            public AccessException() : base("Invalid access to nested array") { }
        }
        [System.Serializable]
        private class ShapeException : System.Exception
        {
            public ShapeException() : base("Invalid shape for APL array") { }
        }

        /// <summary>
        /// Reads and writes the first eight bytes at lp as a long; get_pp views the same storage as
        /// a Pocket pointer.
        /// </summary>
        internal IntPtr p // accesses lp->p
        {
            get
            {
                return (IntPtr)(*(long*)lp);
            }
            set
            {
                *(long*)lp = (long)value;
            }
        }

        /// <summary>
        /// Reinterprets lp itself as a Pocket**, the address of the slot's top-level pocket
        /// pointer.
        /// </summary>
        internal Pocket** get_pp()
        {
            return (Pocket**)lp;
        }
        /// <summary>
        /// Wraps the single index into a one-element path for the ulong[] form.
        /// </summary>
        internal Pocket** get_pp(ulong index)
        {
            return get_pp(new ulong[1] { index });
        }

        /// <summary>
        /// The empty path targets the slot itself; the ulong overload wraps its index into a
        /// one-element path in the same way.
        /// </summary>
        internal IntPtr install(Pocket* p)
        {
            return install(p, null_index());
        }

        internal IntPtr install(Pocket* p, ulong index)
        {
            return install(p, new ulong[1] { index });
        }

        /// <summary>
        /// Only the interface pointer is taken from t, not its lp, and it is assigned before Regp
        /// is called.
        /// </summary>
        public Localp(Localp t)
        {
            this.sdyalog = t.sdyalog;
            this.Regp();
        }

        /// <summary>
        /// get_sdyalog is called once here, so this instance does not see a later change in what
        /// the provider returns.
        /// </summary>
        internal Localp(ISTelsalinProvider ws)
        {
            this.sdyalog = ws.get_sdyalog();
            this.Regp();
        }

        /// <summary>
        /// shape() and shape(int) go to the int[] form and return int[]; shape(ulong) and bshape go
        /// to the ulong[] form and return ulong[].
        /// </summary>
        public int[] shape()
        {
            return shape(null_i_index());
        }
        public int[] shape(int index)
        {
            return shape(new int[1] { index });
        }
        public ulong[] shape(ulong index)
        {
            return shape(new ulong[1] { index });
        }
        public ulong[] bshape()
        {
            return shape(null_index());
        }
        /// <summary>
        /// isnull(int) casts its index without a check, while isnull(int[]) validates through
        /// new_shape; every variant reaches the ulong[] form.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool isnull()
        {
            return isnull(null_index());
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool isnull(int index)
        {
            return isnull(new ulong[1] { (ulong)index });
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool isnull(ulong index)
        {
            return isnull(new ulong[1] { index });
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool isnull(int[] index)
        {
            return isnull(new_shape(index));
        }

        public void squeeze()
        {
            squeeze(null_index());
        }
        public void squeeze(int index)
        {
            squeeze(new ulong[1] { (ulong)index });
        }
        public void squeeze(ulong index)
        {
            squeeze(new ulong[1] { index });
        }
        public void squeeze(int[] index)
        {
            squeeze(new_shape(index));
        }
        public IntPtr data()
        {
            return data(null_index());
        }
        public IntPtr data(int index)
        {
            return data(new ulong[1] { (ulong)index });
        }
        public IntPtr data(ulong index)
        {
            return data(new ulong[1] { index });
        }
        public IntPtr data(int[] index)
        {
            return data(new_shape(index));
        }
        /// <summary>
        /// Dereferences the Pocket pointer at the path and passes it to fast_bndcalc. The
        /// int-returning overloads cast the ulong result to int, while bound(ulong), bound(ulong[])
        /// and bbound return it unchanged.
        /// </summary>
        public int bound()
        {
            return (int)fast_bndcalc(*get_pp(null_index()));
        }
        public int bound(int index)
        {
            return (int)fast_bndcalc(*get_pp(new ulong[1] { (ulong)index }));
        }
        public ulong bound(ulong index)
        {
            return fast_bndcalc(*get_pp(new ulong[1] { index }));
        }
        public int bound(int[] index)
        {
            return (int)fast_bndcalc(*get_pp(new_shape(index)));
        }
        public ulong bound(ulong[] index)
        {
            return fast_bndcalc(*get_pp(index));
        }
        public ulong bbound()
        {
            return fast_bndcalc(*get_pp(null_index()));
        }
        /// <summary>
        /// A scalar bound becomes a one-element shape: mkarray(e, 5) forwards shape {5} with the
        /// empty path, and mkarray(e, 5, 2) forwards shape {5} with path {2}.
        /// </summary>
        public IntPtr mkarray(Interop.ELTYPES eltype, int bound)
        {
            return mkarray(eltype, new ulong[1] { (ulong)bound }, null_index());
        }
        public IntPtr mkarray(Interop.ELTYPES eltype, ulong bound)
        {
            return mkarray(eltype, new ulong[1] { bound }, null_index());

        }
        public IntPtr mkarray(Interop.ELTYPES eltype, int bound, int index)
        {
            return mkarray(eltype, new ulong[1] { (ulong)bound }, new ulong[1] { (ulong)index });
        }
        public IntPtr mkarray(Interop.ELTYPES eltype, ulong bound, ulong index)
        {
            return mkarray(eltype, new ulong[1] { bound }, new ulong[1] { index });
        }
        public IntPtr mkarray(Interop.ELTYPES eltype, int bound, int[] index)
        {
            return mkarray(eltype, new ulong[1] { (ulong)bound }, new_shape(index));
        }
        public IntPtr mkarray(Interop.ELTYPES eltype, ulong bound, ulong[] index)
        {
            return mkarray(eltype, new ulong[1] { bound }, index);
        }
        /// <summary>
        /// int[] shapes pass through new_shape, so a negative dimension throws ShapeException
        /// before the ulong[] form is reached.
        /// </summary>
        public IntPtr mkarray(Interop.ELTYPES eltype, int[] shape)
        {
            return mkarray(eltype, new_shape(shape), null_index());
        }
        public IntPtr mkarray(Interop.ELTYPES eltype, ulong[] shape)
        {
            return mkarray(eltype, shape, null_index());
        }
        public IntPtr mkarray(Interop.ELTYPES eltype, int[] shape, int index)
        {
            return mkarray(eltype, new_shape(shape), new ulong[1] { (ulong)index });
        }
        public IntPtr mkarray(Interop.ELTYPES eltype, ulong[] shape, ulong index)
        {
            return mkarray(eltype, shape, new ulong[1] { index });
        }
        public IntPtr mkarray(Interop.ELTYPES eltype, int[] shape, int[] index)
        {
            return mkarray(eltype, new_shape(shape), new_shape(index));
        }
        /// <summary>
        /// Both arrays are validated by new_shape, whereas resizevector and resizematrix build
        /// their shapes themselves.
        /// </summary>
        public void resizearray(int[] els, int[] index)
        {
            resizearray(new_shape(els), new_shape(index));
        }
        /// <summary>
        /// A vector resize uses a one-element shape: resizevector(7) forwards {7} with the empty
        /// path.
        /// </summary>
        public void resizevector(int els)
        {
            resizearray(new ulong[1] { (ulong)els }, null_index());
        }
        public void resizevector(ulong els)
        {
            resizearray(new ulong[1] { els }, null_index());
        }

        public void resizevector(int els, int index)
        {
            resizearray(new ulong[1] { (ulong)els }, new ulong[1] { (ulong)index });
        }

        public void resizevector(ulong els, ulong index)
        {
            resizearray(new ulong[1] { els }, new ulong[1] { index });
        }

        public void resizevector(int els, int[] index)
        {
            resizearray(new ulong[1] { (ulong)els }, new_shape(index));
        }

        public void resizevector(ulong els, ulong[] index)
        {
            resizearray(new ulong[1] { els }, index);
        }

        /// <summary>
        /// Rows and cols become the two-element shape {rows, cols}, so resizematrix(2, 3) forwards
        /// {2, 3} with the empty path. The int forms cast each value without the new_shape check.
        /// </summary>
        public void resizematrix(int rows, int cols)
        {
            resizematrix((ulong)rows, (ulong)cols, null_index());
        }
        public void resizematrix(ulong rows, ulong cols)
        {
            resizematrix(rows, cols, null_index());
        }
        public void resizematrix(int rows, int cols, int index)
        {
            resizematrix((ulong)rows, (ulong)cols, new ulong[1] { (ulong)index });
        }
        public void resizematrix(ulong rows, ulong cols, ulong index)
        {
            resizematrix(rows, cols, new ulong[1] { index });
        }
        public void resizematrix(int rows, int cols, int[] index)
        {
            resizematrix((ulong)rows, (ulong)cols, new_shape(index));
        }
        public void resizematrix(ulong rows, ulong cols, ulong[] index)
        {
            resizearray(new ulong[2] { rows, cols }, index);
        }
        /// <summary>
        /// Reads the Pocket pointer stored at the path and converts it with PockToString; unlike
        /// the other conversions, this one passes no interface pointer.
        /// </summary>
        public string pocktostring()
        {
            return BridgeNative.PockToString(*get_pp(null_index()));
        }
        public string pocktostring(int index)
        {
            return BridgeNative.PockToString(*get_pp(new ulong[1] { (ulong)index }));
        }
        public string pocktostring(ulong index)
        {
            return BridgeNative.PockToString(*get_pp(new ulong[1] { index }));
        }
        public string pocktostring(int[] index)
        {
            return BridgeNative.PockToString(*get_pp(new_shape(index)));
        }
        public string pocktostring(ulong[] index)
        {
            return BridgeNative.PockToString(*get_pp(index));
        }

        /// <summary>
        /// Inclusive at both ends: range_check(127, -128, 127) returns 127, while range_check(128,
        /// -128, 127) throws OverflowException.
        /// </summary>
        public static int range_check(int val, int min, int max)
        {
            if (val >= min && val <= max)
                return val;
            throw new System.OverflowException();
        }

        public Int16 pocktoint16()
        {
            return pocktoint16(null_index());
        }

        public Int16 pocktoint16(int index)
        {
            return pocktoint16(new ulong[1] { (ulong)index });
        }
        public Int16 pocktoint16(ulong index)
        {
            return pocktoint16(new ulong[1] { index });
        }

        public SByte pocktoint8()
        {
            return pocktoint8(null_index());
        }
        public SByte pocktoint8(int index)
        {
            return pocktoint8(new ulong[1] { (ulong)index });
        }
        public SByte pocktoint8(ulong index)
        {
            return pocktoint8(new ulong[1] { index });
        }
        /// <summary>
        /// Reads the value as an Int32 and narrows it, so 100 becomes (SByte)100, while 200 or -129
        /// throws OverflowException instead of wrapping.
        /// </summary>
        public SByte pocktoint8(int[] index)
        {
            int i = this.pocktoint32(index);
            if ((i >= SByte.MinValue) && i <= SByte.MaxValue) return (SByte)i;
            throw new System.OverflowException();
        }

        public Byte pocktobyte()
        {
            return pocktobyte(null_index());
        }

        public Byte pocktobyte(int index)
        {
            return pocktobyte(new ulong[1] { (ulong)index });
        }

        public Byte pocktobyte(ulong index)
        {
            return pocktobyte(new ulong[1] { index });
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool pocktobool()
        {
            return pocktobool(null_index());
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool pocktobool(int index)
        {
            return pocktobool(new ulong[1] { (ulong)index });
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool pocktobool(ulong index)
        {
            return pocktobool(new ulong[1] { index });
        }


        /// <summary>
        /// The null is cast to System.Type because a bare null would match the int[], ulong[] and
        /// Type overloads equally and would not compile.
        /// </summary>
        public object pocktoobj()
        {
            return pocktoobj((System.Type)null);
        }

        /// <summary>
        /// The int index is cast to ulong and paired with a null type, so the call reaches
        /// pocktoobj(ulong, Type).
        /// </summary>
        public object pocktoobj(int index)
        {
            return pocktoobj((ulong)index, null);
        }

        public object pocktoobj(ulong index)
        {
            return pocktoobj(index, null);
        }

        public object pocktoobj(int[] index)
        {
            return pocktoobj(index, null);
        }

        public object pocktoobj(ulong[] index)
        {
            return pocktoobj(index, null);
        }

        /// <summary>
        /// Every pocktoobj form passes -1 as the third PockToType argument and forwards t; the
        /// overloads without a type supply null for it.
        /// </summary>
        public object pocktoobj(System.Type t)
        {
            Pocket* p = *get_pp(null_index());
            return BridgeNative.PockToType(this.sdyalog, p, -1, t);
        }

        public object pocktoobj(int index, System.Type t)
        {
            Pocket* p = *get_pp(new ulong[1] { (ulong)index });
            return BridgeNative.PockToType(this.sdyalog, p, -1, t);
        }

        public object pocktoobj(ulong index, System.Type t)
        {
            Pocket* p = *get_pp(new ulong[1] { index });
            return BridgeNative.PockToType(this.sdyalog, p, -1, t);
        }

        public object pocktoobj(int[] index, System.Type t)
        {
            Pocket* p = *get_pp(new_shape(index));
            return BridgeNative.PockToType(this.sdyalog, p, -1, t);
        }

        public object pocktoobj(ulong[] index, System.Type t)
        {
            Pocket* p = *get_pp(index);
            return BridgeNative.PockToType(this.sdyalog, p, -1, t);
        }

        public IntPtr objtopock(object obj)
        {
            return objtopock(obj, null_index());
        }

        public IntPtr objtopock(object obj, int index)
        {
            return objtopock(obj, new ulong[1] { (ulong)index });
        }

        public IntPtr objtopock(object obj, ulong index)
        {
            return objtopock(obj, new ulong[1] { index });
        }

        public IntPtr objtopock(object obj, int[] index)
        {
            return objtopock(obj, new_shape(index));
        }

        /// <summary>
        /// get_pp(index) runs before the object is converted and its result is discarded, so any
        /// failure for that path surfaces before ObjectToPock creates a pocket. The new pocket is
        /// then installed at the same path, and install's result is returned.
        /// </summary>
        public IntPtr objtopock(object obj, ulong[] index)
        {
            get_pp(index);
            Pocket* p = BridgeNative.ObjectToPock(this.sdyalog, obj);
            return install(p, index);
        }

        public IntPtr stringtopock(string s)
        {
            return stringtopock(s, null_index());
        }

        public IntPtr stringtopock(string s, int index)
        {
            return stringtopock(s, new ulong[1] { (ulong)index });
        }

        public IntPtr stringtopock(string s, ulong index)
        {
            return stringtopock(s, new ulong[1] { index });
        }

        public IntPtr stringtopock(string s, int[] index)
        {
            return stringtopock(s, new_shape(index));
        }

        /// <summary>
        /// Follows the same order as objtopock(object, ulong[]): touch the path, convert the string
        /// with StringToPock, then install the result at that path.
        /// </summary>
        public IntPtr stringtopock(string s, ulong[] index)
        {
            get_pp(index);
            Pocket* p = BridgeNative.StringToPock(this.sdyalog, s);
            return install(p, index);
        }

        public IntPtr doubletopock(double i)
        {
            return doubletopock(i, null_index());
        }

        public IntPtr doubletopock(double i, int index)
        {
            return doubletopock(i, new ulong[1] { (ulong)index });
        }

        public IntPtr doubletopock(double i, ulong index)
        {
            return doubletopock(i, new ulong[1] { index });
        }

        public IntPtr doubletopock(double i, int[] index)
        {
            return doubletopock(i, new_shape(index));
        }

        public IntPtr int32topock(Int32 i)
        {
            return int32topock(i, null_index());
        }

        public IntPtr int32topock(Int32 i, int index)
        {
            return int32topock(i, new ulong[1] { (ulong)index });
        }

        public IntPtr int32topock(Int32 i, ulong index)
        {
            return int32topock(i, new ulong[1] { index });
        }

        public IntPtr int32topock(Int32 i, int[] index)
        {
            return int32topock(i, new_shape(index));
        }

        /// <summary>
        /// Int16, SByte and bool have no pocket conversions of their own; each is widened to Int32
        /// and sent to int32topock at the same path.
        /// </summary>
        public IntPtr int16topock(Int16 i)
        {
            return int32topock(i, null_index());
        }

        public IntPtr int16topock(Int16 i, int index)
        {
            return int32topock(i, new ulong[1] { (ulong)index });
        }

        public IntPtr int16topock(Int16 i, ulong index)
        {
            return int32topock(i, new ulong[1] { index });
        }

        public IntPtr int16topock(Int16 i, int[] index)
        {
            return int32topock(i, new_shape(index));
        }

        public IntPtr int16topock(Int16 i, ulong[] index)
        {
            return int32topock(i, index);
        }

        public IntPtr int8topock(SByte i)
        {
            return int32topock(i, null_index());
        }

        public IntPtr int8topock(SByte i, int index)
        {
            return int32topock(i, new ulong[1] { (ulong)index });
        }

        public IntPtr int8topock(SByte i, ulong index)
        {
            return int32topock(i, new ulong[1] { index });
        }

        public IntPtr int8topock(SByte i, int[] index)
        {
            return int32topock(i, new_shape(index));
        }

        public IntPtr int8topock(SByte i, ulong[] index)
        {
            return int32topock(i, index);
        }

        /// <summary>
        /// true is stored as the integer 1 and false as 0.
        /// </summary>
        public IntPtr booltopock([MarshalAs(UnmanagedType.U1)] bool i)
        {
            return int32topock(i ? 1 : 0, null_index());
        }

        public IntPtr booltopock([MarshalAs(UnmanagedType.U1)]bool i, int index)
        {
            return int32topock(i ? 1 : 0, new ulong[1] { (ulong)index });
        }

        public IntPtr booltopock([MarshalAs(UnmanagedType.U1)]bool i, ulong index)
        {
            return int32topock(i ? 1 : 0, new ulong[1] { index });
        }

        public IntPtr booltopock([MarshalAs(UnmanagedType.U1)]bool i, int[] index)
        {
            return int32topock(i ? 1 : 0, new_shape(index));
        }

        public IntPtr booltopock([MarshalAs(UnmanagedType.U1)]bool i, ulong[] index)
        {
            return int32topock(i ? 1 : 0, index);
        }

        /// <summary>
        /// Dup(fm) uses the empty path for both target and source. The single-index forms index
        /// only the target and leave fm's path empty, and the int[] form takes the target path
        /// first.
        /// </summary>
        public void Dup(Localp fm)
        {
            Dup(fm, null_index(), null_index());
        }
        public void Dup(Localp fm, int to_index)
        {
            Dup(fm, new ulong[1] { (ulong)to_index }, null_index());
        }
        public void Dup(Localp fm, ulong to_index)
        {
            Dup(fm, new ulong[1] { to_index }, null_index());
        }
        public void Dup(Localp fm, int[] to_index, int[] fm_index)
        {
            Dup(fm, new_shape(to_index), new_shape(fm_index));
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool prototype(Localp to, int[] index)
        {
            return prototype(to, new_shape(index));
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool prototype(Localp to, ulong index)
        {
            return prototype(to, new ulong[] { index });
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool prototype(Localp to, int index)
        {
            return prototype(to, new ulong[] { (ulong)index });
        }

        /// <summary>
        /// Uses the empty path; the other forms validate an int[] through new_shape or cast a
        /// scalar, then forward the path together with to.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool prototype(Localp to)
        {
            return prototype(to, null_index());
        }

    }

    /// <summary>
    /// Holds the interface pointer and returns it through ISTelsalinProvider; because get_sdyalog
    /// is virtual, a subclass can supply a different pointer.
    /// </summary>
    public unsafe class TelsalinWorkspace : ISTelsalinProvider
    {
        sTelsalinInterfaces* sdyalog;
        /// <summary>
        /// The IntPtr is reinterpreted as a sTelsalinInterfaces pointer, and only the address is
        /// stored.
        /// </summary>
        internal TelsalinWorkspace(IntPtr _idyalog)
        {
            sdyalog = (sTelsalinInterfaces*)_idyalog.ToPointer();
        }
        internal TelsalinWorkspace(sTelsalinInterfaces* _sdyalog)
        {
            sdyalog = _sdyalog;
        }
        public virtual sTelsalinInterfaces* get_sdyalog()
        {
            return sdyalog;
        }
    }
}
