namespace Telsalin
{
    public static class Interop
    {
        /// <summary>
        /// Element types of an APL array. BOOL to INT32 are the integer types, narrowest first; a
        /// boolean takes one byte, 0 or 1.
        /// </summary>
        public enum ELTYPES
        {
            BOOL,
            INT8,
            INT16,
            INT32,
            DOUBLE,
            CHAR,       // UTF-16
            NESTED,     // each element a Pocket*
            REFERENCE   // each element a GCHandle of a .NET object
        }
    }

    /// <summary>
    /// The head of an APL array in workspace memory. The shape follows it (rank ulongs), then the
    /// elements in row-major order.
    /// </summary>
    internal struct Pocket
    {
        internal Interop.ELTYPES eltype;
        internal int rank;
    }

    /// <summary>
    /// A slot of workspace memory whose first 8 bytes point at the pocket it holds.
    /// </summary>
    internal unsafe struct LOCALP
    {
        internal Pocket* p;
    }

    /// <summary>
    /// The interpreter's table of interfaces, in the order the interpreter lays it out.
    /// </summary>
    public unsafe struct sTelsalinInterfaces
    {
        public delegate* unmanaged<ulong, void*> getmem;            // a zeroed block of workspace memory
        public delegate* unmanaged<char*, char*, int> newinstance;  // (workspace, className): a new instance handle
        public delegate* unmanaged<int, void> release;              // gives an instance handle back
    }

    public unsafe interface ISTelsalinProvider
    {
        sTelsalinInterfaces* get_sdyalog();
    }
}
