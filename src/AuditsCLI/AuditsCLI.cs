/*
 * Runs audits or metrics over a Delphi project from the command line and writes the results as XML
 * or HTML. Main wraps realMain so that any escaping exception becomes exit code 1 plus a help
 * message. realMain parses the options and fills the static state: run mode, save format, and the
 * verbose and output writers. It then prepares the compiler and the fake IDE services, loads the
 * projects and adds each to the code model. runAnalyzer runs once per model project and reads that
 * shared static state; the process ends with 0 only when each of those calls returned true.
 */
using System;
using System.IO;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using Borland.Studio.Delphi;
using Borland.SCI;
using Borland.SCI.Impl;
using Borland.SCI.Impl.Delphi;
using Borland.Studio.ToolsAPI;
using System.Collections.Generic;

using Branetec.Modeling.AuditsCLI.QA;
using Branetec.Modeling.AuditsCLI.QA.AuditView;
using Branetec.Modeling.AuditsCLI.QA.Core;
using Branetec.Modeling.AuditsCLI.QA.Core.Registry;
using Branetec.Modeling.AuditsCLI.Resources;

using Branetec.Modeling.AuditsCLI.ProjectQA;
using com.borland.sapient.core;

namespace Branetec.Modeling.AuditsCLI
{
	/// <summary>
	/// Text writer that drops everything written to it: only Encoding and Flush are overridden, and
	/// the base TextWriter's character write does nothing, so it is the silent target for verbose
	/// and quiet output.
	/// </summary>
	internal class DummyWriter : TextWriter
	{
		public override System.Text.Encoding Encoding
		{
			get { return System.Text.Encoding.Default; }
		}
		public override void Flush() { }
	}
	public class AuditsCLI
	{
        /// <summary>
        /// Set in realMain from the audits or metrics flag, with audits winning when both are
        /// given, and read later by runAnalyzer for the registry kind and the log listener; it can
        /// still be Undefined only on the analyzer-help path.
        /// </summary>
        static RunMode runMode = RunMode.Undefined;
		/// <summary>
		/// HTML when the HTML flag is present, otherwise XML; it is used both for the default
		/// output extension and by log.save.
		/// </summary>
		static SaveFormat saveFormat;
		static TextWriter error = Console.Error;
		/// <summary>
		/// Discards verbose messages until the v flag swaps in Console.Out.
		/// </summary>
		static TextWriter verbose = new DummyWriter();
		/// <summary>
		/// Receives the per-project progress lines; the q flag replaces it with a DummyWriter.
		/// </summary>
		static TextWriter output = Console.Out;
		
		/// <summary>
		/// The first System.TObject class found across the loaded projects; if it stays null, only
		/// a warning is printed.
		/// </summary>
		static SciElement systemObject;

		public static void IdeRegister()
		{
			Console.WriteLine("IdeRegister of AuditsCLI");
		}

		// Main entry point of the app.
		public static void Main(String[] argv)
		{
			// Environment.Exit calls inside realMain end the process directly, so only exceptions
			// escaping it arrive in the catch below.
			try
			{
				realMain(argv);

			}
			catch (Exception x)
			{
				Environment.ExitCode = 1;
				string dllname = "unknown resource";
				// A missing file is reported by its file name; any other exception is reported by
				// its message in square brackets.
				if (x is FileNotFoundException)
				{
					dllname = ((FileNotFoundException)x).FileName;
				}
				else
				{
					dllname = string.Format("[{0}]", x.Message);
					try
					{
						// When AUDITSCLI_FULLTRACE is set, the stack trace is appended on its own
						// line; a failure reading the variable is ignored.
						if (Environment.GetEnvironmentVariable("AUDITSCLI_FULLTRACE") != null)
						{
							dllname = "\n" + dllname + "\n" + x.StackTrace;
						}
					}
					catch { }
				}

				// The resource text holds literal backslash-t sequences, which are turned into
				// real tab characters here, as with the other help messages.
				Console.Error.WriteLine(QAResources.GetString("qa.dll_fail_help", FolderGate.GetInstance().GetExecutableName(), dllname).Replace("\\t", "\t"));
			}
		}

