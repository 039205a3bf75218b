/*
 * Hosts a browser inside an Excel task pane, signs the user in to a Breeze server page and exposes
 * public methods that the page's script can call back into. LoadWeb either posts encoded values to
 * the Breeze Login page or, for a named provider, picks a trust or Home URL from the browser's
 * cookies. The Navigated, DocumentCompleted and NavigateError handlers then redirect welcome,
 * login and sign-out pages and show the browser again. Because LoadWeb sets ObjectForScripting to
 * this instance, the page can reach the other public methods, which forward to Globals.ThisAddIn,
 * Objects.Allocations and the util classes or call named page functions with InvokeScript. Login
 * results come back through the three events.
 */
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using Lormevik.Breeze.Encrypt;
using Lormevik.BreezePanel.Shared;
using WebBrowserNavigateErrorEventHandler = Lormevik.BreezePanel.Excel2010.WebBrowserNavigateErrorEventHandler;
using WebBrowserNavigateErrorEventArgs = Lormevik.BreezePanel.Excel2010.WebBrowserNavigateErrorEventArgs;
using Lormevik.BreezePanel.Excel2013.UtilExcel;
using Lormevik.BreezePanel.Excel2013.Properties;
using System;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Threading;
using System.Web;
using System.Windows;
using System.Windows.Forms;

namespace Lormevik.BreezePanel.Excel2013
{
  [PermissionSetAttribute(SecurityAction.Demand, Name = "FullTrust")]
  [System.Runtime.InteropServices.ComVisibleAttribute(true)]
  public partial class WebControl : System.Windows.Forms.UserControl
  {
    /// <summary>
    /// Signatures for the three events the page raises through the On... methods; each carries one
    /// string from script.
    /// </summary>
    public delegate void LoginSuccessEventHandler(string isNtlm);
    public delegate void LoginFailedEventHandler(string message);
    public delegate void DisplayTrustedProvidersEventHandler(string providers);

    /// <summary>
    /// Backing fields for the custom event accessors below; the On... methods invoke these fields
    /// directly.
    /// </summary>
    LoginSuccessEventHandler loginSuccessEventHandler;
    LoginFailedEventHandler loginFailedEventHandler;
    DisplayTrustedProvidersEventHandler displayTrustedProvidersEventHandler;

    /// <summary>
    /// Navigated and NavigateError are wired once here, while DocumentCompleted is wired later by
    /// LoadWeb, so pages loaded before LoadWeb get no Focusing hookup or sign-out handling.
    /// </summary>
    public WebControl()
    {
      InitializeComponent();
      this.BetterWebBrowserControl.Navigated += new WebBrowserNavigatedEventHandler(BetterWebBrowserControl_Navigated);
      this.BetterWebBrowserControl.NavigateError += new WebBrowserNavigateErrorEventHandler(BetterWebBrowserControl_NavigateError);
    }

    /// <summary>
    /// Makes this control the active control of its container whenever the hosted document is
    /// focusing; DocumentCompleted attaches it to each new document.
    /// </summary>
    private void Document_Focusing(object sender, System.Windows.Forms.HtmlElementEventArgs e)
    {
      this.GetContainerControl().ActivateControl(this);
    }

    #region Events

    /// <summary>
    /// Adds and removes handlers without a lock: each pass builds a new delegate from the value
    /// last read and publishes it with CompareExchange, which writes only if the field still holds
    /// that value. If another thread changed the field in between, CompareExchange returns the
    /// newer delegate, it differs from check, and the loop retries from it, so a concurrent
    /// subscription is not lost.
    /// </summary>
    public event LoginSuccessEventHandler LoginSuccess
    {
      add
      {
        LoginSuccessEventHandler handler = loginSuccessEventHandler;
        LoginSuccessEventHandler check;
        do
        {
          check = handler;
          LoginSuccessEventHandler add = (LoginSuccessEventHandler)System.Delegate.Combine(check, value);
          handler = System.Threading.Interlocked.CompareExchange(ref loginSuccessEventHandler, add, check);
        } while (handler != check);
      }
      // Same retry loop using Delegate.Remove; removing a handler that is not subscribed writes
      // back the same delegate and ends after one pass.
      remove
      {
        LoginSuccessEventHandler handler = loginSuccessEventHandler;
        LoginSuccessEventHandler check;
        do
        {
          check = handler;
          LoginSuccessEventHandler add = (LoginSuccessEventHandler)System.Delegate.Remove(check, value);
          handler = System.Threading.Interlocked.CompareExchange(ref loginSuccessEventHandler, add, check);
        } while (handler != check);
      }
    }

