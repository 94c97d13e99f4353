/*
 * Sets up, once per type, a shared ToTelsalin bridge for Primitives in the aplclasses7 assembly,
 * then runs the empty static hook.
 */
using System;

namespace APLClasses
{
    public partial class Primitives : IDisposable
    {
        int GetInstanceHandle() => handle;
        void InitializeInstance() { }
        static void InitializeStatic() { }

        static Primitives()
        {
            // Reading this field initializes the loader type before toTelsalin is created.
            _ = Telsalin.TelsalinLocalBridgeLoader.a;
            toTelsalin = new ToTelsalin(System.Reflection.Assembly.GetExecutingAssembly(), "aplclasses7", "APLClasses.Primitives", 1, typeof(Primitives), null, null, null);
            // Runs after toTelsalin exists, so the hook can use it.
            InitializeStatic();
        }
    }
}