		private static void realMain(String[] argv)
		{
			string commandName = FolderGate.GetInstance().GetExecutableName();

			// With no arguments at all, the brief help is printed and the process ends with code
			// 0.
			if (argv.Length < 1)
			{
				Console.WriteLine(QAResources.GetString("qa.brief_help", commandName).Replace("\\t", "\t"));
				Environment.Exit(0);
			}

			string templates = "A:s;D:s;I:s;U:s;o:s;v:b;q:b;";
			templates += String.Format("{0}:b;{1}:b;", OptionNames.HTML, OptionNames.XML);
			templates += String.Format("{0}:b;{1}:b;", OptionNames.AUDITS, 
				OptionNames.METRICS);
			templates += String.Format("{0}:b;{1}:b;", OptionNames.HELP, 
				OptionNames.HELP_S);
			templates += String.Format("{0}:s;", OptionNames.CONFIG);
			templates += String.Format("{0}:s;{1}:s;", OptionNames.ID, 
				OptionNames.ID_HELP);
			templates += String.Format("{0}:s;", OptionNames.BUILD_CONFIG);

			// Options are parsed once here; every later lookup through the indexer needs parse to
			// have run.
			CliOptions cliOptions = new CliOptions(argv, templates);
			cliOptions.parse();

			if (cliOptions[OptionNames.HELP].Length > 0 || 
				cliOptions[OptionNames.HELP_S].Length > 0)
			{
				string helpMessage = QAResources.GetString("qa.full_help", commandName);
				Console.WriteLine(helpMessage.Replace("\\t", "\t"));
				Environment.Exit(0);
			}

			// Arguments starting with '-' that no template matched are only reported; the run
			// carries on.
			foreach(string error in cliOptions[CliOptions.ERROR])
			{
                Console.Error.WriteLine(QAResources.GetString("qa.unknown_argument", error));
			}

            if (cliOptions["v"].Length > 0)
            {
                verbose = Console.Out;
            }
            if (cliOptions["q"].Length > 0)
            {
                output = new DummyWriter();
            }
             
            if (cliOptions[OptionNames.AUDITS].Length > 0)
            {
                runMode = RunMode.Audits;
            }
            else if (cliOptions[OptionNames.METRICS].Length > 0)
            {
                runMode = RunMode.Metrics;
            }

            // Analyzer-id help is handled before the mode check, so it works with or without the
            // audits or metrics flag and is passed whichever mode was chosen.
            if (cliOptions[OptionNames.ID_HELP].Length > 0)
            {
                new Help(runMode).listAnalyzers(Console.Out, cliOptions.getValue(OptionNames.ID_HELP), OptionNames.ID);
                Environment.Exit(0);
            }

            if (runMode == RunMode.Undefined)
            {
                Console.Error.WriteLine(QAResources.GetString("qa.specify_audits_or_metrics"));
                Environment.Exit(0);
            }

			string projectPath = null;
			// The empty key holds positional arguments and only the first is the project path;
			// having none is a syntax error with exit code 1.
			if (cliOptions[string.Empty].Length > 0)
			{
				projectPath = cliOptions[string.Empty][0];
			}
			else
			{
				Console.Error.WriteLine(QAResources.GetString("qa.cli_syntax_error"));
				Environment.Exit(1);
			}
            if (cliOptions[OptionNames.HTML].Length > 0)
				saveFormat = SaveFormat.HTML;
			else
				saveFormat = SaveFormat.XML;

            // The environment is probed and the compiler initialized, then the service container
            // gets its fake IDE services, all before the project is loaded.
            FolderGate.GetInstance().probeEnvironment();

			Externs.CompilerInit0();                                                // Initialize hidden compiler

			BorlandIDE.Services = new ServiceContainer();						// BorlandIDE.Services is ServiceContainer

			// register fake IDE services
			BorlandIDE.AddService(typeof(IOTAModuleHandlerGauntletService),new FakeModuleHandlerGauntletService());
			BorlandIDE.AddService(typeof(IOTAModuleServices), new FakeModuleServices());
			BorlandIDE.AddService(typeof(IOTATimerServices), new FakeTimerServices());
			BorlandIDE.AddService(typeof(IOTAVirtualFileService), new FakeVirtualFileService());
            Intialize.IDERegister();

            string ConfigTag;
            // LoadProject returns null on failure. ConfigTag then either names the resource
            // message to print or is null, in which case a generic load-failure message with the
            // path is shown; both end with exit code 1.
            if (QAProjectHost.LoadProject(projectPath, cliOptions.getValue(OptionNames.BUILD_CONFIG), out ConfigTag) == null)
            {
                if (ConfigTag != null)
                {
                    Console.Error.WriteLine(QAResources.GetString(ConfigTag));
                }
                else
                {
                    Console.Error.WriteLine(QAResources.GetString("qa.project_load_fail", projectPath));
                }
                Environment.Exit(1);
            }

			string OutputFilePath;								// Create output log file path
			// An explicit -o path gets its parent directories created; if that fails, the run
			// stops with exit code 1.
			if (cliOptions["o"].Length > 0)
			{
				OutputFilePath = cliOptions["o"][0];
                if (!prepareOutputPath(OutputFilePath))
                {
                    Console.Error.WriteLine(QAResources.GetString("qa.output_file_noaccess", OutputFilePath));
                    Environment.Exit(1);
                }
			}
			else
			{
				// Without -o, the output is placed next to the project and named from mode and
				// format: App.dproj with audits and XML becomes App.audits.xml.
				OutputFilePath = Path.ChangeExtension(projectPath,
                        string.Format(".{0}.{1}", runMode.ToString().ToLowerInvariant(), saveFormat.ToString().ToLowerInvariant())); 
            }

            // Repeated id options are joined with commas, so ids A and B give "A,B" and no ids
            // give an empty string.
            Config config = new Config(cliOptions.getValue(OptionNames.CONFIG), string.Join(",",cliOptions.getValues(OptionNames.ID)));

			// Compiler settings come from the options plus the first loaded project only, and are
			// installed globally for the compilations that follow.
			AuditsCompilerGlobals compilerGlobals = new AuditsCompilerGlobals(cliOptions, QAProjectHost.Projects[0]);  // Create custom compiler globals
			Borland.Delphi.Compiler.CompilerGlobalsInstance = compilerGlobals;

			// The Config value is read from configuration 0 of the first project.
			verbose.WriteLine(QAResources.GetString("verbose_using_config",((IOTAProjectOptionsConfigurations)QAProjectHost.Projects[0]).GetConfiguration(0).GetValue("Config")));
            verbose.WriteLine(QAResources.GetString("verbose_unitpath"), compilerGlobals.getUnitSearchPath());
			verbose.WriteLine(QAResources.GetString("verbose_includepath"), compilerGlobals.getIncludePath());
            verbose.WriteLine(QAResources.GetString("verbose_defines"), compilerGlobals.getDefines());
			verbose.WriteLine(QAResources.GetString("verbose_aliases"), compilerGlobals.getAliases());
			verbose.WriteLine(QAResources.GetString("created_output"), OutputFilePath);
			verbose.WriteLine();

			// Initialize the SciModel
			SciModelImpl.Init();
			Delphi.Init();

			//For Each pp in QAProjectHost - Create a SciProject and attach
			QAProjectHost.Projects.ForEach(delegate(PlatformProjectQA pp)
				{
                    // Each loaded project is added to the code model. The first project that
                    // resolves System.TObject fills systemObject, and later projects don't
                    // overwrite it.
                    SciProject sciProject = SciModelImpl.Instance.AddProject(pp);
					checkSystemUnit(sciProject);
				});

			// A missing System.TObject only warns; analysis still runs.
			if (systemObject == null)
			{
                Console.Error.WriteLine(QAResources.GetString("qa.warn_no_system_unit"));
			}

            bool allFinishedOK = true;

            foreach (SciProject p in SciModelAccess.Model.Projects())
            {
                output.WriteLine(QAResources.GetString("qa.running_analyzer", p.Name));
                // The &= operator does not short-circuit, so every project is analyzed even after
                // an earlier one fails, and a single failure makes the final exit code 1.
                allFinishedOK &= runAnalyzer(p, config, OutputFilePath, output);
                output.WriteLine(QAResources.GetString("qa.finished", p.Name));

                // clear compiler caches or we crash/mismatch
                Externs.ClearPackageCache();
                Externs.ClearUnitCache();
            }
	  
            // Projects are removed from the model before the process exits with the combined
            // result.
            QAProjectHost.Projects.ForEach(delegate(PlatformProjectQA pp)
            {
                SciModelImpl.Instance.RemoveProject(pp);
            });
            Environment.Exit(allFinishedOK ? 0 : 1);
        }

