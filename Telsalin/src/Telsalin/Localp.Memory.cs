using System;
using System.Runtime.InteropServices;

namespace Telsalin
{
    /// <summary>
    /// The half of Localp that reaches into the interpreter's memory: its slot and its pockets,
    /// each pocket one zeroed block from the interpreter's getmem.
    /// </summary>
    public unsafe partial class Localp
    {
        private void Regp()
        {
            lp = (LOCALP*)sdyalog->getmem((ulong)sizeof(LOCALP));
        }

        /// <summary>
        /// Follows the index path from this slot: each component picks that ravel position of the
        /// nested array reached so far. Throws AccessException where a step meets an empty slot,
        /// a simple array or a position past the bound.
        /// </summary>
        internal Pocket** get_pp(ulong[] index)
        {
            Pocket** pp = get_pp();
            foreach (ulong i in index)
            {
                Pocket* p = *pp;
                if (null == p || p->eltype != Interop.ELTYPES.NESTED || i >= fast_bndcalc(p))
                    throw new AccessException();
                pp = (Pocket**)pock_data(p) + i;
            }
            return pp;
        }

        /// <summary>
        /// Puts p in the slot at index and returns the address of its data; a null p empties the
        /// slot and gives IntPtr.Zero.
        /// </summary>
        internal IntPtr install(Pocket* p, ulong[] index)
        {
            *get_pp(index) = p;
            return (null == p) ? IntPtr.Zero : (IntPtr)pock_data(p);
        }

