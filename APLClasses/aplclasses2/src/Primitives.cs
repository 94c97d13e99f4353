using System;

namespace APLClasses
{
    /// <summary>
    /// Primitives.
    /// </summary>
    public partial class Primitives : IDisposable
    {
	private int GetInstanceHandle ()
	{
		return handle;
	}
	private void InitializeInstance ()
	{
	}
	private static void InitializeStatic ()
	{
	}

	/// <summary>
	/// Runs once before first use of the type; the loader is touched first so the bridge is loaded
	/// before ToTelsalin is constructed.
	/// </summary>
	static Primitives ()
	{
		_ = Telsalin.TelsalinLocalBridgeLoader.a;
		toTelsalin = new ToTelsalin(System.Reflection.Assembly.GetExecutingAssembly(), "aplclasses2", "APLClasses.Primitives", 1, typeof(Primitives), null, null, null);
		InitializeStatic();
	}

    }

}