    /// <summary>
    /// Same lock-free add and remove pattern as LoginSuccess, on the failure handler field.
    /// </summary>
    public event LoginFailedEventHandler LoginFailed
    {
      add
      {
        LoginFailedEventHandler handler = loginFailedEventHandler;
        LoginFailedEventHandler check;
        do
        {
          check = handler;
          LoginFailedEventHandler add = (LoginFailedEventHandler)System.Delegate.Combine(check, value);
          handler = System.Threading.Interlocked.CompareExchange(ref loginFailedEventHandler, add, check);
        } while (handler != check);
      }
      remove
      {
        LoginFailedEventHandler handler = loginFailedEventHandler;
        LoginFailedEventHandler check;
        do
        {
          check = handler;
          LoginFailedEventHandler add = (LoginFailedEventHandler)System.Delegate.Remove(check, value);
          handler = System.Threading.Interlocked.CompareExchange(ref loginFailedEventHandler, add, check);
        } while (handler != check);
      }
    }

    /// <summary>
    /// Same pattern again for the provider-list event.
    /// </summary>
    public event DisplayTrustedProvidersEventHandler DisplayTrustedProviders
    {
      add
      {
        DisplayTrustedProvidersEventHandler handler = displayTrustedProvidersEventHandler;
        DisplayTrustedProvidersEventHandler check;
        do
        {
          check = handler;
          DisplayTrustedProvidersEventHandler add = (DisplayTrustedProvidersEventHandler)System.Delegate.Combine(check, value);
          handler = System.Threading.Interlocked.CompareExchange(ref displayTrustedProvidersEventHandler, add, check);
        } while (handler != check);
      }
      remove
      {
        DisplayTrustedProvidersEventHandler handler = displayTrustedProvidersEventHandler;
        DisplayTrustedProvidersEventHandler check;
        do
        {
          check = handler;
          DisplayTrustedProvidersEventHandler add = (DisplayTrustedProvidersEventHandler)System.Delegate.Remove(check, value);
          handler = System.Threading.Interlocked.CompareExchange(ref displayTrustedProvidersEventHandler, add, check);
        } while (handler != check);
      }
    }
    #endregion

    #region Load Web

