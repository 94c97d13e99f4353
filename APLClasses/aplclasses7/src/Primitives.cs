using System;

namespace APLClasses
{
    public partial class Primitives : IDisposable
    {
        int nb4e08a37812e71d5a920cacb() => d;
        void f() { }
        static void g() { }

        /// <summary>
        /// Runs once, before Primitives is first used.
        /// </summary>
        static Primitives()
        {
            // Reading this field initializes the loader type before b is created.
            _ = Telsalin.TelsalinLocalBridgeLoader.a;
            b = new ToTelsalin(System.Reflection.Assembly.GetExecutingAssembly(), "aplclasses7", "APLClasses.Primitives", 1, typeof(Primitives), null, null, null);
            g();
        }
    }
}
