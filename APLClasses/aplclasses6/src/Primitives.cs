/*
 * The static constructor builds the shared ToTelsalin object for Primitives, after the loader has
 * initialized and before the empty static setup hook runs.
 */
using Telsalin;

using System;

namespace APLClasses {
  public partial class Primitives : IDisposable {
    static Primitives() {
      // Reading this field makes the loader type initialize before toTelsalin is created.
      _ = TelsalinLocalBridgeLoader.a;
      toTelsalin = new ToTelsalin(System.Reflection.Assembly.GetExecutingAssembly(), "aplclasses6", "APLClasses.Primitives", 1, typeof(Primitives), null, null, null);
      InitializeStatic();
    }

    private int GetInstanceHandle() {
      return handle;
    }

    private void InitializeInstance() {
    }

    private static void InitializeStatic() {
    }
  }
}
