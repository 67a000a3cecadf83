// Stand-in for the analyzer engine's registries (com.borland.sapient.core): one sapient.xml file
// read into its categories, analyzer descriptors and their parameters.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Linq;

namespace com.borland.sapient.core
{
    /// <summary>One registry file: &lt;sapient id category&gt; holding &lt;category id name&gt;
    /// holding &lt;analyzer id name&gt; holding &lt;parameter id name type value&gt;.</summary>
    internal class CodeInspectorDescriptor : ICodeInspectorDescriptor
    {
        /// <summary>Reads the registry file at path (a full path with the platform's
        /// separators); throws when it cannot be read or does not fit the format.</summary>
        public CodeInspectorDescriptor(string path)
        {
            XElement root = XDocument.Load(path).Root;
            if (root.Name.LocalName != "sapient")
                throw new FormatException(path + ": the root is not <sapient>.");
            Id = Required(root, "id");
            Category = Required(root, "category");
            Location = new Uri(Path.GetDirectoryName(path));

            List<IAnalyzerCategory> categories = new List<IAnalyzerCategory>();
            foreach (XElement category in root.Elements("category"))
            {
                List<IAnalyzerDescriptor> descriptors = new List<IAnalyzerDescriptor>();
                foreach (XElement analyzer in category.Elements("analyzer"))
                {
                    List<IParameter> parameters = new List<IParameter>();
                    foreach (XElement parameter in analyzer.Elements("parameter"))
                    {
                        parameters.Add(ReadParameter(parameter));
                    }
                    descriptors.Add(new AnalyzerDescriptor(Required(analyzer, "id"), Required(analyzer, "name"),
                        new ParameterRegistry(parameters), this));
                }
                categories.Add(new AnalyzerCategory(Required(category, "id"), Required(category, "name"), descriptors));
            }
            Registry = new AnalyzerRegistry(categories);
        }

        public string Id { get; private set; }
        public string Category { get; private set; }
        public Uri Location { get; private set; }
        public IAnalyzerRegistry Registry { get; private set; }

        private static string Required(XElement element, string attribute)
        {
            XAttribute a = element.Attribute(attribute);
            if (a == null || a.Value.Length == 0)
                throw new FormatException(string.Format("<{0}> has no {1}.", element.Name.LocalName, attribute));
            return a.Value;
        }

        private static string Optional(XElement element, string attribute)
        {
            XAttribute a = element.Attribute(attribute);
            return a == null ? null : a.Value;
        }

        private static long Integer(XElement element, string attribute, long missing)
        {
            string text = Optional(element, attribute);
            return text == null ? missing : long.Parse(text, CultureInfo.InvariantCulture);
        }

        private static double Real(XElement element, string attribute, double missing)
        {
            string text = Optional(element, attribute);
            return text == null ? missing : double.Parse(text, CultureInfo.InvariantCulture);
        }

        /// <summary>A parameter of the type its type attribute names, set to its value attribute;
        /// a list takes its nested parameters as members.</summary>
        private static IParameter ReadParameter(XElement element)
        {
            string id = Required(element, "id");
            string name = Optional(element, "name");
            Parameter parameter;
            switch (Required(element, "type"))
            {
                case "integer":
                    parameter = new IntegerParameter(id, name, Integer(element, "min", long.MinValue),
                        Integer(element, "max", long.MaxValue));
                    break;
                case "boolean":
                    parameter = new BooleanParameter(id, name);
                    break;
                case "string":
                    parameter = new StringParameter(id, name);
                    break;
                case "real":
                    parameter = new RealParameter(id, name, Real(element, "min", double.MinValue),
                        Real(element, "max", double.MaxValue));
                    break;
                case "enum":
                    parameter = new EnumParameter(id, name, Required(element, "values").Split(','));
                    break;
                case "list":
                    ListParameter list = new ListParameter(id, name);
                    foreach (XElement member in element.Elements("parameter"))
                    {
                        list.addParameter(ReadParameter(member));
                    }
                    return list;
                default:
                    throw new FormatException(string.Format("Parameter {0} has an unknown type.", id));
            }
            string value = Optional(element, "value");
            if (value != null)
                parameter.setValue(value);
            return parameter;
        }
    }

    internal class AnalyzerRegistry : IAnalyzerRegistry
    {
        public AnalyzerRegistry(List<IAnalyzerCategory> categories)
        {
            Categories = categories.ToArray();
            List<IAnalyzerDescriptor> all = new List<IAnalyzerDescriptor>();
            foreach (IAnalyzerCategory category in categories)
            {
                all.AddRange(category.getDescriptors());
            }
            Descriptors = all.ToArray();
        }

        public IAnalyzerCategory[] Categories { get; private set; }

        /// <summary>The analyzers of every category.</summary>
        public IAnalyzerDescriptor[] Descriptors { get; private set; }
    }

    internal class AnalyzerCategory : IAnalyzerCategory
    {
        private readonly List<IAnalyzerDescriptor> descriptors;

        public AnalyzerCategory(string id, string name, List<IAnalyzerDescriptor> descriptors)
        {
            Id = id;
            Name = name;
            this.descriptors = descriptors;
        }

        public string Id { get; private set; }
        public string Name { get; private set; }

        public IAnalyzerDescriptor[] getDescriptors()
        {
            return descriptors.ToArray();
        }

        /// <summary>Those whose language list has that language true; the registries name no
        /// platforms, so every platform is taken.</summary>
        public IAnalyzerDescriptor[] getDescriptors(string language, string platform)
        {
            return descriptors.FindAll(d =>
            {
                IListParameter languages = d.ParameterRegistry.getParameter("language", ParameterType.LIST) as IListParameter;
                return languages != null && languages.getBooleanValue(language, false);
            }).ToArray();
        }
    }

    internal class AnalyzerDescriptor : IAnalyzerDescriptor
    {
        private readonly ParameterRegistry parameters;

        public AnalyzerDescriptor(string id, string name, ParameterRegistry parameters, ICodeInspectorDescriptor inspector)
        {
            Id = id;
            Name = name;
            this.parameters = parameters;
            Inspector = inspector;
        }

        public string Id { get; private set; }
        public string Name { get; private set; }
        public IParameterRegistry ParameterRegistry { get { return parameters; } }
        public ICodeInspectorDescriptor Inspector { get; private set; }

        /// <summary>The value of the enabled parameter; false when there is none.</summary>
        public bool Enabled
        {
            get
            {
                IBooleanParameter enabled = parameters.getParameter("enabled", ParameterType.BOOLEAN) as IBooleanParameter;
                return enabled != null && enabled.getValue();
            }
        }

        /// <summary>Sets the enabled parameter; does nothing when there is none.</summary>
        public void enable(bool enabled)
        {
            IBooleanParameter parameter = parameters.getParameter("enabled", ParameterType.BOOLEAN) as IBooleanParameter;
            if (parameter != null)
                parameter.setValue(enabled);
        }

        /// <summary>A copy with its own parameters, of the same inspector.</summary>
        public object Clone()
        {
            return new AnalyzerDescriptor(Id, Name, parameters.Copy(), Inspector);
        }
    }
}
