// Stand-in for the IDE's compiler globals (namespace Borland.Delphi): the hooks that the program
// overrides, and the slot where it installs its globals for the model stand-in to ask for each
// file's compiler options.
namespace Borland.Delphi
{
    public abstract class CompilerGlobals
    {
        protected abstract void SetKibitzedSinceCompiled(string filename);
        protected abstract void GetCompilerOptions(string filename, ref string options, ref int compState);
        protected abstract bool IsDebuggerRunning();
        protected abstract bool IsBackgroundCompileActive();
        protected abstract bool IsCodeInsightActive();
        protected abstract void Lock();
        protected abstract void UnLock();
        protected abstract bool MainThreadRequest();
        protected abstract void ShowFileInEditor(string SFileName, int LineNum, bool AddHistory);

        /// <summary>The command-line options the compiler uses for the file.</summary>
        public string GetOptions(string filename)
        {
            string options = string.Empty;
            int compState = 0;
            GetCompilerOptions(filename, ref options, ref compState);
            return options;
        }
    }

    public static class Compiler
    {
        public static CompilerGlobals CompilerGlobalsInstance;
    }
}