    /// <summary>
    /// With no provider name or the name forms in any case, it posts all seven values as a form to
    /// the Breeze Login page. Otherwise it hides the browser and navigates by GET to a URL chosen
    /// from the existing cookies. Either way it then wires DocumentCompleted and exposes this
    /// object to page script. Any exception is shown in a message box instead of propagating.
    /// </summary>
    public void LoadWeb(
      string serverUrl,
      string username,
      string password,
      string addInVersion,
      string trustedProviderName,
      string serviceTokenUrl,
      string relyingParty)
    {
      try
      {
        string spLoginUrl = serverUrl + "/_layouts/Lormevik.BreezePanel/Login.aspx";

        // Each value goes through EncryptionManager.EncryptSHA512 and is then URL-encoded, so any
        // &, = or + in the result cannot be read as a separator in the form body.
        var encSpUrl = HttpUtility.UrlEncode(EncryptionManager.EncryptSHA512(serverUrl));
        var encUsername = HttpUtility.UrlEncode(EncryptionManager.EncryptSHA512(username));
        var encPassword = HttpUtility.UrlEncode(EncryptionManager.EncryptSHA512(password));
        var encVersion = HttpUtility.UrlEncode(EncryptionManager.EncryptSHA512(addInVersion));

        var encTrustedProviderName = HttpUtility.UrlEncode(EncryptionManager.EncryptSHA512(trustedProviderName));
        var encServiceTokenUrl = HttpUtility.UrlEncode(EncryptionManager.EncryptSHA512(serviceTokenUrl));
        var encRelyingParty = HttpUtility.UrlEncode(EncryptionManager.EncryptSHA512(relyingParty));

        // Builds an application/x-www-form-urlencoded body of seven name=value pairs, which is
        // posted as UTF-8 bytes below.
        string formData = "Server" + "=" + encSpUrl +
          "&" + "Username" + "=" + encUsername +
          "&" + "Password" + "=" + encPassword +
          "&" + "Version" + "=" + encVersion +
          "&" + "ProviderName" + "=" + encTrustedProviderName +
          "&" + "ServiceTokenUrl" + "=" + encServiceTokenUrl +
          "&" + "RelyingParty" + "=" + encRelyingParty;

        // A null name is caught by IsNullOrEmpty before ToLower runs; ToLower lets Forms or FORMS
        // take the posting path too.
        if (string.IsNullOrEmpty(trustedProviderName) ||
          trustedProviderName.ToLower() == "forms")
          BetterWebBrowserControl.Navigate(spLoginUrl, null, System.Text.Encoding.UTF8.GetBytes(formData), "Content-Type: application/x-www-form-urlencoded\r\n");
        else
        {
          string url = string.Empty;

          // The browser stays hidden until Navigated, DocumentCompleted or NavigateError sets
          // Visible back to true, so intermediate redirect pages are not shown.
          BetterWebBrowserControl.Visible = false;

          // With no document or no cookie yet, there is no session to reuse, so the user goes to
          // the provider's trust page with a ReturnUrl that lands on Home.aspx.
          if (BetterWebBrowserControl.Document == null ||
            BetterWebBrowserControl.Document.Cookie == null)
            url = string.Format("{0}/_trust/default.aspx?trust={1}&ReturnUrl=/_layouts/Authenticate.aspx?source={2}",
                             serverUrl,
                             trustedProviderName,
                             serverUrl + "/_layouts/Lormevik.BreezePanel/Home.aspx?firstLanding=yes");
          else
          {
            // Document.Cookie is one string of name=value pairs separated by ';', so entries after
            // the first keep a leading space; the Contains tests below still match them.
            string cookie = BetterWebBrowserControl.Document.Cookie;
            string[] cookies = cookie.Split(';');
            // With no FedAuth entry, the trust URL is used again.
            string identityToken = cookies.FirstOrDefault(x => x.Contains("FedAuth"));
            if (identityToken == null)
              url = string.Format("{0}/_trust/default.aspx?trust={1}&ReturnUrl=/_layouts/Authenticate.aspx?source={2}",
                                            serverUrl,
                                            trustedProviderName,
                                            serverUrl + "/_layouts/Lormevik.BreezePanel/Home.aspx?firstLanding=yes");
            else
            {
              // If a FedAuth entry exists and the email cookie has a value, the trust step is
              // skipped. For example, the entry ' BreezeUserEmail=x' splits on '=' into two parts
              // and userExist becomes 'x', which sends the browser straight to Home.aspx. A value
              // containing '=' gives more than two parts and falls back to the trust URL.
              var email = cookies.FirstOrDefault(x => x.Contains("BreezeUserEmail"));
              string userExist = string.Empty;
              if (!string.IsNullOrEmpty(email))
              {
                if (email.Split('=').Count() == 2)
                  userExist = email.Split('=')[1];
              }

              if (!string.IsNullOrEmpty(userExist))
              {
                url = string.Format(serverUrl + "/_layouts/Lormevik.BreezePanel/Home.aspx?firstLanding=yes");
              }
              else
              {
                url = string.Format("{0}/_trust/default.aspx?trust={1}&ReturnUrl=/_layouts/Authenticate.aspx?source={2}",
                              serverUrl,
                              trustedProviderName,
                              serverUrl + "/_layouts/Lormevik.BreezePanel/Home.aspx?firstLanding=yes");
              }
            }

          }
          BetterWebBrowserControl.Navigate(url);
        }
        // Removing before adding keeps exactly one subscription across repeated LoadWeb calls,
        // since removing a handler that was never added does nothing.
        this.BetterWebBrowserControl.DocumentCompleted -= new WebBrowserDocumentCompletedEventHandler(BetterWebBrowserControl_DocumentCompleted);
        this.BetterWebBrowserControl.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(BetterWebBrowserControl_DocumentCompleted);

        // Lets page script call this control's public methods through window.external, which needs
        // the ComVisible attribute on the class.
        this.BetterWebBrowserControl.ObjectForScripting = this;
      }
      catch (Exception ex)
      {
        System.Windows.Forms.MessageBox.Show(ex.Message, "Breeze Panel");
      }
    }

