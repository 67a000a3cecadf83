// Stand-in for the IDE's utilities (Borland.Together.InternalAPI.Util and .Diagnostics): an
// insertion-ordered hashtable and the global trace log.
using System;
using System.Collections;

namespace Borland.Together.InternalAPI.Util
{
    public class LinkedHashtable : Hashtable
    {
        public LinkedHashtable()
        {
        }

        public LinkedHashtable(LinkedHashtable other)
        {
        }

        public Array ValuesToArray(Type type)
        {
            throw new NotImplementedException();
        }
    }
}

namespace Borland.Together.InternalAPI.Diagnostics
{
    public class GlobalLog
    {
        public static readonly GlobalLog Instance = new GlobalLog();

        public void Trace(int level, string category, string source, string module, string text)
        {
        }

        public void Trace(int level, string category, string source, string module, string text, string detail)
        {
        }

        public void TraceException(string category, string source, Exception e)
        {
        }

        public void TraceException(string category, string source, Exception e, string text)
        {
        }
    }
}
