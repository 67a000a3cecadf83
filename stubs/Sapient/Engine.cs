// Stand-in for the analyzer engine (com.borland.sapient.core): loads the registries and runs the
// analyzers over a project's declarations.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using com.borland.sapient.apt;
using com.borland.sapient.core.misc;

namespace com.borland.sapient.core
{
    public static class Factory
    {
        /// <summary>A new engine, with no registry loaded.</summary>
        public static IStaticAnalyzer Analyzer
        {
            get { return new StaticAnalyzer(); }
        }
    }

    /// <summary>A log that hands each message to its listeners; a listener is held once.</summary>
    internal class EngineLog : ILog
    {
        private readonly List<ILogListener> listeners = new List<ILogListener>();

        public void addLogListener(ILogListener listener)
        {
            if (listener != null && !listeners.Contains(listener))
                listeners.Add(listener);
        }

        public void removeLogListener(ILogListener listener)
        {
            listeners.Remove(listener);
        }

        public List<ILogListener> Listeners { get { return new List<ILogListener>(listeners); } }

        public void post(IMessage message)
        {
            foreach (ILogListener listener in Listeners)
            {
                listener.receive(message);
            }
        }
    }

    /// <summary>The engine: the registries that init loads, and runs of their analyzers.</summary>
    internal class StaticAnalyzer : IStaticAnalyzer
    {
        private readonly EngineLog log = new EngineLog();
        private readonly List<ICodeInspectorDescriptor> inspectors = new List<ICodeInspectorDescriptor>();

        public ILog Log { get { return log; } }

        public ICodeInspectorDescriptor[] getCodeInspectors()
        {
            return inspectors.ToArray();
        }

        /// <summary>Reads each registry file (a backslash path works on any platform); a file that
        /// fails is reported through Log and left out. The analyzers' messages are in the code,
        /// so the message table names and the plug-in loaders are not needed.</summary>
        public void init(string[] registryFiles, string[] resourceNames, PluginLoader[] loaders)
        {
            inspectors.Clear();
            foreach (string file in registryFiles)
            {
                try
                {
                    string path = Path.GetFullPath(file.Replace('\\', Path.DirectorySeparatorChar));
                    ICodeInspectorDescriptor inspector = new CodeInspectorDescriptor(path);
                    inspectors.Add(inspector);
                    log.post(new Message(0, string.Format("Loaded {0} analyzers from {1}.",
                        inspector.Registry.Descriptors.Length, path)));
                }
                catch (Exception e)
                {
                    log.post(new Message(2, string.Format("Cannot load the registry {0}: {1}", file, e.Message)));
                }
            }
        }

        /// <summary>Runs each enabled analyzer over the project's declarations, each SCI element
        /// once, and posts the messages once to each listener of this Log and the project's Log.
        /// The options are not needed.</summary>
        public void run(Project project, IAnalyzerDescriptor[] analyzers, JobControl progress, string options)
        {
            List<AptDeclaration> declarations = new List<AptDeclaration>();
            HashSet<object> seen = new HashSet<object>();
            foreach (AptDeclaration declaration in project.declarations)
            {
                Collect(declaration, seen, declarations);
            }

            List<ILogListener> listeners = log.Listeners;
            foreach (ILogListener listener in project.log.Listeners)
            {
                if (!listeners.Contains(listener))
                    listeners.Add(listener);
            }
            Action<IMessage> post = message => listeners.ForEach(l => l.receive(message));

            progress.start(string.Format("Running {0} analyzers over {1}", analyzers.Length, project.ProjectName));
            AnalysisRun analysis = new AnalysisRun(post);
            for (int i = 0; i < analyzers.Length; i++)
            {
                if (analyzers[i].Enabled)
                {
                    progress.subTask(string.Format("{0} ({1})", analyzers[i].Name, analyzers[i].Id));
                    try
                    {
                        analysis.Run(analyzers[i], declarations);
                    }
                    catch (Exception e)
                    {
                        post(new Message(2, string.Format("Analyzer {0} failed: {1}", analyzers[i].Id, e.Message)));
                    }
                }
                progress.complete((i + 1) * 100 / analyzers.Length);
            }
        }

        /// <summary>Adds the declaration and those below it, skipping any whose SCI element (or,
        /// without one, the declaration itself) was seen already.</summary>
        private static void Collect(AptDeclaration declaration, HashSet<object> seen, List<AptDeclaration> into)
        {
            if (declaration == null || !seen.Add(declaration.getUnderlyingObject() ?? declaration))
                return;
            into.Add(declaration);
            foreach (AptDeclaration below in declaration.Declarations)
            {
                Collect(below, seen, into);
            }
        }
    }

    /// <summary>What an analysis runs over: the declarations converted from the model.</summary>
    public class Project
    {
        internal readonly EngineLog log = new EngineLog();
        internal readonly List<AptDeclaration> declarations = new List<AptDeclaration>();

        /// <summary>The model is reached through the declarations added; the APT language is not
        /// needed, as every registry analyzer reads Delphi.</summary>
        public Project(string name, AptModel model, bool ownsModel, int language)
        {
            ProjectName = name;
        }

        public ILog Log { get { return log; } }
        public string ProjectName { get; set; }

        /// <summary>Adds a declaration to run over; null is ignored.</summary>
        public void addDeclaration(AptDeclaration declaration)
        {
            if (declaration != null)
                declarations.Add(declaration);
        }

        /// <summary>Drops the declarations, so the model they come from can be freed.</summary>
        public void forgetModel()
        {
            declarations.Clear();
        }
    }
}

namespace com.borland.sapient.core.misc
{
    public static class XMLConfigStorage
    {
        /// <summary>Applies &lt;settings&gt; &lt;analyzer id enabled&gt; &lt;parameter id
        /// value&gt; entries to the descriptors of those ids (an entry without enabled enables its
        /// analyzer; entries and parameters of other ids are skipped). False when the file cannot
        /// be read or parsed, or a value does not fit its parameter.</summary>
        public static bool loadSettings(System.IO.FileInfo file, IAnalyzerDescriptor[] descriptors)
        {
            try
            {
                XElement root = XDocument.Load(file.FullName).Root;
                if (root.Name.LocalName != "settings")
                    return false;
                foreach (XElement entry in root.Elements("analyzer"))
                {
                    string id = (string)entry.Attribute("id");
                    IAnalyzerDescriptor descriptor = Array.Find(descriptors, d => d.Id == id);
                    if (descriptor == null)
                        continue;
                    string enabled = (string)entry.Attribute("enabled");
                    descriptor.enable(enabled == null || bool.Parse(enabled.Trim()));
                    foreach (XElement setting in entry.Elements("parameter"))
                    {
                        string parameterId = (string)setting.Attribute("id");
                        IParameter parameter = Array.Find(descriptor.ParameterRegistry.getParameters(true), p => p.Id == parameterId);
                        if (parameter != null)
                            parameter.setValue((string)setting.Attribute("value"));
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    public static class ParameterFactory
    {
        /// <summary>A string parameter with an empty value.</summary>
        public static IStringParameter createStringParameter(string id, string name)
        {
            return new StringParameter(id, name);
        }
    }
}
