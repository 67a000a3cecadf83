// Stand-in for the analyzer engine's parameters (com.borland.sapient.core): the six parameter
// types that a registry file declares for an analyzer, and the registry of one analyzer's
// parameters.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace com.borland.sapient.core
{
    /// <summary>What the parameters of every type share: id, name and a copy of themselves.</summary>
    internal abstract class Parameter : IParameter
    {
        protected Parameter(string id, string name)
        {
            Id = id;
            Name = string.IsNullOrEmpty(name) ? id : name;
        }

        public string Id { get; private set; }
        public string Name { get; private set; }
        public abstract int Type { get; }

        /// <summary>A bit set of languages; a registry parameter holds for every language.</summary>
        public int supportedLanguages()
        {
            return -1;
        }

        public abstract string getStringValue();

        /// <summary>Parses the text; throws FormatException when it does not fit the type.</summary>
        public abstract void setValue(string value);

        /// <summary>A copy with its own value.</summary>
        public abstract Parameter Copy();

        protected FormatException BadValue(string value, string expected)
        {
            return new FormatException(string.Format("Parameter {0} takes {1}, not '{2}'.", Id, expected, value));
        }
    }

    internal class IntegerParameter : Parameter, IIntegerParameter
    {
        private long value;

        public IntegerParameter(string id, string name, long min, long max)
            : base(id, name)
        {
            MinValue = min;
            MaxValue = max;
            value = min;
        }

        public long MinValue { get; private set; }
        public long MaxValue { get; private set; }
        public override int Type { get { return IParameterTypes.INTEGER; } }

        public long getValue()
        {
            return value;
        }

        public void setValue(long value)
        {
            this.value = value;
        }

        public override string getStringValue()
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        public override void setValue(string value)
        {
            long parsed;
            if (!long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out parsed))
                throw BadValue(value, "an integer");
            setValue(parsed);
        }

        public override Parameter Copy()
        {
            IntegerParameter copy = new IntegerParameter(Id, Name, MinValue, MaxValue);
            copy.value = value;
            return copy;
        }
    }

    internal class BooleanParameter : Parameter, IBooleanParameter
    {
        private bool value;

        public BooleanParameter(string id, string name)
            : base(id, name)
        {
        }

        public override int Type { get { return IParameterTypes.BOOLEAN; } }

        public bool getValue()
        {
            return value;
        }

        public void setValue(bool value)
        {
            this.value = value;
        }

        public override string getStringValue()
        {
            return value ? "true" : "false";
        }

        /// <summary>Takes true or false in any case.</summary>
        public override void setValue(string value)
        {
            bool parsed;
            if (!bool.TryParse(value == null ? null : value.Trim(), out parsed))
                throw BadValue(value, "true or false");
            this.value = parsed;
        }

        public override Parameter Copy()
        {
            BooleanParameter copy = new BooleanParameter(Id, Name);
            copy.value = value;
            return copy;
        }
    }

    internal class StringParameter : Parameter, IStringParameter
    {
        private string value = string.Empty;

        public StringParameter(string id, string name)
            : base(id, name)
        {
        }

        public override int Type { get { return IParameterTypes.STRING; } }

        public string getValue()
        {
            return value;
        }

        public override string getStringValue()
        {
            return value;
        }

        public override void setValue(string value)
        {
            this.value = value ?? string.Empty;
        }

        public override Parameter Copy()
        {
            StringParameter copy = new StringParameter(Id, Name);
            copy.value = value;
            return copy;
        }
    }

    internal class RealParameter : Parameter, IRealParameter
    {
        private double value;

        public RealParameter(string id, string name, double min, double max)
            : base(id, name)
        {
            MinValue = min;
            MaxValue = max;
            value = min;
        }

        public double MinValue { get; private set; }
        public double MaxValue { get; private set; }
        public override int Type { get { return IParameterTypes.REAL; } }

        public double getValue()
        {
            return value;
        }

        public void setValue(double value)
        {
            this.value = value;
        }

        public override string getStringValue()
        {
            return value.ToString("R", CultureInfo.InvariantCulture);
        }

        /// <summary>Reads the number with a decimal point, whatever the culture.</summary>
        public override void setValue(string value)
        {
            double parsed;
            if (!double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed))
                throw BadValue(value, "a number");
            setValue(parsed);
        }

        public override Parameter Copy()
        {
            RealParameter copy = new RealParameter(Id, Name, MinValue, MaxValue);
            copy.value = value;
            return copy;
        }
    }

    internal class EnumParameter : Parameter, IEnumParameter
    {
        private string value;

        public EnumParameter(string id, string name, string[] values)
            : base(id, name)
        {
            EnumValues = values;
            value = values.Length > 0 ? values[0] : string.Empty;
        }

        public string[] EnumValues { get; private set; }
        public override int Type { get { return IParameterTypes.ENUM; } }

        public string getValue()
        {
            return value;
        }

        public override string getStringValue()
        {
            return value;
        }

        /// <summary>Takes one of EnumValues in any case and keeps it as listed.</summary>
        public override void setValue(string value)
        {
            foreach (string each in EnumValues)
            {
                if (string.Equals(each, value == null ? null : value.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    this.value = each;
                    return;
                }
            }
            throw BadValue(value, "one of " + string.Join(", ", EnumValues));
        }

        public override Parameter Copy()
        {
            EnumParameter copy = new EnumParameter(Id, Name, EnumValues);
            copy.value = value;
            return copy;
        }
    }

    /// <summary>A list of member parameters, such as the languages an analyzer supports.</summary>
    internal class ListParameter : Parameter, IListParameter
    {
        private readonly List<IParameter> members = new List<IParameter>();

        public ListParameter(string id, string name)
            : base(id, name)
        {
        }

        public override int Type { get { return IParameterTypes.LIST; } }

        /// <summary>All members; a list has no parameters to leave out.</summary>
        public IParameter[] getParameters(bool all)
        {
            return members.ToArray();
        }

        /// <summary>The member's value read as true or false (a member may have been replaced by
        /// a string parameter); defaultValue when there is no such member.</summary>
        public bool getBooleanValue(string id, bool defaultValue)
        {
            foreach (IParameter member in members)
            {
                if (member.Id == id)
                {
                    bool value;
                    return bool.TryParse(member.getStringValue(), out value) ? value : defaultValue;
                }
            }
            return defaultValue;
        }

        public void clear()
        {
            members.Clear();
        }

        public void addParameter(IParameter parameter)
        {
            members.Add(parameter);
        }

        /// <summary>The members as id=value pairs separated by semicolons.</summary>
        public override string getStringValue()
        {
            List<string> pairs = new List<string>();
            foreach (IParameter member in members)
            {
                pairs.Add(member.Id + "=" + member.getStringValue());
            }
            return string.Join(";", pairs);
        }

        /// <summary>Takes id=value pairs separated by semicolons or commas and sets each named
        /// member; an unknown member or a pair without '=' is a FormatException.</summary>
        public override void setValue(string value)
        {
            foreach (string pair in (value ?? string.Empty).Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                IParameter member = eq < 0 ? null : members.Find(m => m.Id == pair.Substring(0, eq).Trim());
                if (member == null)
                    throw BadValue(value, "id=value pairs of its members");
                member.setValue(pair.Substring(eq + 1).Trim());
            }
        }

        public override Parameter Copy()
        {
            ListParameter copy = new ListParameter(Id, Name);
            foreach (IParameter member in members)
            {
                Parameter own = member as Parameter;
                copy.members.Add(own != null ? own.Copy() : member);
            }
            return copy;
        }
    }

    /// <summary>The parameters of one analyzer, in the order of its registry entry.</summary>
    internal class ParameterRegistry : IParameterRegistry
    {
        /// <summary>The parameters every analyzer has; getParameters(false) leaves them out.</summary>
        private static readonly string[] common = { "enabled", "severity", "language" };

        private readonly List<IParameter> parameters;

        public ParameterRegistry(List<IParameter> parameters)
        {
            this.parameters = parameters;
        }

        public IParameter[] getParameters(bool all)
        {
            if (all)
                return parameters.ToArray();
            return parameters.FindAll(p => Array.IndexOf(common, p.Id) < 0).ToArray();
        }

        /// <summary>The parameter of that id and type, or null.</summary>
        public IParameter getParameter(string id, ParameterType type)
        {
            return parameters.Find(p => p.Id == id && p.Type == (int)type);
        }

        /// <summary>A registry with a copy of each parameter.</summary>
        public ParameterRegistry Copy()
        {
            List<IParameter> copies = new List<IParameter>();
            foreach (IParameter p in parameters)
            {
                Parameter own = p as Parameter;
                copies.Add(own != null ? own.Copy() : p);
            }
            return new ParameterRegistry(copies);
        }
    }
}