        public int[] shape(int[] index)
        {
            return Array.ConvertAll(shape(new_shape(index)), i => (int)i);
        }
        public ulong[] shape(ulong[] index)
        {
            return pock_shape(not_null(*get_pp(index)));
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool isnull(ulong[] index)
        {
            return null == *get_pp(index);
        }
        public IntPtr data(ulong[] index)
        {
            return (IntPtr)pock_data(not_null(*get_pp(index)));
        }

        /// <summary>
        /// The product of the shape, 1 for a scalar.
        /// </summary>
        internal static ulong fast_bndcalc(Pocket* p)
        {
            ulong n = 1;
            ulong* s = (ulong*)(not_null(p) + 1);
            for (int i = 0; i < p->rank; ++i) n *= s[i];
            return n;
        }

        /// <summary>
        /// Installs a new zeroed array at index and returns the address of its data, for the
        /// caller to fill.
        /// </summary>
        public IntPtr mkarray(Interop.ELTYPES eltype, ulong[] shape, ulong[] index)
        {
            return install(new_pocket(sdyalog, eltype, shape), index);
        }

        /// <summary>
        /// Keeps the leading elements in ravel order; the new ones are zero.
        /// </summary>
        public void resizearray(ulong[] shape, ulong[] index)
        {
            Pocket** pp = get_pp(index);
            *pp = reshape(sdyalog, not_null(*pp), shape);
        }

        /// <summary>
        /// Stores an integer array in the narrowest integer type that holds all its values; the
        /// values and shape stay, and other arrays are left as they are.
        /// </summary>
        public void squeeze(ulong[] index)
        {
            Pocket** pp = get_pp(index);
            Pocket* p = not_null(*pp);
            if (p->eltype > Interop.ELTYPES.INT32) return;
            ulong n = fast_bndcalc(p);
            long min = 0, max = 0;
            for (ulong i = 0; i < n; ++i)
            {
                long v = get_int(p, i);
                min = Math.Min(min, v);
                max = Math.Max(max, v);
            }
            Interop.ELTYPES eltype = (min >= 0 && max <= 1) ? Interop.ELTYPES.BOOL
                : (min >= SByte.MinValue && max <= SByte.MaxValue) ? Interop.ELTYPES.INT8
                : (min >= Int16.MinValue && max <= Int16.MaxValue) ? Interop.ELTYPES.INT16
                : Interop.ELTYPES.INT32;
            if (eltype == p->eltype) return;
            Pocket* q = new_pocket(sdyalog, eltype, pock_shape(p));
            for (ulong i = 0; i < n; ++i) set_int(q, i, get_int(p, i));
            *pp = q;
        }

        /// <summary>
        /// Installs at to_index a copy of fm's array at fm_index, nested elements copied too.
        /// </summary>
        public void Dup(Localp fm, ulong[] to_index, ulong[] fm_index)
        {
            install(copy(sdyalog, *fm.get_pp(fm_index)), to_index);
        }

        /// <summary>
        /// Installs in to the prototype of the array at index: 0 for a numeric array, a blank for
        /// a character array, and for a nested array its first element with every number 0 and
        /// every character blank. False, installing nothing, for an empty slot, references or an
        /// empty nested array.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool prototype(Localp to, ulong[] index)
        {
            Pocket* p = *get_pp(index);
            ulong[] shape = null_index();
            if (null != p && p->eltype == Interop.ELTYPES.NESTED)
            {
                p = (0 == fast_bndcalc(p)) ? null : *(Pocket**)pock_data(p);
                if (null != p) shape = pock_shape(p);
            }
            if (null == p || p->eltype == Interop.ELTYPES.REFERENCE) return false;
            to.install(blank(to.sdyalog, p, shape), null_index());
            return true;
        }

        public Int32 pocktoint32(int[] index)
        {
            return pocktoint32(new_shape(index));
        }
        /// <summary>
        /// The value of a one-element array of any integer type; InvalidCastException for any
        /// other array.
        /// </summary>
        public Int32 pocktoint32(ulong[] index)
        {
            Pocket* p = *get_pp(index);
            if (null == p || p->eltype > Interop.ELTYPES.INT32 || 1 != fast_bndcalc(p))
                throw new InvalidCastException();
            return (Int32)get_int(p, 0);
        }
        public Int16 pocktoint16(ulong[] index)
        {
            return (Int16)range_check(pocktoint32(index), Int16.MinValue, Int16.MaxValue);
        }
        public SByte pocktoint8(ulong[] index)
        {
            return (SByte)range_check(pocktoint32(index), SByte.MinValue, SByte.MaxValue);
        }
        public Byte pocktobyte(ulong[] index)
        {
            return (Byte)range_check(pocktoint32(index), Byte.MinValue, Byte.MaxValue);
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool pocktobool(ulong[] index)
        {
            return 1 == range_check(pocktoint32(index), 0, 1);
        }

        public IntPtr int32topock(Int32 i, ulong[] index)
        {
            IntPtr d = mkarray(Interop.ELTYPES.INT32, null_index(), index);
            *(Int32*)d = i;
            return d;
        }
        public IntPtr doubletopock(double i, ulong[] index)
        {
            IntPtr d = mkarray(Interop.ELTYPES.DOUBLE, null_index(), index);
            *(double*)d = i;
            return d;
        }

        static Pocket* not_null(Pocket* p)
        {
            if (null == p) throw new AccessException();
            return p;
        }

        internal static int el_size(Interop.ELTYPES eltype)
        {
            switch (eltype)
            {
                case Interop.ELTYPES.BOOL:
                case Interop.ELTYPES.INT8: return 1;
                case Interop.ELTYPES.INT16:
                case Interop.ELTYPES.CHAR: return 2;
                case Interop.ELTYPES.INT32: return 4;
                default: return 8;
            }
        }

        /// <summary>
        /// A new zeroed array in the interpreter's memory.
        /// </summary>
        internal static Pocket* new_pocket(sTelsalinInterfaces* s, Interop.ELTYPES eltype, ulong[] shape)
        {
            ulong n = 1;
            foreach (ulong i in shape) n = checked(n * i);
            Pocket* p = (Pocket*)s->getmem(checked((ulong)sizeof(Pocket) + 8 * (ulong)shape.Length + n * (ulong)el_size(eltype)));
            if (null == p) throw new OutOfMemoryException();
            p->eltype = eltype;
            p->rank = shape.Length;
            for (int i = 0; i < shape.Length; ++i) ((ulong*)(p + 1))[i] = shape[i];
            return p;
        }

        internal static ulong[] pock_shape(Pocket* p)
        {
            ulong[] shape = new ulong[p->rank];
            for (int i = 0; i < p->rank; ++i) shape[i] = ((ulong*)(p + 1))[i];
            return shape;
        }

        internal static byte* pock_data(Pocket* p)
        {
            return (byte*)((ulong*)(p + 1) + p->rank);
        }

        internal static long get_int(Pocket* p, ulong i)
        {
            switch (p->eltype)
            {
                case Interop.ELTYPES.BOOL:
                case Interop.ELTYPES.INT8: return ((SByte*)pock_data(p))[i];
                case Interop.ELTYPES.INT16: return ((Int16*)pock_data(p))[i];
                case Interop.ELTYPES.INT32: return ((Int32*)pock_data(p))[i];
            }
            throw new InvalidCastException();
        }

        static void set_int(Pocket* p, ulong i, long v)
        {
            switch (p->eltype)
            {
                case Interop.ELTYPES.BOOL:
                case Interop.ELTYPES.INT8: ((SByte*)pock_data(p))[i] = (SByte)v; break;
                case Interop.ELTYPES.INT16: ((Int16*)pock_data(p))[i] = (Int16)v; break;
                default: ((Int32*)pock_data(p))[i] = (Int32)v; break;
            }
        }

        /// <summary>
        /// A new array of p's type at shape, holding p's leading elements in ravel order.
        /// </summary>
        static Pocket* reshape(sTelsalinInterfaces* s, Pocket* p, ulong[] shape)
        {
            Pocket* q = new_pocket(s, p->eltype, shape);
            ulong bytes = Math.Min(fast_bndcalc(p), fast_bndcalc(q)) * (ulong)el_size(p->eltype);
            Buffer.MemoryCopy(pock_data(p), pock_data(q), bytes, bytes);
            return q;
        }

        static Pocket* copy(sTelsalinInterfaces* s, Pocket* p)
        {
            if (null == p) return null;
            Pocket* q = reshape(s, p, pock_shape(p));
            ulong n = fast_bndcalc(p);
            if (p->eltype == Interop.ELTYPES.NESTED)
                for (ulong i = 0; i < n; ++i)
                    ((Pocket**)pock_data(q))[i] = copy(s, ((Pocket**)pock_data(p))[i]);
            return q;
        }

        /// <summary>
        /// A new array of p's type at shape, every number 0 and every character blank; each
        /// nested element is the same made of p's element there.
        /// </summary>
        static Pocket* blank(sTelsalinInterfaces* s, Pocket* p, ulong[] shape)
        {
            Pocket* q = new_pocket(s, p->eltype, shape);
            ulong n = fast_bndcalc(q);
            for (ulong i = 0; i < n; ++i)
            {
                if (p->eltype == Interop.ELTYPES.CHAR)
                    ((char*)pock_data(q))[i] = ' ';
                Pocket* e = (p->eltype == Interop.ELTYPES.NESTED) ? ((Pocket**)pock_data(p))[i] : null;
                if (null != e)
                    ((Pocket**)pock_data(q))[i] = blank(s, e, pock_shape(e));
            }
            return q;
        }
    }
}
