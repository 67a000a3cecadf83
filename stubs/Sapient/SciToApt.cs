// Stand-in for the analyzer engine's model converter (com.borland.sapient.converter.sci): turns the
// code model into the declarations the analyzers walk.
using System;
using Borland.SCI;
using com.borland.sapient.apt;

namespace com.borland.sapient.converter.sci
{
    public static class IConverterConstants
    {
        public const int DontHoldDeep = 0;
    }

    public static class LanguageConverter
    {
        public static int getAptLanguage(string language)
        {
            throw new NotImplementedException();
        }
    }

    public class SciToApt
    {
        public SciToApt(SciModel model, SciProject project, bool translateStdFunction, int holdMode)
        {
        }

        public AptModel convertModel()
        {
            throw new NotImplementedException();
        }

        public AptDeclaration convertDeclaration(SciElement element)
        {
            throw new NotImplementedException();
        }

        public void cleanup()
        {
        }
    }
}
