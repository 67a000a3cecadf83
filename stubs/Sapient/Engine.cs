// Stand-in for the analyzer engine (com.borland.sapient.core): loads the registries and runs the
// analyzers over a project's declarations.
using System;
using com.borland.sapient.apt;

namespace com.borland.sapient.core
{
    public static class Factory
    {
        public static IStaticAnalyzer Analyzer
        {
            get { throw new NotImplementedException(); }
        }
    }

    /// <summary>What an analysis runs over: the converted model and its declarations.</summary>
    public class Project
    {
        public Project(string name, AptModel model, bool ownsModel, int language)
        {
            throw new NotImplementedException();
        }

        public ILog Log { get; private set; }
        public string ProjectName { get; set; }

        public void addDeclaration(AptDeclaration declaration)
        {
            throw new NotImplementedException();
        }

        public void forgetModel()
        {
        }
    }
}

namespace com.borland.sapient.core.misc
{
    public static class XMLConfigStorage
    {
        public static bool loadSettings(System.IO.FileInfo file, IAnalyzerDescriptor[] descriptors)
        {
            throw new NotImplementedException();
        }
    }

    public static class ParameterFactory
    {
        public static IStringParameter createStringParameter(string id, string name)
        {
            throw new NotImplementedException();
        }
    }
}
