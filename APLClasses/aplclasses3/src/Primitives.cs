/*
 * Registers Primitives with Telsalin once per type: the static constructor first touches the
 * bridge loader, then builds the ToTelsalin binding, then runs the (empty) static initialization
 * hook.
 */
using System;
using System.Reflection;
using Telsalin;

namespace APLClasses
{
  public partial class Primitives : IDisposable
  {
    private void InitializeInstance()
    {
    }
    static void InitializeStatic()
    {
    }

    private int GetInstanceHandle()
    {
      return handle;
    }

    static Primitives()
    {
      // Reading this field makes sure the loader type is initialized before the ToTelsalin object
      // below is constructed.
      _ = TelsalinLocalBridgeLoader.a;
      toTelsalin = new ToTelsalin(Assembly.GetExecutingAssembly(), "aplclasses3", "APLClasses.Primitives", 1, typeof(Primitives), null, null, null);
      InitializeStatic();
    }
  }
}
