using System;

namespace APLClasses
{
    /// <summary>
    /// The part of Primitives that all five exported-class libraries share; each adds its own
    /// static constructor, which sets toTelsalin for its workspace.
    /// </summary>
    public partial class Primitives : IDisposable
    {
        static ToTelsalin toTelsalin;
        int handle;

        public Primitives()
        {
            handle = toTelsalin.New();
        }

        public void Dispose()
        {
            toTelsalin.Release(handle);
        }
    }
}
