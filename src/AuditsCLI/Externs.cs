/*
 * Routes compiler calls to the 32-bit or 64-bit imports according to
 * AuditsCompilerGlobals.is64bit, so the compiler DLL that gets loaded matches the process bitness.
 */
using System;

namespace Branetec.Modeling.AuditsCLI
{
    public abstract class CompilerVersion
    {
        public const String COMPILER_VERSION = "250";
    }

    class Externs
    {
        public static void CompilerInit0()
        {
            if (AuditsCompilerGlobals.is64bit == true)
                Externs64.CompilerInit0();
            else
                Externs32.CompilerInit0();
        }

        public static IntPtr ClearUnitCache()
        {
            // The returned pointer is passed straight through; realMain ignores it.
            return AuditsCompilerGlobals.is64bit ? Externs64.ClearUnitCache() : Externs32.ClearUnitCache();
        }

        public static IntPtr ClearPackageCache()
        {
            return AuditsCompilerGlobals.is64bit ? Externs64.ClearPackageCache() : Externs32.ClearPackageCache();
        }
    }
}
