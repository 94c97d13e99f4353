using System;
using System.Reflection;
using Telsalin;

namespace APLClasses
{
    /// <summary>
    /// Binds an exported class and its workspace to the interpreter, which makes its instances.
    /// </summary>
    public unsafe class ToTelsalin
    {
        TelsalinInterpreter interpreter;
        string workspace;
        string className;

        /// <summary>
        /// A null interpreter means the in-process one, TelsalinLocalBridgeLoader.a.
        /// </summary>
        public ToTelsalin(Assembly assembly, string workspace, string className, int version, Type type,
                          string option1, string option2, TelsalinInterpreter interpreter)
        {
            this.interpreter = interpreter ?? TelsalinLocalBridgeLoader.a;
            this.workspace = workspace;
            this.className = className;
        }

        public int New()
        {
            fixed (char* ws = workspace, cn = className)
            {
                return interpreter.get_sdyalog()->newinstance(ws, cn);
            }
        }

        public void Release(int handle)
        {
            interpreter.get_sdyalog()->release(handle);
        }
    }
}
