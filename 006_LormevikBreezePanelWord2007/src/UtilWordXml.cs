/*
 * Lists the distinct editor identities that own permission ranges in a Word document. It loads the
 * document's WordprocessingML into an XmlDocument and reads the w:ed attribute of each w:permStart
 * element. A static namespace manager built on a shared name table maps the "w" prefix used in the
 * XPath query. Names are returned in order of first appearance.
 */
using Microsoft.Office.Interop.Word;
using Lormevik.BreezePanel.Shared;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System;
using _Document = Microsoft.Office.Interop.Word._Document;

namespace Lormevik.BreezePanel.Word2007
{
    public class UtilWordXml
    {
        private const string WordProcessingMLNamespace =
            "http://schemas.openxmlformats.org/wordprocessingml/2006/main";

        static readonly NameTable _nameTable = new NameTable();
        private static XmlNamespaceManager _xmlNamespaceManager;

        /// <summary>
        /// Creates an XmlNameSpaceManager that resolves the WordprocessingML namespace prefix used to walk thru
        /// the document's XML.
        /// </summary>
        static void CreateXmlNamespaceManager()
        {
            // Create an XmlNamespaceManager for resolving namespaces.
            _xmlNamespaceManager = new XmlNamespaceManager(_nameTable);
            _xmlNamespaceManager.AddNamespace("w", WordProcessingMLNamespace);
        }

        public static List<String> GetAllEditors(Document document)
        {
            var retVal = new List<String>();

            // The manager is rebuilt on every call, so the "w" prefix is always registered before
            // the query runs.
            CreateXmlNamespaceManager();

            try
            {
                var xmlDoc = new XmlDocument();
                // With no resolver, the load fetches no external DTDs or entities.
                xmlDoc.XmlResolver = null;

                // The XPath "//" reaches permission starts anywhere in the XML that WordOpenXML
                // returns.
                xmlDoc.LoadXml(document.WordOpenXML);
                XmlNodeList permStartNodes = xmlDoc.SelectNodes("//w:permStart", _xmlNamespaceManager);
                if (permStartNodes != null)
                {
                    foreach (XmlNode myElem in permStartNodes)
                    {
                        // A permission start that names a group through w:edGrp instead of a
                        // person through w:ed is skipped.
                        if (myElem.Attributes != null && myElem.Attributes["w:ed"] != null)
                        {
                            var editor = myElem.Attributes["w:ed"].Value;

                            if (retVal.Count(e => e == editor) == 0)
                            {
                                retVal.Add(editor);
                            }
                        }
                    }
                }

                return retVal;
            }
            catch (Exception e)
            {
                // On error, the names collected so far are returned.
                BreezeLogHelper.Error(e);
            }
            return retVal;
        }
    }
}
