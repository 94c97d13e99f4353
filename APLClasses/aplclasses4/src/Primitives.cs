using System;

namespace APLClasses
{
    public partial class Primitives: IDisposable
    {
        
        /// <summary>
        /// The runtime runs this once, before Primitives is first used, and performs its three
        /// steps in the order shown.
        /// </summary>
        static Primitives ()
        {
            // Reading this field forces the loader's type initialization before toTelsalin is built.
            _ = Telsalin.TelsalinLocalBridgeLoader.a;
            toTelsalin = new ToTelsalin(System.Reflection.Assembly.GetExecutingAssembly(), "aplclasses4", "APLClasses.Primitives", 1, typeof(Primitives), null, null, null);
            // Runs after toTelsalin is assigned, so static setup can rely on it.
            InitializeStatic();
        }
        
        private int GetInstanceHandle()
        {
            // Returns the stored handle unchanged.
            return handle;
        }
        
        private void InitializeInstance()
        {
        }
        
        private static void InitializeStatic()
        {
        }
    }
}
