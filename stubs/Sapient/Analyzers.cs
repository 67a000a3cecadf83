// Stand-in for the analyzer engine's analyzers (com.borland.sapient.core and its plugin.audit and
// metric namespaces): the code of each registry analyzer, keyed by its id, and the audit and
// metric messages it posts.
using System;
using System.Collections.Generic;
using System.Globalization;
using Borland.SCI;
using com.borland.sapient.apt;
using com.borland.sapient.core.metric;
using com.borland.sapient.core.misc;
using com.borland.sapient.core.plugin.audit;

namespace com.borland.sapient.core
{
    /// <summary>One run of analyzers: their code by id, and the metric surveys they share.</summary>
    internal class AnalysisRun
    {
        private static readonly Dictionary<string, Action<AnalysisRun, IAnalyzerDescriptor, AptDeclaration>> codes =
            new Dictionary<string, Action<AnalysisRun, IAnalyzerDescriptor, AptDeclaration>>
            {
                { "LL", LongLine },
                { "TN", TypeName },
                { "LOC", LinesOfCode },
                { "NOM", NumberOfMethods },
            };

        private readonly Action<IMessage> post;
        private readonly Dictionary<AptDeclaration, MetricSurvey> surveys = new Dictionary<AptDeclaration, MetricSurvey>();
        /// <summary>The analyzer that runs, as the metric its results belong to.</summary>
        private Metric metric;

        public AnalysisRun(Action<IMessage> post)
        {
            this.post = post;
        }

        /// <summary>Runs the analyzer's code over each declaration; an id with no code is
        /// reported.</summary>
        public void Run(IAnalyzerDescriptor analyzer, List<AptDeclaration> declarations)
        {
            Action<AnalysisRun, IAnalyzerDescriptor, AptDeclaration> code;
            if (!codes.TryGetValue(analyzer.Id, out code))
            {
                post(new Message(2, string.Format("No analyzer has the id {0}.", analyzer.Id)));
                return;
            }
            metric = new Metric(analyzer);
            foreach (AptDeclaration declaration in declarations)
            {
                code(this, analyzer, declaration);
            }
        }

        /// <summary>LL: one message per line of a unit's file longer than max.</summary>
        private static void LongLine(AnalysisRun run, IAnalyzerDescriptor analyzer, AptDeclaration declaration)
        {
            SciNamespace unit = declaration.getUnderlyingObject() as SciNamespace;
            if (unit == null || unit.ContainingFile == null)
                return;
            long max = Get<IIntegerParameter>(analyzer, "max", ParameterType.INTEGER).getValue();
            string text = unit.ContainingFile.GetText();
            foreach (int[] line in Lines(text))
            {
                int length = line[2] - line[1];
                if (length > max)
                {
                    run.post(new AuditMessage(analyzer,
                        string.Format("Line is {0} characters long, more than the limit of {1}.", length, max),
                        new AuditPosition(unit.ContainingFile.QualifiedName, unit.QualifiedName, declaration, line[0], line[1], line[2])));
                }
            }
        }

        /// <summary>TN: one message per class whose name does not start with the prefix (case
        /// counts).</summary>
        private static void TypeName(AnalysisRun run, IAnalyzerDescriptor analyzer, AptDeclaration declaration)
        {
            SciClass type = declaration.getUnderlyingObject() as SciClass;
            if (type == null || type.ContainingFile == null)
                return;
            string prefix = Get<IStringParameter>(analyzer, "prefix", ParameterType.STRING).getValue();
            if (type.Name.StartsWith(prefix, StringComparison.Ordinal))
                return;
            SciPositions at = type.Positions;
            run.post(new AuditMessage(analyzer,
                string.Format("Class name {0} does not start with the prefix {1}.", type.Name, prefix),
                new AuditPosition(type.ContainingFile.QualifiedName, type.QualifiedName, declaration, at.StartLine, at.StartOffset, at.EndOffset)));
        }

        /// <summary>LOC: the non-blank lines of a unit's file.</summary>
        private static void LinesOfCode(AnalysisRun run, IAnalyzerDescriptor analyzer, AptDeclaration declaration)
        {
            SciNamespace unit = declaration.getUnderlyingObject() as SciNamespace;
            if (unit == null || unit.ContainingFile == null)
                return;
            string text = unit.ContainingFile.GetText();
            int count = 0;
            foreach (int[] line in Lines(text))
            {
                if (text.Substring(line[1], line[2] - line[1]).Trim().Length > 0)
                    count++;
            }
            run.Measure(declaration, count);
        }

        /// <summary>NOM: the methods a class declares.</summary>
        private static void NumberOfMethods(AnalysisRun run, IAnalyzerDescriptor analyzer, AptDeclaration declaration)
        {
            SciClass type = declaration.getUnderlyingObject() as SciClass;
            if (type == null || type.ContainingFile == null)
                return;
            run.Measure(declaration, type.Members.Length);
        }

