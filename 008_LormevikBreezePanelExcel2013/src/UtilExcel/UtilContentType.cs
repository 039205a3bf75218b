/*
 * Looks up a workbook content type property by exact name and returns its value as text. A
 * workbook counts as a Breeze document when its "Project ID" value is non-empty.
 */
using Lormevik.BreezePanel.Excel2013;
using Lormevik.BreezePanel.Shared;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;

namespace Lormevik.BreezePanel.Excel2013.UtilExcel
{
  public class UtilContentType
  {
    public static bool IsBreezeDocument( Workbook document )
    {
      string projectId = UtilContentType.GetContentTypeProperty( document, "Project ID" );
      // A missing property, a null value and an empty value all give false.
      if ( string.IsNullOrEmpty(projectId) )
        return false;
      return true;
    }

    public static string GetContentTypeProperty( Workbook document, string condName )
    {
      try
      {
        if ( document.ContentTypeProperties != null )
        {
          // The first matching name wins, and properties that throw while being read are skipped.
          foreach ( MetaProperty prop in document.ContentTypeProperties )
          {
            try
            {
              if ( prop.Name == condName )
              {
                if ( prop.Value == null )
                  return string.Empty;
                return prop.Value.ToString();
              }
            }
            catch
            {
            }
          }
        }
      }
      catch ( System.Exception e )
      {
        // Failures reading the collection are only logged, so the caller gets an empty string, the
        // same as for a missing property.
        BreezeLogHelper.Error( e );
      }

      return string.Empty;
    }
  }
}
