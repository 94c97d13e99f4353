/*
 * Exercises the array side of Localp. It builds arrays, then resizes, squeezes, walks index paths
 * into nested arrays, copies and takes prototypes. For each step it checks the stored shape, the
 * element bytes and the value read back, and each failure is checked by the name of the exception
 * thrown.
 */
using System;
using Xunit;

namespace Telsalin.Tests
{
    public unsafe class LocalpArrayTests
    {
        static Localp New() => new Localp(TelsalinLocalBridgeLoader.a);

        /// <summary>
        /// ThrowsAny accepts derived types too, but the name comparison then requires this exact
        /// simple type name.
        /// </summary>
        static void Throws(string name, Action action)
        {
            Assert.Equal(name, Assert.ThrowsAny<Exception>(action).GetType().Name);
        }

        [Fact]
        public void BuildsFillsResizesAndSqueezesAnArray()
        {
            var lp = New();
            int* d = (int*)lp.mkarray(Interop.ELTYPES.INT32, new[] { 2, 3 });
            // Fills -20, -10, 0, 10, 20, 30 in ravel order, so position 1 holds -10.
            for (int i = 0; i < 6; ++i) d[i] = i * 10 - 20;
            Assert.Equal(new[] { 2, 3 }, lp.shape());
            Assert.Equal(6, lp.bound());
            Assert.Equal(-10, ((int*)lp.data())[1]);

            // The six values keep their row-major places, and the new third row is zero.
            lp.resizematrix(3, 3);
            Assert.Equal(new[] { 3, 3 }, lp.shape());
            Assert.Equal(new[,] { { -20, -10, 0 }, { 10, 20, 30 }, { 0, 0, 0 } }, lp.pocktoobj());

            // Only -20 and -10 remain. Because squeeze starts min and max at 0, it sees min -20
            // and max 0, and picks INT8 at one byte per element.
            lp.resizevector(2);
            lp.squeeze();
            Assert.Equal(new sbyte[] { -20, -10 }, new ReadOnlySpan<sbyte>((void*)lp.data(), 2).ToArray());
            Assert.Equal(new[] { -20, -10 }, lp.pocktoobj());
        }

        [Fact]
        public void SqueezePicksTheNarrowestIntegerTypeAndLeavesOthers()
        {
            var lp = New();
            // Min 0 and max 1 give BOOL, one byte per element.
            lp.objtopock(new[] { 1, 0, 1 });
            lp.squeeze();
            Assert.Equal(new byte[] { 1, 0, 1 }, new ReadOnlySpan<byte>((void*)lp.data(), 3).ToArray());
            // 300 and -300 fall outside sbyte but inside Int16, so the array becomes INT16.
            lp.objtopock(new[] { 300, -300 });
            lp.squeeze();
            Assert.Equal(new short[] { 300, -300 }, new ReadOnlySpan<short>((void*)lp.data(), 2).ToArray());
            // 100000 exceeds Int16, so the type stays INT32 and squeeze returns without copying.
            lp.int32topock(100000);
            lp.squeeze();
            Assert.Equal(100000, lp.pocktoint32(new int[0]));
            // Doubles lie past INT32 in ELTYPES, so squeeze leaves them unchanged.
            lp.objtopock(new[] { 1.0, 0.0 });
            lp.squeeze();
            Assert.Equal(new[] { 1.0, 0.0 }, lp.pocktoobj());
        }

        [Fact]
        public void IndexPathsReachIntoNestedArrays()
        {
            var lp = New();
            // A two-element nested array: element 0 gets "ab", element 1 a three-element nested
            // array whose last slot gets 7, and slots [1,0] and [1,1] stay null from zeroed
            // memory.
            lp.mkarray(Interop.ELTYPES.NESTED, 2);
            lp.stringtopock("ab", 0);
            lp.mkarray(Interop.ELTYPES.NESTED, 3, 1);
            lp.int32topock(7, new[] { 1, 2 });
            Assert.Equal("ab", lp.pocktostring(0));
            Assert.True(lp.isnull(new[] { 1, 0 }));
            Assert.Equal(7, lp.pocktoint32(new[] { 1, 2 }));
            Assert.Equal(new object[] { "ab", new object[] { null, null, 7 } }, lp.pocktoobj());

            // In order: data on a null slot, a step out of a null slot, a step into the simple
            // array "ab", index 2 against bound 2, an empty root, and a negative extent.
            Throws("AccessException", () => lp.data(new[] { 1, 0 }));
            Throws("AccessException", () => lp.isnull(new[] { 1, 0, 0 }));
            Throws("AccessException", () => lp.isnull(new[] { 0, 0 }));
            Throws("AccessException", () => lp.isnull(2));
            Throws("AccessException", () => New().bound());
            Throws("ShapeException", () => lp.mkarray(Interop.ELTYPES.INT32, new[] { 2, -1 }));
        }

        [Fact]
        public void DupCopiesNestedElementsToo()
        {
            var fm = New();
            fm.objtopock(new object[] { new[] { 1, 2 }, "x" });
            var to = New();
            to.mkarray(Interop.ELTYPES.NESTED, 1);
            // Writing 99 into fm after the copy leaves to's inner array as 1 2, so Dup copies
            // nested elements rather than sharing them.
            to.Dup(fm, new[] { 0 }, new int[0]);
            ((int*)fm.data(0))[0] = 99;
            Assert.Equal(new object[] { new object[] { new[] { 1, 2 }, "x" } }, to.pocktoobj());
        }

        [Fact]
        public void PrototypeIsZeroBlankOrTheBlankedFirstElement()
        {
            var lp = New();
            var to = New();
            // The prototypes expected are 0.0 for numbers, a blank for characters, and, for the
            // nested case, the first element blanked to two spaces and zeros; the trailing 1 plays
            // no part.
            lp.objtopock(new[] { 2.5, 3 });
            Assert.True(lp.prototype(to));
            Assert.Equal(0.0, to.pocktoobj());
            lp.stringtopock("abc");
            Assert.True(lp.prototype(to));
            Assert.Equal(' ', to.pocktoobj());
            lp.objtopock(new object[] { new object[] { "ab", new[] { 5, 6 } }, 1 });
            Assert.True(lp.prototype(to));
            Assert.Equal(new object[] { "  ", new[] { 0, 0 } }, to.pocktoobj());

            // An empty Localp, a reference and an empty nested array each return false; the final
            // check shows to keeps its earlier prototype, because nothing is installed.
            Assert.False(New().prototype(to));
            lp.objtopock(new Uri("file:///x"));
            Assert.False(lp.prototype(to));
            lp.objtopock(new object[0]);
            Assert.False(lp.prototype(to));
            Assert.Equal(new object[] { "  ", new[] { 0, 0 } }, to.pocktoobj());
        }
    }
}