        /// <summary>Adds the value to the subject's survey, with the metric's lower and upper
        /// limits, and posts it.</summary>
        private void Measure(AptDeclaration subject, double value)
        {
            IAnalyzerDescriptor analyzer = metric.getDescriptor();
            MetricSurvey survey;
            if (!surveys.TryGetValue(subject, out survey))
            {
                survey = new MetricSurvey(subject);
                surveys.Add(subject, survey);
            }
            MetricResult result = new MetricResult(metric, survey, value,
                Get<IRealParameter>(analyzer, "lower", ParameterType.REAL).getValue(),
                Get<IRealParameter>(analyzer, "upper", ParameterType.REAL).getValue());
            survey.results.Add(result);
            post(new MetricMessage(result));
        }

        /// <summary>The lines of the text as {number (from 1), start offset, end offset before the
        /// line break}; a line break is \r\n, \n or \r.</summary>
        private static IEnumerable<int[]> Lines(string text)
        {
            int number = 1, start = 0;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '\n' || text[i] == '\r')
                {
                    yield return new int[] { number++, start, i };
                    if (text[i] == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                        i++;
                    start = i + 1;
                }
            }
            if (start < text.Length)
                yield return new int[] { number, start, text.Length };
        }

        private static T Get<T>(IAnalyzerDescriptor analyzer, string id, ParameterType type) where T : class, IParameter
        {
            T parameter = analyzer.ParameterRegistry.getParameter(id, type) as T;
            if (parameter == null)
                throw new InvalidOperationException(string.Format("Analyzer {0} has no {1} parameter {2}.",
                    analyzer.Id, type.ToString().ToLowerInvariant(), id));
            return parameter;
        }
    }

    internal class AuditPosition : IAuditPosition
    {
        public AuditPosition(string filePath, string scopeName, AptDeclaration scope, int startLine, int startOffset, int endOffset)
        {
            FilePath = filePath;
            ScopeName = scopeName;
            Scope = scope;
            StartLine = startLine;
            StartOffset = startOffset;
            EndOffset = endOffset;
        }

        public string FilePath { get; private set; }
        public string ScopeName { get; private set; }
        public AptDeclaration Scope { get; private set; }
        public int StartLine { get; private set; }
        public int StartOffset { get; private set; }
        public int EndOffset { get; private set; }
    }

    internal class AuditMessage : IAuditMessage
    {
        private readonly string text;

        /// <summary>The severity is the place of the analyzer's severity value among Info,
        /// Warning, Error and Fatal.</summary>
        public AuditMessage(IAnalyzerDescriptor analyzer, string text, IAuditPosition position)
        {
            Analyzer = analyzer;
            this.text = text;
            Position = position;
            IEnumParameter severity = analyzer.ParameterRegistry.getParameter("severity", ParameterType.ENUM) as IEnumParameter;
            Severity = severity == null ? 0 : Math.Max(0, Array.IndexOf(severity.EnumValues, severity.getValue()));
            SubMessages = new IAuditMessage[0];
        }

        public IAnalyzerDescriptor Analyzer { get; private set; }
        public int Severity { get; private set; }
        public IAuditPosition Position { get; private set; }
        public IAuditMessage[] SubMessages { get; private set; }

        public string getMessage()
        {
            return text;
        }

        public string getMessage(ITemplateFormatter formatter)
        {
            return formatter == null ? text : formatter.format(text);
        }
    }

    internal class Metric : IMetric
    {
        private readonly IAnalyzerDescriptor descriptor;

        public Metric(IAnalyzerDescriptor descriptor)
        {
            this.descriptor = descriptor;
        }

        public IAnalyzerDescriptor getDescriptor()
        {
            return descriptor;
        }
    }

    /// <summary>The results of every metric for one subject.</summary>
    internal class MetricSurvey : IMetricSurvey
    {
        internal readonly List<IMetricResult> results = new List<IMetricResult>();

        public MetricSurvey(AptDeclaration subject)
        {
            Subject = subject;
        }

        public AptDeclaration Subject { get; private set; }
        public IMetricResult[] Results { get { return results.ToArray(); } }
    }

    internal class MetricResult : IMetricResult
    {
        private readonly double value;

        public MetricResult(IMetric metric, IMetricSurvey survey, double value, double lower, double upper)
        {
            Metric = metric;
            Survey = survey;
            this.value = value;
            LowerLimit = lower;
            UpperLimit = upper;
        }

        public IMetric Metric { get; private set; }
        public IMetricSurvey Survey { get; private set; }
        public double LowerLimit { get; private set; }
        public double UpperLimit { get; private set; }

        public double getValue()
        {
            return value;
        }
    }

    internal class MetricMessage : IMetricMessage
    {
        public MetricMessage(IMetricResult result)
        {
            Result = result;
        }

        public IMetricResult Result { get; private set; }

        /// <summary>The metric, its subject and value, and whether the value is within the
        /// limits.</summary>
        public string getMessage(ITemplateFormatter formatter)
        {
            string text = string.Format(CultureInfo.InvariantCulture, "{0} of {1} is {2}, {3} the limits {4} to {5}.",
                Result.Metric.getDescriptor().Name, Result.Survey.Subject.QualifiedName, Result.getValue(),
                Result.getValue() < Result.LowerLimit || Result.getValue() > Result.UpperLimit ? "outside" : "within",
                Result.LowerLimit, Result.UpperLimit);
            return formatter == null ? text : formatter.format(text);
        }
    }
}
