/*
 * Prepares and runs a static analysis over a selection of model elements. The constructor calls
 * init, which finds the project behind the selection, converts the whole model through a SciToApt
 * bridge, and builds a Project. PrepareContext then adds a declaration for each selected class,
 * member or namespace, and recursively for every sub-namespace. Start runs the analyzer over that
 * Project with the given descriptors and routes log messages to the listener. Disposing stops
 * progress, detaches listeners, makes the project forget its model and cleans up the bridge, after
 * which Start returns without doing anything.
 */
using System;
using System.Collections.Generic;
using com.borland.sapient.converter.sci;
using com.borland.sapient.core;
using com.borland.sapient.core.misc;
using com.borland.sapient.apt;
using System.IO;
using System.Diagnostics;
using Branetec.Modeling.AuditsCLI.QA.Core.Registry;
using Borland.SCI;

namespace Branetec.Modeling.AuditsCLI.QA.AuditView
{
    abstract class CommonRunModel : IDisposable
    {
        private IStaticAnalyzer m_Analizer = null;
        private ILogListener m_Items = null;
        private AuditItem m_Root = null;
        private AptModel m_Model = null;
        private Project m_Project = null;
        /// <summary>
        /// The caller's list, held by reference; getSciProject and PrepareContext both read it
        /// while init runs.
        /// </summary>
        private List<Object> m_arrSelection;
        protected Progress m_Progress = null;
        protected SciProject m_sciProject = null;
        private string m_sSelection = null;
        private string m_sLanguage = null;
        private string m_sPlatform = null;
        /// <summary>
        /// Kept past init so that Start can require it and Dispose can clean it up.
        /// </summary>
        private SciToApt bridge;
        private TextWriter progressOutput;
        
        internal CommonRunModel(IStaticAnalyzer analizer, ILogListener items, AuditItem root,
            List<Object> modelSelection, string selection, string language, string platform,
            TextWriter progressOutput)
        {
            this.m_Analizer = analizer;
            this.m_Items = items;
            this.m_Root = root;
            this.m_arrSelection = modelSelection;
            this.m_sSelection = selection;
            this.m_sLanguage = language;
            this.m_sPlatform = platform;
            this.progressOutput = progressOutput;

            // init runs from the base constructor, so a subclass's Type and TranslateStdFunction
            // overrides are read before the subclass constructor body has run and must not depend
            // on subclass fields.
            init();
        }

        public SciProject getSciProject()
        {
            return QAUtils.getSciProjectFromSelection(m_arrSelection);
        }

        //конверт модели и создание объекта апта, места нахождения и языка проекта
        public bool init()
        {
            if (Tracer.Debug && (Tracer.MIN_LEVEL >= Tracer.INFO))
                Tracer.Trace(Tracer.INFO, "Start of " + Type + "'s init.");

            // Created before any step that can fail, so both failure paths below can stop it.
            m_Progress = new Progress(Type, progressOutput);
       
            try
            {
                SciProject sp = getSciProject();
                if (sp != null)
                {      
                    int aptLang = LanguageConverter.getAptLanguage(sp.Language);
                    
                    // The whole shared model is converted with the subclass's standard-function
                    // setting before any selected element is added.
                    bridge = new SciToApt(Borland.SCI.SciModelAccess.Model, sp,
                                                 TranslateStdFunction, IConverterConstants.DontHoldDeep);
                    m_Model = bridge.convertModel();
                    // The Project exists only once convertModel has succeeded; if conversion
                    // throws, m_Project stays null and Start later returns without running.
                    m_Project = new Project("name", m_Model, true, aptLang);
                    PrepareContext(m_Project, bridge);
                    
                    if (Tracer.Debug && (Tracer.MIN_LEVEL >= Tracer.INFO))
                        Tracer.Trace(Tracer.INFO, "End of " + Type + "'s init.");
                    return true;
                }
                else
                {
                    m_Progress.stop();
                    return false;
                }
            }
            catch (Exception e)
            {
                if (Tracer.Debug && (Tracer.MIN_LEVEL >= Tracer.ERROR))
                   Tracer.Trace(Tracer.ERROR, "Not catched exception:", e);

                m_Progress.stop();
                return false;
            }
        }

