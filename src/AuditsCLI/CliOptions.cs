/*
 * Parses command-line arguments against a template string into a map from option name to every
 * value given. The constructor builds one handler per template entry plus a final catch-all. parse
 * walks the arguments and lets the first matching handler consume one or two of them. The result
 * is recorded under the option name, under ERROR for unknown dash arguments, or under the empty
 * name for positional ones. The indexer, getValue and getValues read that map, and parse must run
 * before any of them.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;


namespace Branetec.Modeling.AuditsCLI
{
    public class CliOptions
    {
        /// <summary>
        /// Key under which arguments that begin with '-' but match no template are collected.
        /// </summary>
        public const string ERROR = "-error-";

        string[] argv;
        /// <summary>
        /// Stays null until parse runs, so every lookup has to come after parse.
        /// </summary>
        Dictionary<string, string[]> parsed = null;
        List<OptionHandler> optionHandlers = new List<OptionHandler>();

        public CliOptions(string[] argv, string templates)
        {
            this.argv = argv;

            // statically configure option handlers
            string[] configuredOptions = templates.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            OptionHandler handler;
            foreach (string configOption in configuredOptions)
            {
                try
                {
                    // Types s, i and b are known; an unknown letter, or an entry without ':'
                    // (which throws on tokens[1]), adds no handler.
                    string[] tokens = configOption.Split(new char[] { ':' });
                    handler = null;

                    switch (tokens[1])
                    {
                        case "s": handler = new StringOH(tokens[0]); break;
                        case "i": handler = new IntegerOH(tokens[0]); break;
                        case "b": handler = new BooleanOH(tokens[0]); break;
                        default:
                            break;
                    }
                    if (handler != null)
                        optionHandlers.Add(handler);
                }
                catch { }
            }

            // this pseudo-handler takes whatever no other handler matched, as a fall back at the end
            optionHandlers.Add(new TerminalHandler());
        }

        // to be called once
        public bool parse()
        {
            // A second call returns at once and keeps the first result; the method always returns
            // true.
            if (parsed != null)
                return true;

            parsed = new Dictionary<string, string[]>();
            for (int i = 0; i < argv.Length; )              // 'i' is incremented by handler
            {
                // At the last argument the look-ahead is an empty string, not null.
                string nextArgument = (i + 1 < argv.Length) ? argv[i + 1] : string.Empty;
                int retval;
                // Handlers are tried in template order and the first to consume anything wins;
                // TerminalHandler always consumes one, so the loop always advances.
                foreach (OptionHandler h in optionHandlers)
                {
                    retval = h.handle(argv[i], nextArgument);
                    if (retval > 0)
                    {
                        // A null result comes only from TerminalHandler rejecting an unmatched '-'
                        // argument, which is filed under ERROR with its original text.
                        if (h.Result != null)
                        {
                            appendParsed(h.OptionName, h.Result);
                        }
                        else
                        {
                            appendParsed(ERROR, argv[i]);
                        }
                        i += retval;
                        break;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Repeats accumulate in argument order: -DX -DY yields ["X", "Y"].
        /// </summary>
        private void appendParsed(string optionName, string value)
        {
            if (!parsed.ContainsKey(optionName))
            {
                parsed[optionName] = new string[] { value };
            }
            else
            {
                string[] t = parsed[optionName];
                Array.Resize(ref t, t.Length + 1);
                t[t.Length - 1] = value;
                parsed[optionName] = t;
            }
        }

        public string[] this[String key]
        {
            get
            {
                // Unknown keys give an empty array, so callers test Length instead of null.
                if (parsed.ContainsKey(key))
                {
                    return parsed[key];
                }
                else
                {
                    return new string[] { };
                }
            }
        }

        public string getValue(string key)
        {
            string[] t = this[key];
            if (t.Length > 0)
            {
                // Leading '=' characters are stripped, so -A=x, stored as "=x", reads as "x"; when
                // the key is absent, null is returned.
                return t[0].TrimStart("=".ToCharArray());
            }
            return null;
        }

        public string[] getValues(string key)
        {
            string[] t = this[key];
            string[] values = new string[t.Length];
            int i = 0;
            // Each value loses its leading '=' characters, as in getValue; an absent key yields an
            // empty array.
            foreach (string s in t)
            {
                values[i++] = s.TrimStart("=".ToCharArray());
            }
            return values;
        }

        static private string prefix(string s)
        {
            // A leading '$' is escaped so the name is matched literally in the regex pattern.
            if (s.Length > 0 && s[0] == '$')
                return (@"\" + s);
            return s;
        }

        abstract private class OptionHandler
        {
            readonly string oname;
            /// <summary>
            /// Overwritten by each successful handle; parse reads it only after a match.
            /// </summary>
            string result;
            string pattern;

            public OptionHandler(string optionName)
            {
                oname = optionName;
            }

            public string OptionName
            {
                get
                {
                    return oname;
                }
            }

            public string Result
            {
                get
                {
                    return result;
                }
                protected set
                {
                    result = value;
                }
            }

            public virtual int handle(string arg, string arg2)
            {
                int retval = 0;
                // The pattern is built on first use and cached. One-letter names take an attached
                // value, so -oout.xml gives out.xml; longer names match --name alone or
                // --name=value, and an absent value becomes an empty string.
                if (pattern == null)
                {
                    int nameLength = oname.Length;
                    if (nameLength == 1)
                        pattern = string.Format("^-{0}(?<val>.*)", prefix(OptionName));
                    else
                        pattern = string.Format("^--{0}($|=(?<val>.*))", prefix(OptionName));
                }

                Match m = Regex.Match(arg, pattern);
                if (m.Success)
                {
                    Result = m.Result("${val}");
                    retval = 1;
                }
                return retval;
            }
        }

        private class StringOH : OptionHandler
        {
            public StringOH(string on) : base(on) { }

            public override int handle(string arg, string arg2)
            {
                int retval = base.handle(arg, arg2);
                // An empty attached value of a matched option falls back to the next argument when
                // it does not start with '-', consuming two arguments.
                if (retval > 0 && Result == string.Empty && arg2 != null && !arg2.StartsWith("-"))
                {
                    // Example: for -o out.xml, the bare -o matches with an empty value, so out.xml
                    // becomes the result and two arguments are consumed; a trailing -o takes the
                    // empty look-ahead as its value.
                    Result = arg2;
                    retval++;
                }
                return retval;
            }
        }

        private class IntegerOH : OptionHandler
        {
            public IntegerOH(string on) : base(on) { }

            public override int handle(string arg, string arg2)
            {
                // No numeric check is made; the value stays a string like any other.
                return base.handle(arg, arg2);
            }
        }

        private class BooleanOH : OptionHandler
        {
            public BooleanOH(string on) : base(on) { }

            public override int handle(string arg, string arg2)
            {
                // The flag's presence is what callers test; any attached text is stored as its
                // value.
                return base.handle(arg, arg2);
            }
        }

        private class TerminalHandler : OptionHandler
        {
            public TerminalHandler() : base(string.Empty) { }

            public override int handle(string arg, string arg2)
            {
                // Returns 1 for every argument, so the parse loop never stalls; non-dash arguments
                // become positional values under the empty name, and dash ones get a null result.
                Result = arg.StartsWith("-") ? null : arg;
                return 1;
            }
        }
    }
}
