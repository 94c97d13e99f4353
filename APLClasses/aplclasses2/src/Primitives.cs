using System;

namespace APLClasses
{
    /// <summary>
    /// Primitives.
    /// </summary>
    public partial class Primitives : IDisposable
    {
	private int __nb4e08a37812e71d5a920cacb ()
	{
		return d;
	}
	private void Initialize ()
	{
	}
	private static void InitializeType ()
	{
	}

	/// <summary>
	/// Runs once before first use of the type; the loader is touched first so the bridge is loaded
	/// before ToTelsalin is constructed.
	/// </summary>
	static Primitives ()
	{
		_ = Telsalin.TelsalinLocalBridgeLoader.a;
		b = new ToTelsalin(System.Reflection.Assembly.GetExecutingAssembly(), "aplclasses2", "APLClasses.Primitives", 1, typeof(Primitives), null, null, null);
		InitializeType();
	}

    }

}
