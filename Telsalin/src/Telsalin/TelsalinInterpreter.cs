using System;
using System.Runtime.InteropServices;

namespace Telsalin
{
    /// <summary>
    /// The interpreter the bridge talks to, through the table of interfaces it exports.
    /// </summary>
    public class TelsalinInterpreter : TelsalinWorkspace
    {
        [DllImport("telsalin")]
        static extern IntPtr TelsalinInterfaces();

        internal TelsalinInterpreter() : base(TelsalinInterfaces())
        {
        }
    }

    public static class TelsalinLocalBridgeLoader
    {
        /// <summary>
        /// The in-process interpreter; reading this field loads the local bridge.
        /// </summary>
        public static TelsalinInterpreter a = new TelsalinInterpreter();
    }
}
