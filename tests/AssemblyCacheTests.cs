/*
 * Checks the assembly cache's lookups over a fixed assembly list: namespaces, types by full name,
 * exact and prefix type-name searches, and member search. It also checks how
 * FilterDynamicAssemblies adds a dynamic assembly and drops it again. Each search is checked under
 * both values of the constructor's flag.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using Xunit;

namespace Telsalin.Tests
{
    /// <summary>
    /// Two Probe overloads must give one name, ProbeCount is a property that starts with Probe, and
    /// Other fails the prefix.
    /// </summary>
    public class Sample
    {
        public void Probe() { }
        public void Probe(int i) { }
        public void ProbeAgain() { }
        public int ProbeCount { get; set; }
        public void Other() { }
    }

    public class AssemblyCacheTests
    {
        /// <summary>
        /// Holds Sample's assembly twice and a null, so the cache must accept both without failing;
        /// the single-name expectations below show that a repeated assembly adds no duplicate
        /// names.
        /// </summary>
        static readonly Assembly[] Loaded = { typeof(Sample).Assembly, typeof(Localp).Assembly, null, typeof(Sample).Assembly };

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void SearchesTheLoadedAssemblies(bool suppressed)
        {
            var cache = new AssemblyCache(Loaded, suppressed);
            Assert.True(cache.ContainsNamespace("Telsalin"));
            // A namespace lookup matches whole names only, so a prefix of Telsalin is not found.
            Assert.False(cache.ContainsNamespace("Tels"));
            Assert.Equal(typeof(Sample), cache.GetType("Telsalin.Tests.Sample"));

            var found = new List<string>();
            cache.SearchExactMatch("Telsalin.Localp", found);
            Assert.Equal(new[] { "Telsalin.Localp" }, found);
            found.Clear();
            cache.SearchPartialMatch("Telsalin.Tests.Sa", found);
            Assert.Equal(new[] { "Telsalin.Tests.Sample" }, found);

            found.Clear();
            // The Method filter drops ProbeCount even though it starts with Probe, and the two
            // Probe overloads give one entry.
            cache.GetMembers(typeof(Sample), MemberTypes.Method, BindingFlags.Public | BindingFlags.Instance, "Probe", found);
            Assert.Equal(new[] { "Probe", "ProbeAgain" }, found);
        }

        [Fact]
        public void FilterDynamicAssembliesAddsABuilderOnceAndDropsItAgain()
        {
            var builder = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("Dynamic"), AssemblyBuilderAccess.Run);
            builder.DefineDynamicModule("Dynamic").DefineType("Dynamic.Made", TypeAttributes.Public).CreateType();
            var found = new List<string>();

            var suppressed = new AssemblyCache(Loaded, true);
            // Adding the same builder twice still yields the type only once in the exact search
            // below.
            suppressed.FilterDynamicAssemblies(builder, 1);
            suppressed.FilterDynamicAssemblies(builder, 1);
            suppressed.SearchExactMatch("Dynamic.Made", found);
            Assert.Equal(new[] { "Dynamic.Made" }, found);

            // With the flag false, the dynamic type stays out of both searches, yet GetType still
            // resolves it.
            var cached = new AssemblyCache(Loaded, false);
            cached.FilterDynamicAssemblies(builder, 1);
            found.Clear();
            cached.SearchPartialMatch("Dynamic.", found);
            cached.SearchExactMatch("Dynamic.Made", found);
            Assert.Empty(found);
            Assert.NotNull(cached.GetType("Dynamic.Made"));

            // Passing null and 0 drops the dynamic assembly again, while types from the original
            // list stay resolvable.
            cached.FilterDynamicAssemblies(null, 0);
            Assert.Null(cached.GetType("Dynamic.Made"));
            Assert.NotNull(cached.GetType("Telsalin.Tests.Sample"));
        }
    }
}
