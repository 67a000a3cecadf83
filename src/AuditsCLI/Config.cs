/*
 * Applies analyzer settings from a settings file, a comma-separated inline string, or both, to the
 * analyzer descriptors of the given code inspectors. process loads the file first, switching all
 * analyzers off beforehand, then applies the inline string on top. When no file was loaded, the
 * inline pass first switches every analyzer off, so only analyzers named inline without a trailing
 * minus stay on. When a file was loaded, inline entries only adjust what the file set.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using com.borland.sapient.core;
using com.borland.sapient.core.misc;
using Branetec.Modeling.AuditsCLI.Resources;

namespace Branetec.Modeling.AuditsCLI
{
    internal class Config
    {
        /// <summary>
        /// One parsed inline entry: analyzer id, whether it is switched on, and parameter values
        /// keyed by parameter id.
        /// </summary>
        class MiniDescriptor
        {
            public String AnalyzerName;
            public Boolean Enabled;
            public Dictionary<String, String> Options = new Dictionary<String, String>(1);
        }

        private String configFilePath;
        private String inlineConfig;

        public Config(string configFilePath, string inlineConfig)
        {
            this.configFilePath = configFilePath;
            this.inlineConfig = inlineConfig;
        }

        /// <summary>
        /// Returns false only when a file was given and loading it failed for some inspector, after
        /// printing an error; problems in the inline string are reported but do not make it fail.
        /// </summary>
        public Boolean process(ICodeInspectorDescriptor[] inspectors)
        {
            Boolean defaultsLoaded=false;

            if ((configFilePath != null) && (configFilePath != String.Empty))
            {
                try
                {
                    foreach (ICodeInspectorDescriptor cid in inspectors)
                    {
                        foreach (IAnalyzerDescriptor descriptor in cid.Registry.Descriptors)
                        {
                            // Switching every descriptor off first means whatever loadSettings
                            // leaves untouched stays disabled.
                            descriptor.enable(false);
                        }
                        if (!XMLConfigStorage.loadSettings(new FileInfo(configFilePath), cid.Registry.Descriptors))
                        {
                            // Turns a false result into an exception so the catch below handles it
                            // like any other load failure.
                            throw new Exception();
                        }
                        // Stays false when inspectors is empty, in which case the inline pass will
                        // reset nothing anyway.
                        defaultsLoaded = true;
                    }
                }
                catch (Exception)
                {
                    Console.Error.WriteLine(QAResources.GetString("qa.failed_to_load_config", configFilePath));
                    return false;
                }
            }

            if ((inlineConfig != null) && (inlineConfig != String.Empty))
            {
                parseInlineConfig(inspectors, !defaultsLoaded);
            }

            return true;
        }

        /// <summary>
        /// Parses entries of the form Id, Id+ or Id- followed by optional :name=value parts,
        /// separated by commas. Example: ABC-,XYZ:max-depth=5 disables ABC and enables XYZ with
        /// max-depth set to 5. A later entry with the same id replaces an earlier one.
        /// </summary>
        private void parseInlineConfig(ICodeInspectorDescriptor[] inspectors, bool reset)
        {
            Dictionary<String, MiniDescriptor> desc = new Dictionary<String, MiniDescriptor>();

            String[] explicits = inlineConfig.Split(new Char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            foreach (String item in explicits)
            {
                MiniDescriptor m = new MiniDescriptor();
                String[] elements = item.Split(new Char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < elements.Length; i++)
                {
                    String element = elements[i];
                    if (i == 0)
                    {
                        if (element.Length > 0)
                        {
                            // The last character is read before trimming; only a minus disables,
                            // so both Name and Name+ enable.
                            Char extra = element[element.Length - 1];
                            // Removes any run of trailing plus and minus signs, e.g. ABC+- gives
                            // ABC and, since the last sign is a minus, disabled.
                            String name = element.TrimEnd("+-".ToCharArray());
                            // Names must be letters only. On a bad name the error is printed and i
                            // jumps to the end to skip the entry's options; AnalyzerName stays
                            // null, so the entry is dropped.
                            if (!Regex.IsMatch(name, "^[A-Za-z]+$"))
                            {
                                Console.Error.WriteLine(QAResources.GetString("qa.error_bad_parameter", element));
                                i = elements.Length;
                            }
                            else
                            {
                                m.AnalyzerName = name;
                                m.Enabled = extra != '-';
                            }
                        }
                        else
                        {
                            Console.Error.WriteLine(QAResources.GetString("qa.error_bad_parameter", element));
                        }
                    }
                    else
                    {
                        // Unanchored match: "x=1;y" still matches and yields name "x", value "1";
                        // names are letters and dashes, values only letters and digits.
                        Match match = Regex.Match(element, "(?<name>[a-zA-Z-]+)=(?<value>[a-zA-Z0-9]+)");
                        try
                        {
                            // An option that does not match is reported and skipped, while the
                            // rest of the entry still applies.
                            if (match.Success)
                            {
                                m.Options[match.Result("${name}").Replace(' ', '-')] = match.Result("${value}");
                            }
                            else
                            {
                                throw new Exception();
                            }
                        }
                        catch
                        {
                            Console.Error.WriteLine(QAResources.GetString("qa.error_bad_parameter", element));
                        }
                    }
                }
                if (m.AnalyzerName != null)
                {
                    desc[m.AnalyzerName] = m;
                }
            }

            foreach (ICodeInspectorDescriptor cid in inspectors)
            {
                foreach (IAnalyzerDescriptor descriptor in cid.Registry.Descriptors)
                {
                    if (reset)
                    {
                        descriptor.enable(false);
                    }
                    // Dictionary lookup with the default string comparer, so ids must match case
                    // exactly.
                    if (desc.ContainsKey(descriptor.Id))
                    {
                        MiniDescriptor m = desc[descriptor.Id];
                        descriptor.enable(m.Enabled);
                        // Options are applied only to enabled entries; those given with a disabled
                        // entry are ignored.
                        if (m.Enabled)
                        {
                            IParameter[] parameters = descriptor.ParameterRegistry.getParameters(true);
                            foreach (IParameter p in parameters)
                            {
                                // Parameter ids are compared with spaces turned into dashes, the
                                // same form Help prints, so a parameter "max depth" is set by
                                // max-depth.
                                if (m.Options.ContainsKey(p.Id.Replace(' ', '-')))
                                {
                                    p.setValue(m.Options[p.Id.Replace(' ', '-')]);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
