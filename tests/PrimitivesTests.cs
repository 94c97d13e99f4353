/*
 * Loads each of the five exported-class assemblies by name and makes two Primitives instances from
 * each. It checks that the two handles are nonzero and differ, then disposes both so the
 * interpreter gets them back.
 */
using System;
using System.Linq;
using System.Reflection;
using Xunit;

namespace Telsalin.Tests
{
    public class PrimitivesTests
    {
        [Theory]
        [InlineData("aplclasses7")]
        [InlineData("aplclasses3")]
        [InlineData("aplclasses4")]
        [InlineData("aplclasses2")]
        [InlineData("aplclasses6")]
        public void EachPartGetsAnInstanceFromTheInterpreterAndGivesItBack(string workspace)
        {
            Type type = Assembly.Load(workspace).GetType("APLClasses.Primitives");
            // Single requires exactly one non-public instance method declared on the type that
            // returns int; its result is read below as the instance's handle.
            MethodInfo handle = type.GetMethods(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                                    .Single(m => m.ReturnType == typeof(int));
            var first = (IDisposable)Activator.CreateInstance(type);
            var second = (IDisposable)Activator.CreateInstance(type);
            int h = (int)handle.Invoke(first, null);
            Assert.NotEqual(0, h);
            // Two live instances from the same part must hold different handles.
            Assert.NotEqual(h, (int)handle.Invoke(second, null));
            first.Dispose();
            second.Dispose();
        }
    }
}
