/*
 * Builds the metrics report as a table: columns are the metrics seen in the messages, rows are the
 * measured code elements, and each row has one value per column. fill writes docs, project and
 * header nodes. process then groups the messages into a metric list in first-seen order and
 * per-element subjects sorted by qualified name, and fill turns these into column and subject
 * nodes. MetricSubject holds one element's results and, once processed, a table keyed by metric id
 * in column order, with null where it has no result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using com.borland.sapient.core.metric;
using Borland.Together.InternalAPI.Util;
using Borland.Together.InternalAPI.Util.XmlUtil;
using Branetec.Modeling.AuditsCLI.QA.Core.Registry;
using Branetec.Modeling.AuditsCLI.Resources;
using com.borland.sapient.apt;
using Borland.SCI;
using Branetec.Modeling.AuditsCLI.QA.AuditView;

namespace Branetec.Modeling.AuditsCLI
{
    internal class MetricsXmlResult : XmlResult
    {
        private List<IMetric> allMetrics;
        private List<MetricSubject> allSubjects;
        
        public MetricsXmlResult(string filePath, string projectPath, string projectName, String language)
            : base(filePath, projectPath, projectName, language)
        {
        }

        /// <summary>
        /// Same scheme as the audit stylesheets, with the metric_ files.
        /// </summary>
        protected override string getReportXSL(bool includeDescription)
        {
            if (!includeDescription)
                return "file://" + FolderGate.GetInstance().GetQAApplicationHome() + @"\transform\metric_simple_report.xsl";
            return "file://" + FolderGate.GetInstance().GetQAApplicationHome() + @"\transform\metric_url_report.xsl";
        }

        public void fill(List<IMetricMessage> items)
        {
            Clear();
            XDocNode node;
            node = Root.AddNode("docs");
            node.SetAttribute("path", "file://" + FolderGate.GetInstance().GetQAApplicationHome());
            node = Root.AddNode("project");
            // Left empty: subject urls below are written as full file names.
            node.SetAttribute("path", string.Empty);
            node.SetAttribute("language", language);

            node = Root.AddNode("header");
            node.SetAttribute("title", QAResources.GetString("metric.save.list.title", projectName));
            node.SetAttribute("name", QAResources.GetString("metric.save.list.name"));

            // Must run before the columns and rows below, because it sets allMetrics and
            // allSubjects.
            process(items);

            // Columns go under the header node, which node still refers to here.
            allMetrics.ForEach(delegate(IMetric metric)
            {
                string id = metric.getDescriptor().Id;
                XDocNode n = node.AddNode("column");
                n.SetAttribute("metric-id", id);
                n.SetAttribute("name", metric.getDescriptor().Name);
                string locale = Opener.getLocale(metric.getDescriptor(), language, "html");
                n.SetAttribute("locale", locale);
            });

            // One subject row per element in qualified-name order; fullName drops any parameter
            // list.
            allSubjects.ForEach(delegate(MetricSubject m)
            {
                XDocNode line = Root.AddNode("subject");
                line.SetAttribute("name", m.Subject.Name);
                line.SetAttribute("fullName", m.NoParamsFQN);
                // A url is written only for subjects with sources whose underlying object is a
                // SciObject with a containing file.
                if (m.Subject.hasSources())
                {
                    SciObject so = m.Subject.getUnderlyingObject() as SciObject;
                    if (so != null && so.ContainingFile != null)
                    {
                        string path = so.ContainingFile.QualifiedName;
                        line.SetAttribute("url", path);
                    }
                }
                // Every row gets a metric node for every column in the same order, so rows line up
                // with the header; a missing result writes an empty value.
                allMetrics.ForEach(delegate(IMetric metric)
                {
                    XDocNode n = line.AddNode("metric");
                    string id = metric.getDescriptor().Id;
                    n.SetAttribute("metric-id", id);
                    IMetricResult res = (IMetricResult)m.Results[id];
                    if( res != null )
                    {
                        n.SetAttribute("value", "" + res.getValue());
                        n.SetAttribute("lowerLimit", "" + res.LowerLimit);
                        n.SetAttribute("upperLimit", "" + res.UpperLimit);
                    }
                    else
                    {
                        n.SetAttribute("value", String.Empty);
                    }
                });
            });
        }

        /// <summary>
        /// Groups messages by metric id and by subject qualified name. Example: results for metrics
        /// A and B on element X and for A on Y give columns A, B; X's row holds both, Y's holds A
        /// and null for B.
        /// </summary>
        private void process(List<IMetricMessage> messages)
        {
            LinkedHashtable iMetrics = new LinkedHashtable();
            Hashtable subjects = new Hashtable();
            messages.ForEach(delegate(IMetricMessage m)
            {
                String metricId = m.Result.Metric.getDescriptor().Id;
                if( !iMetrics.Contains(metricId) )
                {
                    iMetrics.Add(metricId, m.Result.Metric);
                }
                // A message whose subject has no underlying element still adds its metric as a
                // column but adds no row.
                SciElement element = (SciElement)m.Result.Survey.Subject.getUnderlyingObject();
                if (element != null)
                {
                    String subjectName = m.Result.Survey.Subject.QualifiedName;
                    MetricSubject subject;
                    if (!subjects.ContainsKey(subjectName))
                    {
                        subject = new MetricSubject(subjectName, m.Result.Survey.Subject);
                        subjects.Add(subjectName, subject);
                    }
                    else
                    {
                       subject = (MetricSubject)subjects[subjectName];
                    }
                    // Appends the survey's whole result list each time; where several results
                    // share a metric id, MetricSubject.process keeps the last one.
                    subject.AppendResults( m.Result.Survey.Results );
                }
            });
            allMetrics = new List<IMetric>((IMetric[])iMetrics.ValuesToArray(typeof(IMetric)));
            allSubjects = new List<MetricSubject>();
            foreach( MetricSubject subject in subjects.Values )
            {
                subject.process(iMetrics);
                allSubjects.Add(subject);
            }
            // Sorted by the full qualified name, parameters included, using culture-sensitive
            // comparison.
            allSubjects.Sort(delegate(MetricSubject x, MetricSubject y)
                        {
                            return string.Compare(x.FQN, y.FQN);
                        }
            );
        }
    }

    /// <summary>
    /// One measured element: raw results are appended during grouping, and process then turns them
    /// into a table in column order.
    /// </summary>
    class MetricSubject
    {
        private String fqn;
        private AptDeclaration subject;
        private List<IMetricResult> metricResults;
        private LinkedHashtable processedResults;
        
        public MetricSubject(String qualifiedName, AptDeclaration subject)
        {
            metricResults = new List<IMetricResult>();
            this.fqn = qualifiedName;
            this.subject = subject;
        }

        public String FQN
        {
            get
            {
                return fqn;
            }
        }
        /// <summary>
        /// The name up to the first opening parenthesis, e.g. Ns.C.M(int) gives Ns.C.M; a name
        /// without one is returned unchanged.
        /// </summary>
        public String NoParamsFQN
        {
            get
            {
                if (fqn.IndexOf('(') == -1) return fqn;
                return fqn.Substring(0, fqn.IndexOf('('));
            }
        }

        public AptDeclaration Subject
        {
            get
            {
                return subject;
            }
        }

        /// <summary>
        /// Null until process has run.
        /// </summary>
        public LinkedHashtable Results
        {
            get
            {
                return processedResults;
            }
        }

        public void AppendResults(IMetricResult[] results)
        {
            metricResults.AddRange(results);
        }

        /// <summary>
        /// Starts from a table built from order, sets every value to null, then stores each result
        /// whose metric id is a key of order. Results for ids not in order are ignored, and a later
        /// result for an id overwrites an earlier one.
        /// </summary>
        public void process(LinkedHashtable order)
        {
            LinkedHashtable h = new LinkedHashtable(order);
            foreach (String key in order.Keys)
            {
                h[key] = null;
            }
            foreach (IMetricResult result in metricResults)
            {
                String key = result.Metric.getDescriptor().Id;
                if (h.Contains(key))
                {
                    h[key] = result;
                }
            }
            this.processedResults = h;
        }
    }
}
