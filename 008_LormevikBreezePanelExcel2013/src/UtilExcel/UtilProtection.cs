using Lormevik.BreezePanel.Excel2013;
using Lormevik.BreezePanel.Shared;
using Lormevik.BreezePanel.Shared.Constants;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools.Excel.Extensions;

namespace Lormevik.BreezePanel.Excel2013.UtilExcel
{
  public static class UtilProtection
  {
    public static void ProtectDocument( bool requireSave )
    {
      UtilProtection.ProtectDocument( Globals.ThisAddIn.Application.ActiveWorkbook, requireSave );
    }

    public static void ProtectDocument( Workbook document, bool requireSave )
    {
      try
      {
        object Password = Passwords.DocumentProtectionPassword;
        object schema = true;
        object UserInterface = true;

        // Protection is applied only to workbooks that are not protected yet; others are left
        // unchanged.
        if ( !document.ProtectStructure )
        {
          // Protects structure and windows with the shared password. With UserInterface set,
          // macros can still change the workbook.
          document.Protect( Password, schema, UserInterface );
          if ( requireSave )
            Globals.ThisAddIn.SaveRequired = true;
        }
      }
      catch ( System.Exception e )
      {
        BreezeLogHelper.Error( e );
      }
    }

    public static void UnProtectDocument()
    {
      try
      {
        // Unprotects only protected workbooks, always marking a save as required; errors
        // are logged, not rethrown.
        if ( Globals.ThisAddIn.Application.ActiveWorkbook.ProtectStructure )
        {
          object Password = Passwords.DocumentProtectionPassword;
          Globals.ThisAddIn.Application.ActiveWorkbook.Unprotect( Password );
          Globals.ThisAddIn.SaveRequired = true;
        }
      }
      catch ( System.Exception e )
      {
        BreezeLogHelper.Error( e );
      }
    }

    /// <summary>
    /// As in the other Excel add-ins: any failure reading the workbook asks the user to enable editing.
    /// </summary>
    public static bool IsDocumentProtected()
    {
      try
      {
        if ( Globals.ThisAddIn.Application.ActiveWorkbook.GetVstoObject().ProtectStructure )
          return true;
      }
      catch ( System.Exception )
      {
        throw new System.Exception( "Please enable editing on the current document in order to use this functionality" );
      }

      return false;
    }
  }
}
