/*
 * Checks that scalars, strings, matrices, mixed nested arrays, object references and null read
 * back from the interpreter as expected. It also checks pocktoobj's conversion to a requested
 * type. Narrowing reads must throw OverflowException just past their range. Reading a non-integer
 * or multi-element array as an integer must be an invalid cast.
 */
using System;
using Xunit;

namespace Telsalin.Tests
{
    public class LocalpValueTests
    {
        static Localp New() => new Localp(TelsalinLocalBridgeLoader.a);

        [Fact]
        public void ValuesRoundTripThroughTheInterpreter()
        {
            var lp = New();
            lp.int32topock(-7);
            Assert.Equal(-7, lp.pocktoobj());
            lp.doubletopock(2.5);
            Assert.Equal(2.5, lp.pocktoobj());
            lp.stringtopock("héllo");
            Assert.Equal("héllo", lp.pocktostring());
            var matrix = new[,] { { 1, 2, 3 }, { 4, 5, 6 } };
            lp.objtopock(matrix);
            Assert.Equal(matrix, lp.pocktoobj());
            // The expected readback shows the long coming back as 1.0, the char array as the
            // string "ab", and true as the integer 1.
            var mixed = new object[] { 1L, "two", new[] { 'a', 'b' }, 'c', true };
            lp.objtopock(mixed);
            Assert.Equal(new object[] { 1.0, "two", "ab", 'c', 1 }, lp.pocktoobj());
            var reference = new Version(1, 2);
            lp.objtopock(reference);
            // A reference comes back as the very instance stored, not as a copy.
            Assert.Same(reference, lp.pocktoobj());
            // Storing null leaves the slot empty, and the read gives null.
            lp.objtopock(null);
            Assert.True(lp.isnull());
            Assert.Null(lp.pocktoobj());
        }

        [Fact]
        public void PocktoobjConvertsToTheTypeAsked()
        {
            var lp = New();
            lp.int32topock(300);
            // 300 comes back as a short, and an int array as a double array.
            Assert.Equal((short)300, lp.pocktoobj(typeof(short)));
            lp.objtopock(new[] { 1, 2 });
            Assert.Equal(new[] { 1.0, 2.0 }, lp.pocktoobj(typeof(double[])));
        }

        [Fact]
        public void NarrowingReadsThrowOverflowPastTheirRange()
        {
            var lp = New();
            // Stores each bound and one past it on both sides: the bounds must read back unchanged
            // and the outside values must overflow. For pocktobool that means 0 and 1 are accepted
            // while -1 and 2 throw.
            void Edges(Func<object> read, int min, int max)
            {
                lp.int32topock(min);
                Assert.Equal(min, Convert.ToInt32(read()));
                lp.int32topock(max);
                Assert.Equal(max, Convert.ToInt32(read()));
                lp.int32topock(min - 1);
                Assert.Throws<OverflowException>(() => read());
                lp.int32topock(max + 1);
                Assert.Throws<OverflowException>(() => read());
            }
            Edges(() => lp.pocktoint8(), -128, 127);
            Edges(() => lp.pocktoint16(), -32768, 32767);
            Edges(() => lp.pocktobyte(), 0, 255);
            Edges(() => lp.pocktobool(), 0, 1);
        }

        [Fact]
        public void ReadingTheWrongKindOfArrayIsAnInvalidCast()
        {
            var lp = New();
            // pocktoint16 and pocktoint8 go through pocktoint32, which rejects a type past INT32
            // such as DOUBLE and any array whose bound is not 1.
            lp.doubletopock(1);
            Assert.Throws<InvalidCastException>(() => lp.pocktostring());
            Assert.Throws<InvalidCastException>(() => lp.pocktoint16());
            lp.objtopock(new[] { 1, 2 });
            Assert.Throws<InvalidCastException>(() => lp.pocktoint8());
        }
    }
}
