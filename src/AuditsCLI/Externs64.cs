/*
 * Mirrors the 32-bit imports for the 64-bit compiler DLL named by CompilerDll, which Externs calls
 * when pointers are 8 bytes wide.
 */
using System;
using System.Runtime.InteropServices;

namespace Branetec.Modeling.AuditsCLI
{
    class Externs64
    {
        public const String Arch = "64";
        public const String CompilerDll = "dcc64250.dll";

        /// <summary>
        /// ExactSpelling makes the runtime look up the entry point name exactly as given, without
        /// trying A or W suffixed variants.
        /// </summary>
        [DllImport(CompilerDll, CallingConvention = CallingConvention.StdCall, EntryPoint = "DccInitialize", ExactSpelling = true)]
        public extern static void DccInitialize(ref Callbacks callbacks);

        [DllImport(CompilerDll, CallingConvention = CallingConvention.StdCall, EntryPoint = "CompilerInit0", ExactSpelling = true)]
        public extern static void CompilerInit0();

        /// <summary>
        /// As in the 32-bit import, the file name goes as an ANSI string and both integers stay
        /// 32-bit, even in this 64-bit process.
        /// </summary>
        [DllImport(CompilerDll, CallingConvention = CallingConvention.StdCall, EntryPoint = "AddVirtualFile", ExactSpelling = true)]
        public extern static IntPtr AddVirtualFile([MarshalAs(UnmanagedType.LPStr)] string FileName, Int32 handle, Int32 ideAllocated);

        [DllImport(CompilerDll, CallingConvention = CallingConvention.StdCall, EntryPoint = "ClearUnitCache", ExactSpelling = true)]
        public extern static IntPtr ClearUnitCache();

        [DllImport(CompilerDll, CallingConvention = CallingConvention.StdCall, EntryPoint = "ClearPackageCache", ExactSpelling = true)]
        public extern static IntPtr ClearPackageCache();
    }
}
