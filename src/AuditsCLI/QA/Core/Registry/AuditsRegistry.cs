/*
 * Creates the static analyzer and initializes it from the QA registry files under the
 * application's QA home folder. In audit mode it loads the audit, detect and metric registries;
 * otherwise it loads only the metric registry. While init runs, this object listens to the
 * analyzer's log and passes messages to Tracer, and it stops listening afterwards.
 */
using System;

using com.borland.sapient.core;
using com.borland.sapient.core.misc;
using com.borland.sapient.util;
using Sapient = com.borland.sapient;
using Branetec.Modeling.AuditsCLI.QA.Core;

namespace Branetec.Modeling.AuditsCLI.QA.Core.Registry
{

  #region AuditsRegistry
  internal class AuditsRegistry : ILogListener
  {
    internal AuditsRegistry(bool isAudit)
    {
      m_bAudit = isAudit;
      templateManager = new Sapient.core.misc.template.SimpleTemplateFormatter();
    }

    #region Methods

    /// <summary>
    /// The analyzer is returned even when init throws. The exception is traced at ERROR level,
    /// which passes Tracer's check because MIN_LEVEL is ERROR. The finally block unregisters the
    /// listener in both cases.
    /// </summary>
    public IStaticAnalyzer LoadSapient()
    {
      IStaticAnalyzer analyzer = Factory.Analyzer;
      analyzer.Log.addLogListener(this);

      try
      {
        initAnalyzer(analyzer);
      }
      catch (Exception e)
      {
        if (Tracer.Debug && Tracer.MIN_LEVEL >= Tracer.ERROR)
        {
          Tracer.Trace(Tracer.ERROR, e);
        }
      }
      finally
      {

        analyzer.Log.removeLogListener(this);
      }

      return analyzer;
    }

    #endregion Methods

    #region Properties

    private String Root
    {
      get
      {
        return FolderGate.GetInstance().GetQAApplicationHome();
      }
    }

    #endregion Properties

    #region Members

    private void initAnalyzer(IStaticAnalyzer analyzer)
    {
      String audit, detect, metric;
      if (m_bAudit)
      {
        audit = Root + '\\' + AuditsRegistryFormat.AUDIT + '\\' + AuditsRegistryFormat.FILENAME;
        detect = Root + '\\' + AuditsRegistryFormat.DETECT + '\\' + AuditsRegistryFormat.FILENAME;
        metric = Root + '\\' + AuditsRegistryFormat.METRIC + '\\' + AuditsRegistryFormat.FILENAME;
        // Registry files and resource names are paired by position, so both arrays must keep the
        // same order.
        analyzer.init(new String[] { audit, detect, metric }, new String[] { Sapient.ResourceConstants.AUDIT_NAMES, Sapient.ResourceConstants.DETECT_NAMES, Sapient.ResourceConstants.METRIC_NAMES }, (PluginLoader[])null);
      }
      else
      {
        metric = Root + '\\' + AuditsRegistryFormat.METRIC + '\\' + AuditsRegistryFormat.FILENAME;
        analyzer.init(new String[] { metric }, new String[] { Sapient.ResourceConstants.METRIC_NAMES }, (PluginLoader[])null);
      }
    }


    #endregion Members

    #region Messaging

    public void receive(IMessage message)
    {
      // With MIN_LEVEL fixed at ERROR (1), the test 1 >= INFO (3) is false, so log messages are
      // neither formatted nor traced unless MIN_LEVEL is raised.
      if (Tracer.Debug && Tracer.MIN_LEVEL >= Tracer.INFO)
      {
        Tracer.Trace(Tracer.INFO, message.getMessage(templateManager));
      }
    }

    #endregion Messaging

    #region Attributes

    private bool m_bAudit;
    private ITemplateFormatter templateManager;

    #endregion Attributes
  }
  #endregion AuditsRegistry
}
