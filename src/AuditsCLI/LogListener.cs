/*
 * Collects analysis messages of one kind during a run and writes them out as an audits or metrics
 * report. The factory picks the listener from the run mode. Each listener keeps only messages of
 * its type in receive, and save passes the collected list to its XmlResult, which builds the
 * document and writes it in the requested format.
 */
using System;
using com.borland.sapient.core;
using com.borland.sapient.core.metric;
using Borland.Together.InternalAPI.Util;
using Borland.Together.InternalAPI.Util.XmlUtil;
using Branetec.Modeling.AuditsCLI.QA.Core.Registry;
using System.Collections.Generic;
using com.borland.sapient.core.plugin.audit;
using Branetec.Modeling.AuditsCLI.ProjectQA;

namespace Branetec.Modeling.AuditsCLI
{
    internal abstract class LogListenerFactory
    {
        public static ISavingLogListener CreateLogListener(RunMode rm, String outputPath, String projectName, String language)
        {
            // The project folder is looked up by name and passed on as the report's project path;
            // a run mode other than Audits or Metrics gets null.
            string folder = QAProjectHost.GetProject(projectName).Folder;
            switch (rm)
            {
            case RunMode.Audits:
                return new AuditsLogListener(outputPath, folder, projectName, language);
            case RunMode.Metrics:
                return new MetricsLogListener(outputPath, folder, projectName, language);
            }
            return null;
        }
    }

    /// <summary>
    /// Keeps received messages of type T in arrival order; its own save writes nothing and returns
    /// false, and the path argument is not stored.
    /// </summary>
    internal class LogListener<T> : ISavingLogListener where T : IMessage
    {
        protected List<T> messages = new List<T>();

        public LogListener(string path)
        {
        }

        public virtual void receive(IMessage message)
        {
            // Messages of other types are dropped without notice, e.g. an audits listener ignores
            // metric messages.
            if (message is T)
            {
                messages.Add((T)message);
            }
        }

        public virtual bool save(SaveFormat format)
        {
            return false;
        }

        #region IDisposable pattern

        void IDisposable.Dispose()
        {   
        }

        #endregion
    }

    internal class AuditsLogListener : LogListener<IAuditMessage>
    {
        private AuditsXmlResult xmlResult;

        public AuditsLogListener(String outputPath, String projectPath, String projectName, String language)
            : base(outputPath)
        {
            xmlResult = new AuditsXmlResult(outputPath, projectPath, projectName, language);
        }

        public override bool save(SaveFormat format)
        {
            // Orders by analyzer id, then file path, then start offset, so one audit's hits group
            // by file in file order; every message needs a non-null Analyzer and Position for the
            // comparison.
            messages.Sort(delegate(IAuditMessage x, IAuditMessage y)
                        {
                            int ret = string.Compare(x.Analyzer.Id, y.Analyzer.Id);
                            if (ret == 0)
                            {
                                ret = string.Compare(x.Position.FilePath, y.Position.FilePath);
                                if (ret == 0)
                                {
                                    ret = x.Position.StartOffset - y.Position.StartOffset;
                                }
                            }
                            return ret;
                        }
            );
            // fill must run before save, since save writes whatever the document holds.
            xmlResult.fill(messages);
            return xmlResult.save(format);
        }
    }

    internal class MetricsLogListener : LogListener<IMetricMessage>
    {
        private MetricsXmlResult xmlResult;

        public MetricsLogListener(String outputPath, String projectPath, String projectName, String language)
            : base(outputPath)
        {
            xmlResult = new MetricsXmlResult(outputPath, projectPath, projectName, language);
        }

        public override bool save(SaveFormat format)
        {
            xmlResult.fill(messages);
            return xmlResult.save(format);
        }
    }
}