    #endregion

    #region Navigation Completed

    /// <summary>
    /// Runs after every navigation. A landing on /pages/welcome.aspx is redirected to Breeze Home
    /// on the same scheme and host. On the provider's _trust/login.aspx page, the browser goes to
    /// Login.aspx with LogOut=true if the BreezeServerUrl cookie names a server that appears in the
    /// current URL and the URL has no wreply. It always ends by making the browser visible again.
    /// </summary>
    void BetterWebBrowserControl_Navigated(object sender, WebBrowserNavigatedEventArgs e)
    {
      if (BetterWebBrowserControl.Document.Url.ToString().ToLower().Contains("/pages/welcome.aspx"))
        BetterWebBrowserControl.Navigate(string.Format(BetterWebBrowserControl.Document.Url.Scheme + "://" +
                                                       BetterWebBrowserControl.Document.Url.Authority +
                                                       "/_layouts/Lormevik.BreezePanel/Home.aspx?firstLanding=yes"));
      else if (BetterWebBrowserControl.Document.Url.ToString().ToLower().Contains("_trust/login.aspx") == true)
      {
        // The ?? string.Empty keeps Split working when no cookie is set; the lookup then finds
        // nothing and serverUrl stays empty.
        string cookie = BetterWebBrowserControl.Document.Cookie ?? string.Empty;
        string[] cookies = cookie.Split(';');
        var url = cookies.FirstOrDefault(x => x.Contains("BreezeServerUrl"));
        string serverUrl = string.Empty;
        if (!string.IsNullOrEmpty(url))
        {
          if (url.Split('=').Count() == 2)
            serverUrl = url.Split('=')[1];
        }

        // Both sides are lower-cased, so case differences between the cookie value and the URL do
        // not block the match.
        if (!string.IsNullOrEmpty(serverUrl) && BetterWebBrowserControl.Document.Url.ToString().ToLower().Contains(serverUrl.ToLower()) &&
          !BetterWebBrowserControl.Document.Url.ToString().ToLower().Contains("wreply"))
          BetterWebBrowserControl.Navigate(string.Format(BetterWebBrowserControl.Document.Url.Scheme + "://" +
                                                       BetterWebBrowserControl.Document.Url.Authority +
                                                       "/_layouts/Lormevik.BreezePanel/Login.aspx?LogOut=true"));
      }

      BetterWebBrowserControl.Visible = true;
    }
    #endregion

    #region Document Completed

    /// <summary>
    /// Shows the browser and reattaches Focusing to the new document, removing it first so it is
    /// attached only once. On a WS-Federation sign-out URL it also follows the wreply target.
    /// </summary>
    void BetterWebBrowserControl_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
    {
      BetterWebBrowserControl.Visible = true;

      if (BetterWebBrowserControl.Document != null)
      {
        BetterWebBrowserControl.Document.Focusing -= new HtmlElementEventHandler(Document_Focusing);
        BetterWebBrowserControl.Document.Focusing += new HtmlElementEventHandler(Document_Focusing);

        if (BetterWebBrowserControl.Document.Url.ToString().ToLower().Contains("wsignout1.0"))
        {
          var uri = new Uri(BetterWebBrowserControl.Document.Url.ToString());
          // ParseQueryString decodes the value; with no wreply, Get returns null and no navigation
          // happens.
          var redirectUrl = HttpUtility.ParseQueryString(uri.Query).Get("wreply");
          if (!string.IsNullOrEmpty(redirectUrl))
            BetterWebBrowserControl.Navigate(redirectUrl);
        }
      }
    }

    #endregion

    #region Navigate Error

    /// <summary>
    /// Reports a failed navigation as a login failure with the query string cut off. For 'a/b?c=1',
    /// IndexOf gives 3 and the message ends with 'a/b'; a URL without '?' is used whole.
    /// </summary>
    void BetterWebBrowserControl_NavigateError(object sender, WebBrowserNavigateErrorEventArgs e)
    {
      BetterWebBrowserControl.Visible = true;

      int queryIndex = e.Url.IndexOf('?');
      string url = queryIndex >= 0 ? e.Url.Substring(0, queryIndex) : e.Url;
      OnLoginFailed("Cannot navigate to " + url);
    }
    #endregion

