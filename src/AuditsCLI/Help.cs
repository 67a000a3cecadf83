/*
 * Prints the analyzers available in the current run mode as aligned text tables grouped by
 * category, optionally with each analyzer's parameters and an example option. listAnalyzers loads
 * the analyzer registry itself and filters inspectors by run mode. It then filters analyzers by
 * language and by a regular expression on id or name, printing a category's heading only before
 * its first match.
 */
using System;
using System.Text;
using System.IO;
using com.borland.sapient.core;
using Branetec.Modeling.AuditsCLI.QA.Core.Registry;
using Branetec.Modeling.AuditsCLI.Resources;
using System.Text.RegularExpressions;

namespace Branetec.Modeling.AuditsCLI
{
    internal class Help
    {
        private RunMode runMode;

        public Help(RunMode runMode)
        {
            this.runMode = runMode;
        }

        /// <summary>
        /// An empty pattern matches every id and name and gives the short listing; any other
        /// pattern is used as a regular expression and switches on parameter tables and example
        /// options.
        /// </summary>
        public void listAnalyzers(TextWriter output, String pattern, String optionName)
        {
            Boolean extendedInfo = pattern.Length > 0;
            
            AuditsRegistry ar = new AuditsRegistry(true);
            IStaticAnalyzer sa = ar.LoadSapient();
            ICodeInspectorDescriptor[] inspectors = sa.getCodeInspectors();

            if (!extendedInfo)
            {
                output.WriteLine(QAResources.GetString("list_of_analyzers"));
            }

            try
            {
                foreach (ICodeInspectorDescriptor descriptor in inspectors)
                {
                    // Metrics keeps only inspectors of category "metric" and Audits keeps all
                    // others; any other run mode keeps every inspector.
                    switch (runMode)
                    {
                    case RunMode.Metrics:
                        if (descriptor.Category != "metric") continue;
                        break;
                    case RunMode.Audits:
                        if (descriptor.Category == "metric") continue;
                        break;
                    }
                    foreach (IAnalyzerCategory category in descriptor.Registry.Categories)
                    {
                        // Left-aligned columns: id padded to 10 characters, default value to 7,
                        // then the description.
                        String line1 = "{0,-10} {1,-7} {2}";
                        String line2 = "  {0,-30}{1,-8} {2}";
                        Boolean first = true;
                        foreach (IAnalyzerDescriptor analyzer in category.getDescriptors())
                        {
                            IListParameter languageParameter = (IListParameter)analyzer.ParameterRegistry.getParameter(AuditsRegistryFormat.LANGUAGE, ParameterType.LIST);
                            // Analyzers without a language parameter are listed; those with one
                            // are listed only when its delphi entry reads true.
                            if (languageParameter == null || languageParameter.getBooleanValue("delphi", false))
                            {
                                if (Regex.IsMatch(analyzer.Id, pattern) || Regex.IsMatch(analyzer.Name, pattern))
                                {
                                    // Prints the category heading and column titles once, and not
                                    // at all for a category with no matching analyzer.
                                    if (first)
                                    {
                                        first = false;
                                        output.WriteLine("\n{0} ({1})", category.Name, descriptor.Id);
                                        output.WriteLine(line1, QAResources.GetString("idtable_id"), QAResources.GetString("idtable_default"), QAResources.GetString("idtable_description"));
                                        output.WriteLine(line1, "-----", "-------", "------------");
                                    }
                                    output.WriteLine(line1, analyzer.Id, analyzer.Enabled, analyzer.Name);
                                    if (extendedInfo)
                                    {
                                        output.WriteLine();
                                        StringBuilder sb = new StringBuilder();
                                        output.WriteLine(line2, QAResources.GetString("paramtable_id"), QAResources.GetString("paramtable_default"), QAResources.GetString("paramtable_description"));
                                        output.WriteLine(line2, "------------", "-------", "-----------");
                                        foreach (IParameter parameter in analyzer.ParameterRegistry.getParameters(false))
                                        {
                                            // Dashes replace spaces so the printed id is the form
                                            // Config's inline parser accepts, whose option names
                                            // allow only letters and dashes.
                                            String id = parameter.Id.Replace(' ', '-');
                                            output.WriteLine(line2, id, parameter.getStringValue(), parameter.Name);
                                            sb.AppendFormat(":{0}={1}", id, parameter.getStringValue());
                                        }
                                        output.WriteLine();
                                        // Prints the full inline option, e.g. for analyzer ABC
                                        // with parameter "max depth" at 5 and optionName audits:
                                        // --audits=ABC:max-depth=5.
                                        output.WriteLine("  {0}: --{1}={2}{3}\n", QAResources.GetString("idexample"), optionName, analyzer.Id, sb.ToString());
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any failure during listing, an invalid regular expression included, ends the
                // output with this one message.
                Console.Error.WriteLine(QAResources.GetString("qa.failed_to_load_descriptors", FolderGate.GetInstance().GetQAApplicationHome()));
            }
        }
    }
}