        //приготовление объекта                
        private void PrepareContext(Project project, SciToApt bridge)
        {
            // Listeners are attached only for preparation and removed in the finally block, so
            // conversion messages reach m_Items and nothing stays registered if preparation
            // throws.
            project.Log.addLogListener(m_Items);
            m_Analizer.Log.addLogListener(m_Items);

            try
            {
                Borland.SCI.SciModelAccess.Model.FireChangeEvent();
                
                // "?" is non-empty, so once it is set the per-element fallback below never
                // replaces it.
                SciProject sp = getSciProject();
                if (sp != null)
                    project.ProjectName = sp.Name;
                else
                    project.ProjectName = "?";
                
                for (int i = 0; i < m_arrSelection.Count; i++)
                {
                    SciElement el = QAUtils.getSciElement(m_arrSelection[i]);
                    SciClass sciClass = el as SciClass;
                    SciMember sciMember = el as SciMember;
                    SciNamespace sciNameSpace = el as SciNamespace;
                    // Only classes, members and namespaces are converted; other elements, and
                    // entries that map to no element, are skipped.
                    if ((sciClass == null) && (sciMember == null) && (sciNameSpace == null))
                        continue;

                    // Progress prints a line only when the sub-task text changes, so these
                    // repeated calls print the preparing message at most once.
                    m_Progress.complete(0);
                    if (Tracer.Debug && (Tracer.MIN_LEVEL >= Tracer.INFO))
                    {
                        if (el.QualifiedName == null || el.QualifiedName.Length == 0)
                            Tracer.Trace(Tracer.INFO, "Project selection(" + i + ")=" + el.Name);
                        else
                            Tracer.Trace(Tracer.INFO, "Project selection(" + i + ")=" + el.QualifiedName);
                    }

                    if (project.ProjectName == null || project.ProjectName.Length == 0)
                        project.ProjectName = el.Project.Name;

                    // A failed conversion is sent to the listener as a message and does not stop
                    // the rest of the selection.
                    try
                    {
                        project.addDeclaration(bridge.convertDeclaration(el));
                        
                        // Records the project of the first element that converts.
                        if (m_sciProject == null)
                            m_sciProject = el.Project;
                    }
                    catch (Exception ex)
                    {
                        m_Items.receive(new Message(1, "Not catched APT exception: "
                            + ex.ToString() + "\n" + ex.StackTrace));
                    }

                    // Elements that are not namespaces pass null here, which returns at once.
                    addSubNamespace(project, sciNameSpace, bridge);
                }
            }
            finally
            {
                m_Analizer.Log.removeLogListener(m_Items);
                project.Log.removeLogListener(m_Items);
            }
        }

        /// <summary>
        /// Walks depth-first, adding each live sub-namespace before its own children: for A
        /// containing B containing C the order is B, then C, while A itself is added by the caller.
        /// Null or deleted entries are skipped together with their whole subtree.
        /// </summary>
        private void addSubNamespace(Project project, SciNamespace ns, SciToApt bridge)
        {
            if (ns == null)
            {
                return;
            }

            if (Tracer.Debug && (Tracer.MIN_LEVEL >= Tracer.INFO))
            {
                Tracer.Trace(Tracer.INFO, "Namespace " + ns.QualifiedName + " contains classes:");
                SciClass[] clazzes = ns.Classes;
                foreach (SciClass clazz in clazzes)
                {
                    Tracer.Trace(Tracer.INFO, "    " + clazz.QualifiedName);
                }    
            }
            
            SciNamespace[] subNS = ns.Namespaces;
            foreach (SciNamespace oneNS in subNS)
            {
                if (oneNS == null || oneNS.Deleted)
                {
                    continue;
                }
                
                m_Progress.complete(0);
                
                try
                {
                    project.addDeclaration(bridge.convertDeclaration(oneNS));
                }
                catch (Exception e)
                {
                    m_Items.receive(new Message(1, "Not catched APT exception: " 
                        + e.ToString() + "\n" + e.StackTrace));
                }
                
                addSubNamespace(project, oneNS, bridge);
            }
        }

        public IStaticAnalyzer Analyzer { get { return m_Analizer; } }
        public ILogListener Listener { get { return m_Items; } set { m_Items = value; } }
        public AuditItem Root { get { return m_Root; } }
        public AptModel Model { get { return m_Model; } }
        public Project Project { get { return m_Project; } }
        public string SelectionName { get { return m_sSelection; } }
        public List<Object> ModelSelection { get { return m_arrSelection; } }
        public string Language { get { return m_sLanguage; } }
        public string Platform { get { return m_sPlatform; } }
        internal protected abstract string Type { get; }
        internal protected abstract bool TranslateStdFunction { get; }

        // references to the objects must be removed
        void IDisposable.Dispose()
        {
            if (m_Progress != null)
                m_Progress.stop();

            if (m_Analizer != null)
                m_Analizer.Log.removeLogListener(m_Items);
            
            if (m_Project != null)
            {
                m_Project.Log.removeLogListener(m_Items);
                m_Project.forgetModel();
            }

            this.m_Analizer = null;
            this.m_Items = null;
            this.m_Root = null;
            this.m_Model = null;
            this.m_Project = null;
            this.m_sSelection = null;
            this.m_Progress = null;
            this.m_sciProject = null;
            
            if (bridge != null)
                bridge.cleanup();
            this.bridge = null;
        }
        
        //запуск сборки или аудита. Запуск аналайзера.
        public void Start(IAnalyzerDescriptor[] list)
        {
            if (m_Project == null || m_Analizer == null || bridge == null)
            {
                return;
            }
            
            if (Tracer.Debug && Tracer.MIN_LEVEL >= Tracer.INFO)
            {
                Tracer.Trace(Tracer.INFO, "Start of " + Type + "'s running.");
            }
            
            // Attached for the run and detached in Dispose.
            m_Project.Log.addLogListener(m_Items);
            m_Analizer.Log.addLogListener(m_Items);

            try
            {
                if (m_Progress == null)
                    m_Progress = new Progress(Type, progressOutput);
                m_Analizer.run(m_Project, list, m_Progress, "tvs");
            }
            catch (Exception e)
            {
                if (Tracer.Debug && Tracer.MIN_LEVEL >= Tracer.ERROR)
                    Tracer.Trace(Tracer.ERROR, "Not catched exception:", e);
                // Unlike init, a failure during the run is traced and then rethrown to the caller,
                // and the bare throw keeps the original stack trace.
                throw;
            }
            finally
            {
                m_Progress.stop();
                
                if (Tracer.Debug && Tracer.MIN_LEVEL >= Tracer.INFO)
                {
                    Tracer.Trace(Tracer.INFO, "End of " + Type + "'s running.");
                }
            }
        }
    }
}