    #region Invoke Login Success

    /// <summary>
    /// Called from page script and passes the string straight to the LoginSuccess handlers. It
    /// invokes the field directly, so at least one handler must be attached before the page calls
    /// it.
    /// </summary>
    public void OnLoginSuccess(string isNtlm)
    {
      loginSuccessEventHandler(isNtlm);
    }
    #endregion

    #region Invoke Login Failed

    /// <summary>
    /// Used by both the page and NavigateError; a LoginFailed handler must be attached beforehand.
    /// </summary>
    public void OnLoginFailed(string message)
    {
      loginFailedEventHandler(message);
    }
    #endregion

    #region Invoke Display Trusted Providers

    /// <summary>
    /// Passes the provider list from the page to DisplayTrustedProviders handlers, so one must be
    /// attached.
    /// </summary>
    public void OnDisplayTrustedProviders(string providers)
    {
      displayTrustedProvidersEventHandler(providers);
    }
    #endregion

    #region Assembly Version
    /// <summary>
    /// Version of the assembly that contains this code, formatted as Major.Minor.Build.Revision.
    /// </summary>
    public string AssemblyVersion()
    {
      return Assembly.GetExecutingAssembly().GetName().Version.ToString();
    }
    #endregion

    #region Get BreezeUrl

    /// <summary>
    /// Cuts the current browser URL at its last '/'. A URL ending in
    /// '/Lormevik.BreezePanel/Home.aspx' returns everything up to '/Lormevik.BreezePanel'.
    /// </summary>
    public string GetBreezeUrl()
    {
      string value = BetterWebBrowserControl.Url.ToString();
      value = value.Substring(0, value.LastIndexOf('/'));
      return value;
    }
    #endregion

    #region Get Document Url
    public string GetDocumentUrl()
    {
      return Excel2013.UtilExcel.UtilDocument.GetActiveDocumentUrl();
    }
    #endregion

    #region Logout

    public void Logout()
    {

    }

    #endregion

    #region Finalize Document
    /// <summary>
    /// Returns the result of Objects.Allocations.Finalize to the page unchanged.
    /// </summary>
    public bool FinalizeDocument()
    {
      return Objects.Allocations.Finalize();
    }
    #endregion

    #region Save Document
    /// <summary>
    /// Saves the active workbook; any exception, such as one from having no workbook open, becomes
    /// false.
    /// </summary>
    public bool SaveDocument()
    {
      try
      {
        Globals.ThisAddIn.Application.ActiveWorkbook.Save();
      }
      catch (Exception)
      {
        return false;
      }

      return true;
    }
    #endregion

    #region Adjust Pane Width
    /// <summary>
    /// Forwards the width requested by the page to the add-in's AdjustTaskPaneWidth.
    /// </summary>
    public void AdjustTaskPaneWidth(int width)
    {
      Globals.ThisAddIn.AdjustTaskPaneWidth(width);
    }
    #endregion

    #region Get Panel Document Url

    /// <summary>
    /// Calls the page's GetDocumentUrl script function; a null result from InvokeScript becomes an
    /// empty string.
    /// </summary>
    public string GetPanelDocumentUrl()
    {
      if (BetterWebBrowserControl != null)
      {
        object result = BetterWebBrowserControl.Document.InvokeScript("GetDocumentUrl");
        if (result == null)
          return string.Empty;
        return result.ToString();
      }

      return string.Empty;
    }
    #endregion

    #region Document Save

    /// <summary>
    /// Calls the page's DocumentSave function with no arguments and ignores any return value.
    /// </summary>
    public void DocumentSave()
    {
      BetterWebBrowserControl.Document.InvokeScript("DocumentSave");
    }

    #endregion

    #region Document Change

    /// <summary>
    /// Passes url as the single argument of the page's DocumentChange function.
    /// </summary>
    public void DocumentChange(string url)
    {
      object[] args = new object[] { url };
      BetterWebBrowserControl.Document.InvokeScript("DocumentChange", args);
    }
    #endregion

    #region GetUnsavedAllocationControlIds

    /// <summary>
    /// Same null-to-empty conversion as GetPanelDocumentUrl, for the page's
    /// GetUnsavedAllocationControlIds function.
    /// </summary>
    public string GetUnsavedAllocationControlIds()
    {
      object result = BetterWebBrowserControl.Document.InvokeScript("GetUnsavedAllocationControlIds");
      if (result == null)
        return string.Empty;
      return result.ToString();
    }
    #endregion

