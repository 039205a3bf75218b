/*
 * Reads content-type metadata from a Word document; a document counts as a Breeze document when
 * its "Project ID" property has a non-empty value.
 */
using System;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using Lormevik.BreezePanel.Shared;

namespace Lormevik.BreezePanel.Word2007.UtilWord
{
  public class UtilContentType
  {
    public static bool IsBreezeDocument(Document document)
    {
      string projectId = GetContentTypeProperty(document, "Project ID");
      if (string.IsNullOrEmpty(projectId))
        return false;

      return true;
    }

    public static string GetContentTypeProperty(Document document, string condName)
    {
      try
      {
        if (((_Document)document).ContentTypeProperties != null)
        {
          MetaProperties metaProperties = ((_Document)document).ContentTypeProperties;

          // Returns the first property whose name matches exactly; a property that throws while
          // being read is skipped, and a null value or no match gives an empty string.
          foreach (MetaProperty property in metaProperties)
          {
            try
            {
              if (property.Name == condName)
              {
                if (property.Value == null) return string.Empty;

                return property.Value.ToString();
              }
            }
            catch
            {
            }
          }
        }

      }
      catch (Exception ex)
      {
        BreezeLogHelper.Error(ex);
      }

      return string.Empty;
    }
  }
}
