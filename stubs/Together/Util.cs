// Stand-in for the IDE's utilities (Borland.Together.InternalAPI.Util and .Diagnostics): an
// insertion-ordered hashtable and the global trace log.
using System;
using System.Collections;

namespace Borland.Together.InternalAPI.Util
{
    /// <summary>A Hashtable whose keys and values come back in the order the keys were added.</summary>
    public class LinkedHashtable : Hashtable
    {
        private readonly ArrayList order = new ArrayList();

        public LinkedHashtable()
        {
        }

        /// <summary>A copy of other with the same keys in the same order.</summary>
        public LinkedHashtable(LinkedHashtable other)
        {
            foreach (object key in other.Keys)
            {
                Add(key, other[key]);
            }
        }

        public override void Add(object key, object value)
        {
            base.Add(key, value);
            order.Add(key);
        }

        /// <summary>Setting an existing key keeps its place; a new key goes last.</summary>
        public override object this[object key]
        {
            get { return base[key]; }
            set
            {
                if (!ContainsKey(key))
                {
                    order.Add(key);
                }
                base[key] = value;
            }
        }

        /// <summary>The keys in insertion order.</summary>
        public override ICollection Keys
        {
            get { return ArrayList.ReadOnly(order); }
        }

        /// <summary>The values in the order of their keys.</summary>
        public override ICollection Values
        {
            get
            {
                ArrayList values = new ArrayList(order.Count);
                foreach (object key in order)
                {
                    values.Add(base[key]);
                }
                return values;
            }
        }

        /// <summary>The values in order as an array of the given element type.</summary>
        public Array ValuesToArray(Type type)
        {
            return ((ArrayList)Values).ToArray(type);
        }
    }
}

namespace Borland.Together.InternalAPI.Diagnostics
{
    /// <summary>The trace log: each entry is one line on stderr.</summary>
    public class GlobalLog
    {
        public static readonly GlobalLog Instance = new GlobalLog();

        public void Trace(int level, string category, string source, string module, string text)
        {
            Console.Error.WriteLine(text);
        }

        public void Trace(int level, string category, string source, string module, string text, string detail)
        {
            Console.Error.WriteLine(text + ": " + detail);
        }

        public void TraceException(string category, string source, Exception e)
        {
            Console.Error.WriteLine(e.Message);
        }

        public void TraceException(string category, string source, Exception e, string text)
        {
            Console.Error.WriteLine(text + ": " + e.Message);
        }
    }
}
