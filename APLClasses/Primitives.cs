using System;

namespace APLClasses
{
    /// <summary>
    /// The part of Primitives that all five exported-class libraries share; each adds its own
    /// static constructor, which sets b for its workspace.
    /// </summary>
    public partial class Primitives : IDisposable
    {
        static ToTelsalin b;
        int d;

        public Primitives()
        {
            d = b.New();
        }

        public void Dispose()
        {
            b.Release(d);
        }
    }
}
