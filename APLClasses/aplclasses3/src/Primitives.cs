using System;
using System.Reflection;
using Telsalin;

namespace APLClasses
{
  public partial class Primitives : IDisposable
  {
    private void f()
    {
    }
    static void g()
    {
    }

    private int __nb4e08a37812e71d5a920cacb()
    {
      return d;
    }

    static Primitives()
    {
      // Reading this static field initialises the bridge loader first, so it is ready before
      // registration below.
      _ = TelsalinLocalBridgeLoader.a;
      b = new ToTelsalin(Assembly.GetExecutingAssembly(), "aplclasses3", "APLClasses.Primitives", 1, typeof(Primitives), (string)null, (string)null, (TelsalinInterpreter)null);
      g();
    }
  }
}
