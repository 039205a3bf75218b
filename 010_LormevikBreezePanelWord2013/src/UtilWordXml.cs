/*
 * Lists the distinct editors holding range permissions in a Word document by parsing its flat
 * Office Open XML and reading the ed attribute of each w:permStart element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Word;
using Lormevik.BreezePanel.Shared;
using System.Xml;

namespace Lormevik.BreezePanel.Word2013
{
    public class UtilWordXml
    {
        private const string WordProcessingMLNamespace = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";

        private static XmlNamespaceManager _xmlNamespaceManager;

        private static void CreateXmlNamespaceManager()
        {
            _xmlNamespaceManager = new XmlNamespaceManager(_nameTable);
            _xmlNamespaceManager.AddNamespace("w", WordProcessingMLNamespace);
        }

        /// <summary>
        /// Returns editors in the order first seen. Any parse or lookup error is logged, and the
        /// editors gathered so far are returned, possibly none.
        /// </summary>
        public static List<string> GetAllEditors(Document document)
        {
            var editors = new List<string>();

            // A fresh namespace manager is built on the shared name table for each call, so the
            // "w" prefix resolves in the XPath query.
            CreateXmlNamespaceManager();

            try
            {
                var xmlDocument = new XmlDocument();

                xmlDocument.LoadXml(document.WordOpenXML);

                XmlNodeList nodes = xmlDocument.SelectNodes("//w:permStart", _xmlNamespaceManager);

                if (nodes != null)
                {
                    foreach (XmlNode node in nodes)
                    {
                        if (node.Attributes != null && node.Attributes["w:ed"] != null)
                        {
                            string editor = node.Attributes["w:ed"].Value;

                            // Duplicates are skipped: two ranges for the same editor give one
                            // entry.
                            if (editors.Count(_ => _ == editor) == 0)
                            {
                                editors.Add(editor);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                BreezeLogHelper.Error(ex);
            }

            return editors;
        }

        private static NameTable _nameTable = new NameTable();
    }
}