    #region Is Document Protected

    public bool IsDocumentProtected()
    {
      return UtilProtection.IsDocumentProtected();
    }
    #endregion

    #region Is Current Selection Protected

    public bool IsCurrentSelectionProtected(string currentUserEmail)
    {
      return UtilProtection.IsDocumentProtected();
    }
    #endregion

    #region Insert Document Shape Object

    public void InsertDocumentShapeObject(string documentUrl, bool linkToFile)
    {
      Globals.ThisAddIn.InsertDocumentShapeObject(documentUrl, linkToFile);
    }
    #endregion

    #region Insert Merged Document

    /// <summary>
    /// The page sends file contents as Base64 text. Convert.FromBase64String turns it into bytes
    /// and throws FormatException on invalid input before the add-in is called. The Insert, Extract
    /// and Open methods below follow the same pattern.
    /// </summary>
    public void InsertMergedDocument(string documentString, string fileType)
    {
      byte[] arrImage = Convert.FromBase64String(documentString);
      Globals.ThisAddIn.InsertMergedDocument(arrImage, fileType);
    }
    #endregion

    #region Insert Merged Document Next Line

    public void InsertMergedDocumentNextLine(string documentString, string fileType)
    {
      byte[] arrImage = Convert.FromBase64String(documentString);
      Globals.ThisAddIn.InsertMergedDocumentNextLine(arrImage, fileType);
    }
    #endregion

    #region Insert Merged Document Object

    public void InsertMergedDocumentObject(string documentString, string fileType)
    {
      byte[] arrImage = Convert.FromBase64String(documentString);
      Globals.ThisAddIn.InsertMergedDocumentObject(arrImage, fileType);
    }
    #endregion

    #region Insert Download Pdf Object

    public void InsertDownloadedPdfObject(string documentString, bool linkToFile)
    {
      byte[] arrImage = Convert.FromBase64String(documentString);
      Globals.ThisAddIn.InsertDownloadedPdfObject(arrImage, linkToFile);
    }
    #endregion

    #region Insert Merged Document Object Next Line

    public void InsertMergedDocumentObjectNextLine(string documentString, string fileType)
    {
      byte[] arrImage = Convert.FromBase64String(documentString);
      Globals.ThisAddIn.InsertMergedDocumentObjectNextLine(arrImage, fileType);
    }
    #endregion

    #region Extract Merged Document

    public void ExtractMergedDocument(string documentString, string calledFrom, string fileType)
    {
      byte[] arrImage = Convert.FromBase64String(documentString);
      Globals.ThisAddIn.ExtractMergedDocument(arrImage, calledFrom, fileType);
    }
    #endregion

    #region Open Merged Document
    public void OpenMergedDocument(string documentString, string fileType)
    {
      byte[] arrImage = Convert.FromBase64String(documentString);
      Globals.ThisAddIn.OpenMergedDocument(arrImage, fileType);
    }
    #endregion

    #region Open WebDav Document

    /// <summary>
    /// Unlike the merged-document methods, this passes a document URL instead of file bytes.
    /// </summary>
    public void OpenDocument(string documentUrl, string fileType)
    {
      Globals.ThisAddIn.OpenDocument(documentUrl, fileType);
    }
    #endregion

    #region Get Text Selection
    public string GetTextSelection()
    {
      return UtilSelection.GetTextSelection();
    }
    #endregion

    #region Get Range Selection

    /// <summary>
    /// limitRange and isHeaderRange default to 0 and false and are passed unchanged to
    /// Objects.Allocations.
    /// </summary>
    public string GetSelectedRangeAddress(int limitRange = 0, bool isHeaderRange = false)
    {
      return Objects.Allocations.GetSelectedRangeAddress(limitRange, isHeaderRange);
    }

    /// <summary>
    /// Uses the validating lookup in Objects.Allocations instead of the one behind
    /// GetSelectedRangeAddress.
    /// </summary>
    public string GetSelectedAllocationRangeAddress(int limitRange = 0)
    {
      return Objects.Allocations.GetAndValidateSelectedAllocationRangeAddress(limitRange);
    }
    #endregion

