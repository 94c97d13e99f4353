using System;
using APLClasses;

namespace APLClasses
{
    public partial class Primitives: IDisposable
    {
        
        /// <summary>
        /// Static constructor runs once before first use of Primitives, so the bridge loader and
        /// registration always precede any instance or static member access.
        /// </summary>
        static Primitives ()
        {
            // Reading this field forces the loader's type initialization before b is built.
            var _ = Telsalin.TelsalinLocalBridgeLoader.a;
            APLClasses.Primitives.b = new APLClasses.ToTelsalin(System.Reflection.Assembly.GetExecutingAssembly(), "aplclasses4", "APLClasses.Primitives", 1, typeof(APLClasses.Primitives), null, null, null);
            g();
        }
        
        private int __nb4e08a37812e71d5a920cacb()
        {
            return d;
        }
        
        private void f()
        {
        }
        
        private static void g()
        {
        }
    }
}
