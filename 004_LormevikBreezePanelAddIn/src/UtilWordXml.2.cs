using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Microsoft.Office.Interop.Word;
using Lormevik.BreezePanel.Shared;
using _Document = Microsoft.Office.Interop.Word._Document;
using File = System.IO.File;
using Office = Microsoft.Office.Core;

namespace Lormevik.BreezePanel.AddIn
{
    /// <summary>
    /// This class provides utility methods to get information from the Word OpenXml format.
    /// </summary>
    public class UtilWordXml
    {
        private const string WordProcessingMLNamespace = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
        private static NameTable _nameTable = new NameTable();
        /// <summary>
        /// The manager is rebuilt on each GetAllEditors call over the shared name table.
        /// </summary>
        private static XmlNamespaceManager _xmlNamespaceManager;

        private static void CreateXmlNamespaceManager()
        {
            _xmlNamespaceManager = new XmlNamespaceManager(_nameTable);
            _xmlNamespaceManager.AddNamespace("w", WordProcessingMLNamespace);
        }

        /// <summary>
        /// Returns each distinct w:ed value found on permStart elements of the document's
        /// WordprocessingML, in first-seen order. On error the failure is logged and the list
        /// gathered so far, possibly empty, is returned.
        /// </summary>
        public static List<string> GetAllEditors(Microsoft.Office.Interop.Word.Document document)
        {
            var allEditors = new List<string>();
            CreateXmlNamespaceManager();
            try
            {
                var doc = new XmlDocument();
                // No resolver, so no external resources are fetched while loading.
                doc.XmlResolver = null;
                doc.LoadXml(document.WordOpenXML);

                XmlNodeList nodeList = doc.SelectNodes("//w:permStart", _xmlNamespaceManager);
                if (nodeList != null)
                {
                    foreach (XmlNode node in nodeList)
                    {
                        // Only ranges with a w:ed attribute count. Ranges granted to a group
                        // through w:edGrp have none and are skipped.
                        if (node.Attributes != null && node.Attributes["w:ed"] != null)
                        {
                            var editor = node.Attributes["w:ed"].Value;
                            if (allEditors.Count(e => e == editor) == 0)
                            {
                                allEditors.Add(editor);
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                BreezeLogHelper.Error(ex);
            }
            return allEditors;
        }
    }
}