        static private bool prepareOutputPath(string path)
        {
            bool success = false;
            try
            {
                string parentdir = Path.GetDirectoryName(path);
                // A bare file name such as out.xml has no directory part and counts as ready.
                if (string.IsNullOrEmpty(parentdir))
                    return true;
                // CreateDirectory also succeeds when the directory already exists; any exception,
                // such as one from an invalid path or missing rights, leaves success false.
                DirectoryInfo info = Directory.CreateDirectory(parentdir);
                success = info.Exists;
            }
            catch { }
            return success;
        }

		private static void checkSystemUnit(SciProject p)
		{
			// Only the first successful lookup is kept.
			if (systemObject == null)
				systemObject = p.FindClass("System.TObject", true);
		}

        private static bool runAnalyzer(SciProject p, Config config, string outputFilePath, TextWriter progressOutput)
        {
            // A registry and an analyzer are loaded afresh for each project, for audits or metrics
            // depending on runMode.
            AuditsRegistry reg = new AuditsRegistry(runMode == RunMode.Audits);
            IStaticAnalyzer sapient = reg.LoadSapient();
            ICodeInspectorDescriptor[] inspectors = sapient.getCodeInspectors();
            AuditItem audit = null;

            string platform = QAUtils.getPlatform(p);

            // In both branches the AuditItem gets a null parent, because audit is still null when
            // it is passed in the second branch; with no inspectors, audit stays null.
            if (inspectors.Length == 1)
            {
                IAnalyzerRegistry[] ars = { inspectors[0].Registry };
                audit = new AuditItem(null, ars, p.Language, platform);
            }
            else if (inspectors.Length > 1)
            {
                IAnalyzerRegistry[] ars = new IAnalyzerRegistry[inspectors.Length];
                for (int i = 0; i < inspectors.Length; i++)
                {
                    ars[i] = inspectors[i].Registry;
                }
                audit = new AuditItem(audit, ars, p.Language, platform);
            }

            try
            {
                // Reading the descriptors checks that they load, and only the first one is
                // touched, which re-applies its own Enabled value. Any exception here, including
                // indexing inspectors[0] when there are none, prints the application-home message
                // and fails this project.
                IAnalyzerDescriptor[] d = inspectors[0].Registry.Descriptors;

                foreach (IAnalyzerDescriptor eachDescriptor in d)
                {
                    eachDescriptor.enable(eachDescriptor.Enabled);
                    break;
                }

            }
            catch (Exception)
            {
                Console.Error.WriteLine(QAResources.GetString("qa.failed_to_load_descriptors", FolderGate.GetInstance().GetQAApplicationHome()));
                return false;
            }

            // config.process runs over the inspectors before the enabled descriptors are
            // collected, so the filter sees whatever it changed; on failure it has already printed
            // its message.
            if (!config.process(inspectors))
            {
                // process reported error and printed message
                return false;
            }

            // The log is disposed in finally even if the run throws, while the using block
            // disposes the model. save runs only after Start returns, writing this project's
            // results in the chosen format.
            ISavingLogListener log = LogListenerFactory.CreateLogListener(runMode, outputFilePath, p.Name, p.Language);
            try
            {
                using (CommonRunModel model = new AuditRunModel(sapient, log, audit, new List<object>(new object[] { p }),
                    null, "delphi", platform, progressOutput))
                {
                    model.Start(filterEnabledDescriptors(inspectors));
                    log.save(saveFormat);
                }
            }
            finally
            {
                if (log != null)
                    log.Dispose();
            }

            return true;
        }

