/*
 * Declares the stdcall entry points of the 32-bit compiler DLL named by CompilerDll; Externs calls
 * them when the process is 32-bit.
 */
using System;
using System.Runtime.InteropServices;

namespace Branetec.Modeling.AuditsCLI
{
    class Externs32
    {
        public const String Arch = "32";
        public const String CompilerDll = "dcc32250.dll";

        /// <summary>
        /// The callbacks structure is passed by reference, so the DLL receives its address.
        /// </summary>
        [DllImport(CompilerDll, CallingConvention = CallingConvention.StdCall, EntryPoint = "DccInitialize")]
        public extern static void DccInitialize(ref Callbacks callbacks);

        [DllImport(CompilerDll, CallingConvention = CallingConvention.StdCall, EntryPoint = "CompilerInit0")]
        public extern static void CompilerInit0();

        /// <summary>
        /// FileName is marshalled as a null-terminated ANSI string, and the handle and flag are
        /// passed as 32-bit integers.
        /// </summary>
        [DllImport(CompilerDll, CallingConvention = CallingConvention.StdCall, EntryPoint = "AddVirtualFile")]
        public extern static IntPtr AddVirtualFile([MarshalAs(UnmanagedType.LPStr)] string FileName, Int32 handle, Int32 ideAllocated);

        [DllImport(CompilerDll, CallingConvention = CallingConvention.StdCall, EntryPoint = "ClearUnitCache")]
        public extern static IntPtr ClearUnitCache();

        [DllImport(CompilerDll, CallingConvention = CallingConvention.StdCall, EntryPoint = "ClearPackageCache")]
        public extern static IntPtr ClearPackageCache();

    }
}
