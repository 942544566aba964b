/*
 * Compares two lists of IIS configuration nodes, with old_host as the source and new_host as the
 * destination, and records each source node that is missing or differs as a CmpIisItem in Items.
 * Compare walks the source nodes and collects destination nodes with the same schema path,
 * ignoring case. Among those it picks the node carrying the source's first attribute name/value
 * pair, then checks the remaining attributes by name. Path-like values are compared after
 * environment-variable expansion, and other values are compared as comma-separated sets. Callers
 * construct the object with both lists and then call Compare.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Xml.Xsl;
using ZALib;

namespace iemtlib
{
    public class CmpIIS
    {
        /// <summary>
        /// Destination side of the comparison; its nodes are searched for a match to each source
        /// node.
        /// </summary>
        private List<IIsConfigNodeData> new_host;
        private List<IIsConfigNodeData> old_host;
        /// <summary>
        /// Each call to Compare appends to this list without clearing it, so a second call adds
        /// duplicate results.
        /// </summary>
        public List<CmpIisItem> Items;


    public CmpIIS(List<IIsConfigNodeData> _new, List<IIsConfigNodeData> _old)
    {
        new_host = _new;
        old_host = _old;
        Items = new List<CmpIisItem>();
    }

    public void Compare()
    {
        foreach (IIsConfigNodeData o in old_host)
        {
            // Several destination nodes can share one schema path, so all of them are collected
            // and narrowed down below.
            List<IIsConfigNodeData> fd = new_host.FindAll(new Predicate<IIsConfigNodeData>((IIsConfigNodeData x) =>
            {
                return x.IisSchemaPath.Equals(o.IisSchemaPath, StringComparison.OrdinalIgnoreCase);
            }));
            if (fd.Count == 0)
            {
                // A source node with no attributes is not reported, even when its path is absent
                // from the destination.
                if (o.Attributes.Count != 0)
                {
                    CmpIisItem i = new CmpIisItem(StateResultConst.CompareFailed, "cmp-cfg-item");
                    i.OldNode = o;
                    i.NewNode = null;
                    i.Info = "Destination: Item not found.";
                    i.FilePath = extract_filepath_from_attrs(o.Attributes);
                    Items.Add(i);
                }
                continue;
            }
            IIsConfigNodeData destNode = null;
            bool notSync = false;
            string msg = "Destination: not equal attrs.";
            string msg2 = "";
            // With zero source attributes, notSync stays false, so a node whose path was found is
            // never reported.
            if (o.Attributes.Count > 0)
            {
                // The first attribute acts as a key: the chosen destination node must hold an
                // attribute with the same name and value, both compared ignoring case.
                IIsConfigAttribute attr = o.Attributes[0];
                IIsConfigNodeData fi = fd.Find(delegate(IIsConfigNodeData x)
                {
                    return (x.Attributes.Find(new Predicate<IIsConfigAttribute>((IIsConfigAttribute y) =>
                    {
                        return y.Name.Equals(attr.Name, StringComparison.OrdinalIgnoreCase) &&
                            y.Value.Equals(attr.Value, StringComparison.OrdinalIgnoreCase);
                    })) != null);
                });
                if (fi != null) /* Node found */
                {
                    destNode = fi;
                    // Starts at 1 because attribute 0 was already matched as the key.
                    for (int buf_attr_index = 1; buf_attr_index < o.Attributes.Count; buf_attr_index++ )
                    {
                        attr = o.Attributes[buf_attr_index];
                        // Only same-named attributes are compared, so a source attribute missing
                        // from the destination node adds nothing to the report.
                        foreach (IIsConfigAttribute a in fi.Attributes)
                        {
                             if (a.Name.Equals(attr.Name, StringComparison.OrdinalIgnoreCase))
                             {
                                 // Lowercasing here makes the later ordinal Equals, Split and
                                 // IndexOf comparisons case-insensitive.
                                 string destVal = a.Value.ToLower();
                                 string srcVal = attr.Value.ToLower();

                                 string destFile = extract_filepath_from_str(destVal);
                                 string srcFile = extract_filepath_from_str(srcVal);
                                 // The path comparison runs only when both values look like paths.
                                 // "%windir%\a.dll" and "c:\windows\a.dll" match when windir
                                 // expands to c:\windows in the current process environment.
                                 if (!String.IsNullOrEmpty(destFile) && !String.IsNullOrEmpty(srcFile))
                                 {
                                    destFile = Environment.ExpandEnvironmentVariables(destFile);
                                    srcFile = Environment.ExpandEnvironmentVariables(srcFile);
                                    if (!srcFile.Equals(destFile, StringComparison.OrdinalIgnoreCase)) /* compare files not eq. */
                                     {
                                         // msg2 gathers one "name=value" line per mismatch, using
                                         // the source's original-case value.
                                         msg2 = msg2 + attr.Name + "=" + attr.Value + " \r\n";
                                         notSync = true;
                                     }
                                }
                                else
                                {
                                    if (!srcVal.Equals(destVal))
                                    {
                                        string[] paramArr = srcVal.Split(new char[] { ',' });
                                        // Split always returns at least one element, so this
                                        // branch always runs and the else branch is never reached.
                                        // Each comma-separated piece of the source value must be
                                        // one of the destination value's pieces, so "a,b"
                                        // matches a destination of "b,a,c".
                                        if (paramArr.Length > 0) /* Если параметров несколько, то разбианем и ищем в каждом */
                                        {
                                            bool isNotFound = false;
                                            foreach(string pArr in paramArr)
                                            {
                                                // Pieces are not trimmed, so a source of "a, b"
                                                // fails against a destination of "a,b", because " b"
                                                // is not one of the destination's pieces.
                                                if (Array.IndexOf(destVal.Split(new char[] { ',' }), pArr) == -1)
                                                {
                                                    isNotFound = true;
                                                }
                                            }
                                            if (isNotFound)
                                            {
                                                msg2 = msg2 + attr.Name + "=" + attr.Value + " \r\n";
                                                notSync = true;
                                            }
                                        }
                                        else
                                        {
                                            msg2 = msg2 + attr.Name + "=" + attr.Value + " \r\n";
                                            notSync = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    
                }
                else
                {
                    // No same-path destination node carries the key attribute, so destNode stays
                    // null in the reported item.
                    msg = "Destination: Attr not found";
                    notSync = true;
                }
            }
            if (notSync && o.Attributes.Count != 0)
            {
                CmpIisItem i = new CmpIisItem(StateResultConst.CompareFailed, "cmp-cfg-item");
                i.OldNode = o;
                i.NewNode = destNode;
                i.Info = msg;
                i.FilePath = extract_filepath_from_attrs(o.Attributes);
                i.DiffTxt = msg2;
                // The existence check uses the path exactly as stored, without expanding
                // environment variables, and runs against the file system of the machine doing the
                // comparison.
                if (!String.IsNullOrEmpty(i.FilePath) && !File.Exists(i.FilePath))
                {
                    i.DiffTxt = i.DiffTxt + " \r\n File or path not found: " + i.FilePath;
                }
                Items.Add(i);
            }
        }
    }

    /// <summary>
    /// Returns the first trimmed attribute value containing both a backslash and a dot, such as
    /// "c:\inetpub\site.dll", or "" when attrs is null or no value qualifies.
    /// </summary>
    private string extract_filepath_from_attrs(List<IIsConfigAttribute> attrs)
    {
        string retVal = "";
        if (attrs != null)
        {
            foreach (IIsConfigAttribute a in attrs)
            {
                string val = a.Value.Trim();
                if ((val.IndexOf("\\") != -1) && (val.IndexOf(".") != -1))
                {
                    retVal = val;
                    break;
                }
            }
        }
        return retVal;
    }
    /// <summary>
    /// Uses the same backslash-and-dot test on a single string, so "c:\temp" without a dot yields
    /// "".
    /// </summary>
    private string extract_filepath_from_str(string v)
    {
        string retVal = "";
            string val = v.Trim();
            if ((val.IndexOf("\\") != -1) && (val.IndexOf(".") != -1))
            {
                retVal = val;
            }
        return retVal;
    }
    }

    /// <summary>
    /// One reported difference: the source node, the matched destination node if any, a summary
    /// message, the mismatched attribute lines and a path taken from the source attributes.
    /// </summary>
    public class CmpIisItem
    {
        public StateResultObject State = null;
        public IIsConfigNodeData OldNode = null;
        public IIsConfigNodeData NewNode = null;
        public string Info = "";
        public string DiffTxt = "";
        public string FilePath = "";
        /// <summary>
        /// The state is always tagged "compare-iis-cfg"; obj defaults to null when omitted.
        /// </summary>
        public CmpIisItem(StateResultConst src, string msg, string obj = null)
        {
            OldNode = NewNode = null;
            State = new StateResultObject(src, msg, obj, "compare-iis-cfg");
        }
    }
}
