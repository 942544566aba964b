// Stand-in for IIS's configuration API (Microsoft.Web.Administration) that works on an applicationHost.config XML file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace Microsoft.Web.Administration
{
    // Wraps one XML element of the configuration file. Values are kept as the text IIS writes.
    public class ConfigurationElement
    {
        internal readonly XmlElement Element;
        // For a section read through a location path: the same section in the parent locations and
        // at the root, nearest first, read when the location's element lacks an attribute.
        internal readonly XmlElement[] Fallbacks;

        internal ConfigurationElement(XmlElement element, params XmlElement[] fallbacks)
        {
            Element = element;
            Fallbacks = fallbacks;
        }

        // There is no schema here, so an absent attribute reads as "" (IIS would give the schema default).
        public object this[string attributeName]
        {
            get => Read(attributeName) ?? "";
            set => Element.SetAttribute(attributeName, ToText(value));
        }

        public ConfigurationAttributeCollection Attributes => new ConfigurationAttributeCollection(this);

        public string ElementTagName => Element.Name;

        public ConfigurationElementSchema Schema => new ConfigurationElementSchema(Element.Name);

        public object GetAttributeValue(string attributeName) => this[attributeName];

        // The child element with that tag; created and attached when missing.
        public ConfigurationElement GetChildElement(string elementName) =>
            new ConfigurationElement(Configuration.Walk(Element, elementName, true));

        public ConfigurationElementCollection GetCollection() => new ConfigurationElementCollection(Element);

        public ConfigurationElementCollection GetCollection(string collectionName) =>
            GetChildElement(collectionName).GetCollection();

        // The attribute text, or null when neither the element nor its fallbacks have it.
        internal string Read(string name)
        {
            if (Element.HasAttribute(name))
                return Element.GetAttribute(name);
            foreach (XmlElement fallback in Fallbacks)
            {
                if (fallback.HasAttribute(name))
                    return fallback.GetAttribute(name);
            }
            return null;
        }

        static string ToText(object value)
        {
            switch (value)
            {
                case null: return "";
                case bool b: return b ? "true" : "false";
                case Enum e: return e.ToString();
                case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
                default: return value.ToString();
            }
        }
    }

    public class ConfigurationSection : ConfigurationElement
    {
        internal ConfigurationSection(XmlElement element, params XmlElement[] fallbacks) : base(element, fallbacks) { }
    }

    public sealed class ConfigurationAttributeCollection : IEnumerable<ConfigurationAttribute>
    {
        readonly ConfigurationElement owner;

        internal ConfigurationAttributeCollection(ConfigurationElement owner) => this.owner = owner;

        public int Count => owner.Element.Attributes.Count;

        public ConfigurationAttribute this[int index] => new ConfigurationAttribute(owner, owner.Element.Attributes[index].Name);

        // Always returns an attribute object, even when the XML lacks it; setting Value creates it.
        public ConfigurationAttribute this[string name] => new ConfigurationAttribute(owner, name);

        public IEnumerator<ConfigurationAttribute> GetEnumerator()
        {
            List<ConfigurationAttribute> list = new List<ConfigurationAttribute>();
            foreach (XmlAttribute a in owner.Element.Attributes)
                list.Add(new ConfigurationAttribute(owner, a.Name));
            return list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class ConfigurationAttribute
    {
        readonly ConfigurationElement owner;

        internal ConfigurationAttribute(ConfigurationElement owner, string name)
        {
            this.owner = owner;
            Name = name;
        }

        public string Name { get; }

        // The attribute text, or null when the XML does not have the attribute. IIS gives enum
        // attributes as numbers: the FTP authorization rule's accessType (Allow, Deny) and
        // permissions flags (Read, Write), which callers read as numbers, are given so here.
        public object Value
        {
            get
            {
                string text = owner.Read(Name);
                if (text == null || !EnumValues.TryGetValue(Name, out string[] names))
                    return text;
                int value = 0;
                foreach (string part in text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    int index = Array.FindIndex(names, n => n.Equals(part.Trim(), StringComparison.OrdinalIgnoreCase));
                    if (index < 0)
                        return text;
                    value |= Name == "permissions" ? 1 << index : index;
                }
                return value;
            }
            set => owner[Name] = value;
        }

        static readonly Dictionary<string, string[]> EnumValues = new Dictionary<string, string[]>
        {
            ["accessType"] = new[] { "Allow", "Deny" },
            ["permissions"] = new[] { "Read", "Write" }
        };

        public ConfigurationAttributeSchema Schema => new ConfigurationAttributeSchema();
    }

    public sealed class ConfigurationAttributeSchema
    {
        internal ConfigurationAttributeSchema() { }

        // No schema is available here to tell an attribute's type, so every attribute is "string".
        public string Type => "string";
    }

    public sealed class ConfigurationElementSchema
    {
        internal ConfigurationElementSchema(string name) => Name = name;

        // The element's tag name.
        public string Name { get; }
    }
}