    #region Create Allocation Ranges

    /// <summary>
    /// Hands the three range addresses to Objects.Allocations and returns its string result to the
    /// page.
    /// </summary>
    public string CreateAllocationRanges(string headerAddress, string allocationAddress, string previewAddress)
    {
      return Objects.Allocations.CreateAllocationRanges(headerAddress, allocationAddress, previewAddress);
    }
    #endregion

    #region Delete Allocation

    public void DeleteAllocation(string controlId)
    {
      Objects.Allocations.Delete(controlId);
    }
    #endregion

    #region Select Range By Address

    public void SelectRangeByAddress(string rangeAddress)
    {
      Objects.Allocations.SelectRangeByAddress(rangeAddress);
    }
    #endregion

    #region Find Existing Name and Navigate
    /// <summary>
    /// Looks up the named range stored for controlId, selects it in the workbook, then returns its
    /// address. An empty string comes back when no name is found or the name has no address.
    /// Selection happens before the address lookup, so it moves even if the address turns out
    /// empty.
    /// </summary>
    public string SelectAllocationRange(string controlId)
    {
      string rangeAddress = string.Empty;

      // Get Existing Name
      string rangeName = Objects.Allocations.GetAllocationRangeName(controlId);

      if (!string.IsNullOrEmpty(rangeName))
      {
        // Navigate Existing Range
        Objects.Allocations.NavigateAllocationRange(rangeName);

        rangeAddress = Objects.Allocations.GetRangeAddress(rangeName);

        if (!string.IsNullOrEmpty(rangeAddress))
          return rangeAddress;
      }

      return rangeAddress;
    }
    #endregion

    #region Get Header Address
    /// <summary>
    /// Same lookup as SelectAllocationRange for the header range, but the selection is not moved.
    /// </summary>
    public string GetHeaderRangeAddress(string controlId)
    {
      string rangeAddress = string.Empty;

      // Get Existing Name
      string rangeName = Objects.Allocations.GetHeaderRangeName(controlId);

      if (!string.IsNullOrEmpty(rangeName))
      {
        rangeAddress = Objects.Allocations.GetRangeAddress(rangeName);

        if (!string.IsNullOrEmpty(rangeAddress))
          return rangeAddress;
      }

      return rangeAddress;
    }
    #endregion

    #region Get Preview Address
    /// <summary>
    /// Preview counterpart of GetHeaderRangeAddress, with the same empty-string results.
    /// </summary>
    public string GetPreviewRangeAddress(string controlId)
    {
      string rangeAddress = string.Empty;

      // Get Existing Name
      string rangeName = Objects.Allocations.GetPreviewRangeName(controlId);

      if (!string.IsNullOrEmpty(rangeName))
      {
        rangeAddress = Objects.Allocations.GetRangeAddress(rangeName);

        if (!string.IsNullOrEmpty(rangeAddress))
          return rangeAddress;
      }

      return rangeAddress;
    }
    #endregion

    #region Set Save Required
    /// <summary>
    /// This method only sets the add-in's SaveRequired flag to true and never clears it.
    /// </summary>
    public void SetSaveRequired()
    {
      Globals.ThisAddIn.SaveRequired = true;
    }
    #endregion

    #region Get Word Count

    /// <summary>
    /// Counts non-empty cells on the active sheet with the CountA worksheet function over all its
    /// cells. Any failure, such as an active sheet that is not a Worksheet and fails the cast,
    /// returns -1.
    /// </summary>
    public int GetWordCount()
    {
      try
      {
        Microsoft.Office.Interop.Excel.Worksheet worksheet = (Microsoft.Office.Interop.Excel.Worksheet)Globals.ThisAddIn.Application.ActiveSheet;
        return (int)Globals.ThisAddIn.Application.WorksheetFunction.CountA(worksheet.Cells);
      }
      catch (Exception)
      {
        return -1;
      }
    }
    #endregion

    #region Get Addin Type

    /// <summary>
    /// Fixed host identifier returned to the page.
    /// </summary>
    public string GetAddinType()
    {
      return "excel2013";
    }
    #endregion

    #region GetFocus

    /// <summary>
    /// Gives keyboard focus to this control.
    /// </summary>
    public void GetFocus()
    {
      this.Focus();
    }

    #endregion
  }
}
