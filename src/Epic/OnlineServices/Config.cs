namespace Epic.OnlineServices
{
    /// <summary>
    /// Configuration constants.
    /// </summary>
    public static class Config
    {
        /// <summary>
        /// Path (relative or full) to the DLL file that should be loaded.
        /// </summary>
        public const string LibraryName = "EOSSDK-Win32-Shipping.dll";

        /// <summary>
        /// Calling convention of the native library.
        /// </summary>
        public const System.Runtime.InteropServices.CallingConvention LibraryCallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall;
    }
}
