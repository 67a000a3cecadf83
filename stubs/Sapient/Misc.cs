// Stand-in for the analyzer engine's helpers (com.borland.sapient.core.misc): messages, message
// formatting, the settings file reader and the parameter factory.
using System.IO;
using com.borland.sapient.core;

namespace com.borland.sapient.core.misc
{
    public interface ITemplateFormatter
    {
        string format(string template);
    }

    /// <summary>A plain log message with a severity.</summary>
    public class Message : IMessage
    {
        private readonly string text;

        public Message(int severity, string text)
        {
            Severity = severity;
            this.text = text;
        }

        public int Severity { get; private set; }

        public string getMessage(ITemplateFormatter formatter)
        {
            return formatter == null ? text : formatter.format(text);
        }
    }
}

namespace com.borland.sapient.core.misc.template
{
    /// <summary>Formats a message template as it is.</summary>
    public class SimpleTemplateFormatter : ITemplateFormatter
    {
        public string format(string template)
        {
            return template;
        }
    }
}
