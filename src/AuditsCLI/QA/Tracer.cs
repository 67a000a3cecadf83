/*
 * Sends QA diagnostics to the global log under the "QA" category, filtered by severity. Lower
 * numbers are more severe, and a message passes only when its severity is at most MIN_LEVEL. Since
 * MIN_LEVEL returns ERROR, ERROR (1) passes while WARNING (2), INFO (3) and DEBUG (4) are dropped.
 */
using System;


using Borland.Together.InternalAPI.Diagnostics;

using com.borland.sapient.util;

namespace Branetec.Modeling.AuditsCLI.QA
{
    public class Tracer
    {
        public static int ERROR = 1, WARNING = 2, INFO = 3, DEBUG = 4;

        public static void Trace(int severity, string text)
        {
            if (Tracer.Debug)
            {
                if (severity <= Tracer.MIN_LEVEL)
                {
                    GlobalLog.Instance.Trace(0, "QA", "QA", "QA", text);
                }
            }
        }

        public static void Trace(int severity, string text, string detail)
        {
            if (Tracer.Debug)
            {
                if (severity <= Tracer.MIN_LEVEL)
                {
                    GlobalLog.Instance.Trace(0, "QA", "QA", "QA", text, detail);
                }
            }
        }

        /// <summary>
        /// Always true, so the MIN_LEVEL check is the only filter.
        /// </summary>
        public static bool Debug
        {
            get
            {
                return true;
            }
        }

        public static int MIN_LEVEL
        {
            get
            {
                return ERROR;
            }
        }
        
        /// <summary>
        /// Runs before Tracer is first used and turns off ErrorLog's debug flag.
        /// </summary>
        static Tracer()
        {
          ErrorLog.debug = false;
        }

        public static void Trace(int severity, Exception e)
        {
            if (Tracer.Debug)
            {
              if (severity <= Tracer.MIN_LEVEL)
              {
                  GlobalLog.Instance.TraceException("QA", "QA", e);
              }
            }
        }

        public static void Trace(int severity, string text, Exception e)
        {
            if (Tracer.Debug)
            {
              if (severity <= Tracer.MIN_LEVEL)
              {
                  GlobalLog.Instance.TraceException("QA", "QA", e, text);
              }
            }
        }
    }
}