        // Returns a copy of the descriptors containing only the enabled ones.
        private static IAnalyzerDescriptor[] filterEnabledDescriptors(ICodeInspectorDescriptor[] inspectors)
        {
            // The first pass sizes the array for every descriptor, the second copies the enabled
            // ones in inspector order, and the resize trims the unused tail. Example: inspectors
            // with 3 and 2 descriptors, 4 of them enabled, give an array of 5 that is cut to 4.
            int totalCount = 0;
            foreach(ICodeInspectorDescriptor eachInspector in inspectors)
            {
                totalCount += eachInspector.Registry.Descriptors.Length;
            }
            IAnalyzerDescriptor[] filtered = new IAnalyzerDescriptor[totalCount];
            int nFiltered = 0;
            foreach(ICodeInspectorDescriptor eachInspector in inspectors)
            {
                foreach(IAnalyzerDescriptor eachDesc in eachInspector.Registry.Descriptors)
                {
                    if (eachDesc.Enabled)
                    {
                        filtered[nFiltered++] = eachDesc;
                    }
                }
            }
            Array.Resize(ref filtered, nFiltered);
            return filtered;
        }

        /// <summary>
        /// Prints the project's namespaces, classes and members to the console, starting at nesting
        /// 0.
        /// </summary>
        private static void dumpProject(SciProject p)
        {
            foreach (SciNamespace n in p.RootNamespace.Namespaces)
            {
                traverse(n, 0);
            }
        }

        private static void traverse(SciElement e, int nest)
        {
            // The format width pads a single space to nest characters: nest 4 gives four spaces,
            // while nest 0 still gives one space.
            string blank = string.Format("{0,"+nest+"}"," ");
                
            // Only namespaces print anything. Nested namespaces recurse four columns deeper, while
            // their classes and members print at this namespace's indent.
            if (e is SciNamespace)
            {
                Console.WriteLine(blank + "namespace " + e.QualifiedName + "{");
                foreach (SciClass x in ((SciNamespace)e).Classes)
                {
                    Console.WriteLine(blank + "class " + x.QualifiedName + "{");
                    foreach (SciMember y in x.Members)
                    {
                        Console.WriteLine(blank + "  " + y.QualifiedName + ";");
                    }
                    Console.WriteLine(blank + "}");
                }
                foreach (SciNamespace n in ((SciNamespace)e).Namespaces)
                {
                    traverse(n, nest + 4);
                }
                Console.WriteLine(blank + "}");
            }
        }
	}
}
