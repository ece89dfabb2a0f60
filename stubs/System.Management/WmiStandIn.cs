// A stand-in for WMI (System.Management), for machines that have none. It holds only the members
// that HPSF_Resource calls, and answers their queries from the XML file that the environment
// variable WMI_DATA names, read at each Get(). Each element is an instance: its name is the WMI
// class and its attributes are the properties, as text. An element named after an association
// class wraps the instances that the association joins to the instance around it.
namespace System.Management
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Xml.Linq;

    public class ObjectQuery
    {
        public ObjectQuery(string queryString)
        {
            this.QueryString = queryString;
        }

        internal string QueryString { get; private set; }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        /// <summary>
        /// The property list after SELECT is ignored, so every attribute of a matching element can
        /// be read, whereas WMI returns only the selected properties.
        /// </summary>
        private static readonly Regex SelectQuery = new Regex(@"^\s*select\s+.+?\s+from\s+(\w+)(?:\s+where\s+(.+?))?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex AssociatorsQuery = new Regex(@"^\s*associators\s+of\s+\{(\w+)\.(\w+)='(.*)'\}\s+where\s+assocclass\s*=\s*(\w+)\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private readonly ObjectQuery query;

        public ManagementObjectSearcher(ObjectQuery query)
        {
            this.query = query;
        }

        public ManagementObjectCollection Get()
        {
            XDocument machine = XDocument.Load(Environment.GetEnvironmentVariable("WMI_DATA"));
            IEnumerable<XElement> instances;
            Match match = SelectQuery.Match(this.query.QueryString);
            if (match.Success)
            {
                Func<XElement, bool> condition = match.Groups[2].Success ? new Condition(match.Groups[2].Value).Parse() : instance => true;
                instances = machine.Descendants(match.Groups[1].Value).Where(condition);
            }
            else
            {
                match = AssociatorsQuery.Match(this.query.QueryString);
                if (!match.Success)
                {
                    throw new InvalidOperationException("Invalid query: " + this.query.QueryString);
                }
                instances = machine.Descendants(match.Groups[1].Value)
                    .Where(instance => (string)instance.Attribute(match.Groups[2].Value) == match.Groups[3].Value)
                    .Elements(match.Groups[4].Value)
                    .Elements();
            }
            return new ManagementObjectCollection(instances.Select(instance => new ManagementObject(instance)).ToList());
        }

        /// <summary>
        /// Does nothing here, whereas the real searcher releases its WMI resources.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Parses a WHERE condition: property="value" comparisons joined by and / or, with
        /// parentheses. String comparisons ignore case, as in WQL.
        /// </summary>
        private class Condition
        {
            /// <summary>
            /// Only double-quoted strings compared with = are accepted, whereas WQL also takes
            /// single-quoted strings and operators such as &lt;&gt; and LIKE.
            /// </summary>
            private static readonly Regex Token = new Regex(@"\G\s*(?:""((?:\\.|[^""\\])*)""|([()=])|(\w+))");
            private readonly List<string> tokens = new List<string>();
            private readonly List<bool> quoted = new List<bool>();
            private int position;

            internal Condition(string text)
            {
                Match match = Token.Match(text);
                int end = 0;
                for (; match.Success; match = match.NextMatch())
                {
                    this.quoted.Add(match.Groups[1].Success);
                    this.tokens.Add(match.Groups[1].Success ? Regex.Replace(match.Groups[1].Value, @"\\(.)", "$1") : match.Value.Trim());
                    end = match.Index + match.Length;
                }
                if (text.Substring(end).Trim().Length > 0)
                {
                    throw new InvalidOperationException("Invalid condition: " + text);
                }
            }

            internal Func<XElement, bool> Parse()
            {
                Func<XElement, bool> result = this.ParseOr();
                if (this.position != this.tokens.Count)
                {
                    throw new InvalidOperationException("Unexpected " + this.tokens[this.position]);
                }
                return result;
            }

            private Func<XElement, bool> ParseOr()
            {
                Func<XElement, bool> left = this.ParseAnd();
                while (this.Accept("or"))
                {
                    Func<XElement, bool> first = left, second = this.ParseAnd();
                    left = instance => first(instance) || second(instance);
                }
                return left;
            }

            private Func<XElement, bool> ParseAnd()
            {
                Func<XElement, bool> left = this.ParseComparison();
                while (this.Accept("and"))
                {
                    Func<XElement, bool> first = left, second = this.ParseComparison();
                    left = instance => first(instance) && second(instance);
                }
                return left;
            }

            private Func<XElement, bool> ParseComparison()
            {
                if (this.Accept("("))
                {
                    Func<XElement, bool> inner = this.ParseOr();
                    this.Expect(")", false);
                    return inner;
                }
                string property = this.Expect(null, false);
                this.Expect("=", false);
                string value = this.Expect(null, true);
                return instance => string.Equals((string)instance.Attribute(property), value, StringComparison.OrdinalIgnoreCase);
            }

            private bool Accept(string word)
            {
                if (this.position < this.tokens.Count && !this.quoted[this.position] && string.Equals(this.tokens[this.position], word, StringComparison.OrdinalIgnoreCase))
                {
                    this.position++;
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Takes the next token, which must be the given one, or any token quoted or not as
            /// asked when none is given.
            /// </summary>
            private string Expect(string word, bool isString)
            {
                if (this.position >= this.tokens.Count || this.quoted[this.position] != isString || (word != null && this.tokens[this.position] != word))
                {
                    throw new InvalidOperationException("Expected " + (word ?? (isString ? "a string" : "a property")));
                }
                return this.tokens[this.position++];
            }
        }
    }

    public class ManagementObjectCollection : IEnumerable<ManagementObject>, IDisposable
    {
        private readonly List<ManagementObject> objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            this.objects = objects;
        }

        public int Count
        {
            get { return this.objects.Count; }
        }

        public IEnumerator<ManagementObject> GetEnumerator()
        {
            return this.objects.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObject
    {
        private readonly XElement instance;

        internal ManagementObject(XElement instance)
        {
            this.instance = instance;
        }

        /// <summary>
        /// The property's value as text, or null where the instance has none.
        /// </summary>
        public object this[string propertyName]
        {
            // Each value comes back as a string, whereas WMI gives each property in its own CIM
            // type, such as an integer for a disk's Index.
            get { return (string)this.instance.Attribute(propertyName); }
        }
    }
}
