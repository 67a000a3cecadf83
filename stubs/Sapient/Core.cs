// Stand-in for the analyzer engine's interfaces (com.borland.sapient and its core, misc, metric,
// plugin.audit and util namespaces): the members that the program calls. The engine itself is in
// the other files of this folder.
using System;
using com.borland.sapient.apt;
using com.borland.sapient.core.misc;

namespace com.borland.sapient
{
    /// <summary>Names of the message tables that init pairs with each registry file.</summary>
    public static class ResourceConstants
    {
        public const string AUDIT_NAMES = "audit";
        public const string DETECT_NAMES = "detect";
        public const string METRIC_NAMES = "metric";
    }
}

namespace com.borland.sapient.util
{
    public static class ErrorLog
    {
        /// <summary>When set, the engine writes its own debug lines to stderr.</summary>
        public static bool debug;
    }
}

namespace com.borland.sapient.core
{
    public interface IMessage
    {
        string getMessage(ITemplateFormatter formatter);
    }

    public interface ILogListener
    {
        void receive(IMessage message);
    }

    public interface ILog
    {
        void addLogListener(ILogListener listener);
        void removeLogListener(ILogListener listener);
    }

    /// <summary>Progress of a run, reported by the engine.</summary>
    public abstract class JobControl
    {
        public abstract void start(string task);
        public abstract void subTask(string name);
        public abstract void complete(int completed);
    }

    /// <summary>A loader of analyzer plug-ins; the registries name no plug-ins.</summary>
    public class PluginLoader { }

    public interface IStaticAnalyzer
    {
        ILog Log { get; }
        ICodeInspectorDescriptor[] getCodeInspectors();
        void init(string[] registryFiles, string[] resourceNames, PluginLoader[] loaders);
        void run(Project project, IAnalyzerDescriptor[] analyzers, JobControl progress, string options);
    }

    /// <summary>One registry file (audit, detect or metric) and what it holds.</summary>
    public interface ICodeInspectorDescriptor
    {
        string Id { get; }
        string Category { get; }
        /// <summary>The folder of its sapient.xml.</summary>
        Uri Location { get; }
        IAnalyzerRegistry Registry { get; }
    }

    public interface IAnalyzerRegistry
    {
        IAnalyzerCategory[] Categories { get; }
        IAnalyzerDescriptor[] Descriptors { get; }
    }

    public interface IAnalyzerCategory
    {
        string Id { get; }
        string Name { get; }
        IAnalyzerDescriptor[] getDescriptors();
        IAnalyzerDescriptor[] getDescriptors(string language, string platform);
    }

    public interface IAnalyzerDescriptor : ICloneable
    {
        string Id { get; }
        string Name { get; }
        bool Enabled { get; }
        void enable(bool enabled);
        IParameterRegistry ParameterRegistry { get; }
        ICodeInspectorDescriptor Inspector { get; }
    }

    public enum ParameterType { INTEGER, BOOLEAN, STRING, REAL, ENUM, LIST }

    public static class IParameterTypes
    {
        public const int INTEGER = 0, BOOLEAN = 1, STRING = 2, REAL = 3, ENUM = 4, LIST = 5;
    }

    public interface IParameterRegistry
    {
        /// <summary>With false, only the analyzer's own parameters, without enabled, severity
        /// and language.</summary>
        IParameter[] getParameters(bool all);
        IParameter getParameter(string id, ParameterType type);
    }

    public interface IParameter
    {
        string Id { get; }
        string Name { get; }
        /// <summary>One of IParameterTypes.</summary>
        int Type { get; }
        int supportedLanguages();
        string getStringValue();
        void setValue(string value);
    }

    public interface IIntegerParameter : IParameter
    {
        long getValue();
        void setValue(long value);
        long MinValue { get; }
        long MaxValue { get; }
    }

    public interface IBooleanParameter : IParameter
    {
        bool getValue();
        void setValue(bool value);
    }

    public interface IStringParameter : IParameter
    {
        string getValue();
    }

    public interface IRealParameter : IParameter
    {
        double getValue();
        void setValue(double value);
        double MinValue { get; }
        double MaxValue { get; }
    }

    public interface IEnumParameter : IParameter
    {
        string[] EnumValues { get; }
        string getValue();
    }

    public interface IListParameter : IParameter
    {
        IParameter[] getParameters(bool all);
        bool getBooleanValue(string id, bool defaultValue);
        void clear();
        void addParameter(IParameter parameter);
    }
}

namespace com.borland.sapient.core.plugin.audit
{
    using com.borland.sapient.core;

    /// <summary>Where an audit message points.</summary>
    public interface IAuditPosition
    {
        string FilePath { get; }
        string ScopeName { get; }
        AptDeclaration Scope { get; }
        int StartLine { get; }
        int StartOffset { get; }
        int EndOffset { get; }
    }

    public interface IAuditMessage : IMessage
    {
        IAnalyzerDescriptor Analyzer { get; }
        string getMessage();
        /// <summary>0 Info, 1 Warning, 2 Error, 3 Fatal.</summary>
        int Severity { get; }
        IAuditPosition Position { get; }
        IAuditMessage[] SubMessages { get; }
    }
}

namespace com.borland.sapient.core.metric
{
    using com.borland.sapient.core;

    public interface IMetric
    {
        IAnalyzerDescriptor getDescriptor();
    }

    public interface IMetricSurvey
    {
        AptDeclaration Subject { get; }
        IMetricResult[] Results { get; }
    }

    public interface IMetricResult
    {
        IMetric Metric { get; }
        IMetricSurvey Survey { get; }
        double getValue();
        double LowerLimit { get; }
        double UpperLimit { get; }
    }

    public interface IMetricMessage : IMessage
    {
        IMetricResult Result { get; }
    }
}
