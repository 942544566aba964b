// Stand-in for IIS's configuration API (Microsoft.Web.Administration) that works on an applicationHost.config XML file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml;

namespace Microsoft.Web.Administration
{
    // A collection is the parent XML element; its items are the child elements with the item tag
    // (every child element when the parent's tag has no known item tag).
    public abstract class ConfigurationElementCollectionBase<T> : ConfigurationElement, IEnumerable<T> where T : ConfigurationElement
    {
        internal ConfigurationElementCollectionBase(XmlElement element) : base(element) { }

        internal abstract T Wrap(XmlElement element);

        string ItemTag
        {
            get
            {
                switch (Element.Name)
                {
                    case "sites": return "site";
                    case "site": return "application";
                    case "application": return "virtualDirectory";
                    case "applicationPools": return "add";
                    case "bindings": return "binding";
                    default: return null;
                }
            }
        }

        List<XmlElement> Items()
        {
            string tag = ItemTag;
            List<XmlElement> items = new List<XmlElement>();
            foreach (XmlNode node in Element.ChildNodes)
            {
                if (node is XmlElement e && (tag == null || e.Name == tag))
                    items.Add(e);
            }
            return items;
        }

        public int Count => Items().Count;

        public T this[int index] => Wrap(Items()[index]);

        public T Add(T element) => AddAt(Count, element);

        // The attribute IIS keeps unique among the items of the collections callers fill.
        string KeyName
        {
            get
            {
                switch (ItemTag)
                {
                    case "site":
                    case "add" when Element.Name == "applicationPools":
                        return "name";
                    case "application":
                    case "virtualDirectory":
                        return "path";
                    default: return null;
                }
            }
        }

        // Inserts before the item at index; an index past the end goes after the last item. Like
        // IIS, refuses an item whose key another item already has.
        public T AddAt(int index, T element)
        {
            string key = KeyName;
            if (key != null && element.Element.HasAttribute(key) && Find(key, element.Element.GetAttribute(key)) != null)
                throw new COMException("Cannot add duplicate collection entry of type '" + element.Element.Name
                    + "' with unique key attribute '" + key + "' set to '" + element.Element.GetAttribute(key) + "'");
            List<XmlElement> items = Items();
            if (index < items.Count)
                Element.InsertBefore(element.Element, items[index]);
            else if (items.Count > 0)
                Element.InsertAfter(element.Element, items[items.Count - 1]);
            else
                Element.AppendChild(element.Element);
            return element;
        }

        // A detached element; Add or AddAt attaches it. No tag means the item tag, else "add".
        public T CreateElement(string elementTagName) =>
            Wrap(Element.OwnerDocument.CreateElement(string.IsNullOrEmpty(elementTagName) ? ItemTag ?? "add" : elementTagName));

        public IEnumerator<T> GetEnumerator()
        {
            foreach (XmlElement e in Items())
                yield return Wrap(e);
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        // The first item whose attribute equals value (ignoring case), or null.
        internal T Find(string attributeName, string value)
        {
            foreach (T item in this)
            {
                if (string.Equals((string)item[attributeName], value, StringComparison.OrdinalIgnoreCase))
                    return item;
            }
            return null;
        }
    }

    public sealed class ConfigurationElementCollection : ConfigurationElementCollectionBase<ConfigurationElement>
    {
        internal ConfigurationElementCollection(XmlElement element) : base(element) { }

        internal override ConfigurationElement Wrap(XmlElement element) => new ConfigurationElement(element);
    }
}
