/*
 * Hosts a login form and a web control in one panel and switches which one is visible as sign-in
 * progresses, with the web control loading the service using the form's credentials. The
 * constructor wires the controls' events, then picks a start-up path from the saved authentication
 * settings, signing in at once when the defaults load. The web control reports back through
 * success, failure and provider-list events, and those handlers rewrite the shared
 * BreezeAuthIsNtlm setting and toggle visibility. The public methods pass document save, open and
 * allocation queries on to the web control.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Reflection;
using Lormevik.BreezePanel.Shared;
using Lormevik.BreezePanel.Powerpoint2007;

namespace Lormevik.BreezePanel.Word2013
{
  public partial class BreezePanelControl : UserControl
  {
    // http://msdn.microsoft.com/en-us/library/aa384710(VS.85).aspx
    [DllImport("wininet.dll", SetLastError = true)]
    public static extern bool InternetGetCookie(string lpszUrl, string lpszCookieName, StringBuilder lpszCookieData, ref int lpdwSize);

    public BreezePanelControl()
    {
      InitializeComponent();

      loginControl.Login += new LoginControl.LoginEventHandler(loginControl_Login);
      webControl.LoginSuccess += new WebControl.LoginSuccessEventHandler(webControl_LoginSuccess);
      webControl.LoginFailed += new WebControl.LoginFailedEventHandler(webControl_LoginFailed);
      webControl.DisplayTrustedProviders += new WebControl.DisplayTrustedProvidersEventHandler(webControl_DisplayTrustedProviders);
      webControl.Visible = false;
      loginControl.AutoScroll = true;
      loginControl.Visible = true;

      string trustedId = AuthenticationSettings.Default.BreezeTrustedProviderName;

      // A stored provider name counts only when its DecryptSHA512 result is also non-empty;
      // otherwise the NTLM flag chooses between a forms login with saved defaults and a saved
      // server only.
      if (!string.IsNullOrEmpty(trustedId) && !string.IsNullOrEmpty(Breeze.Encrypt.EncryptionManager.DecryptSHA512(trustedId)))
      {
        loginControl.LoadTrustedDefaults();
        loginControl_Login();
      }
      else if (AuthenticationSettings.Default.BreezeAuthIsNtlm.ToLower() == "false")
      {
        if (loginControl.LoadDefaults())
        {
          loginControl_Login();
        }
      }
      else
      {
        // Any flag value other than "false" lands here, including the empty string that
        // webControl_DisplayTrustedProviders sets.
        if (loginControl.LoadDefaultServer())
        {
          loginControl_Login();
        }
      }      
    }

    private void webControl_LoginFailed(string message)
    {
      // "noCredentials" returns to the login form without an error message; outside trusted mode
      // the flag is forced to "false" so later checks take the forms path.
      if (message == "noCredentials")
      {
        loginControl.AutoScroll = true;
        loginControl.Visible = true;
        webControl.Visible = false;
        if (loginControl.IsInTrustedMode())
        {
          loginControl.ShowTrustedProviderControls();
        }
        else
        {
          AuthenticationSettings.Default.BreezeAuthIsNtlm = "false";
          loginControl.PositionControlsForFba();
          loginControl.ShowValidationControls();
        }
      }
      else
      {
        loginControl.LoginFail(message);
        loginControl.AutoScroll = true;
        loginControl.Visible = true;
        webControl.Visible = false;
      }
    }

    private void webControl_DisplayTrustedProviders(string providers)
    {
      AuthenticationSettings.Default.BreezeAuthIsNtlm = string.Empty;
      loginControl.AutoScroll = true;
      loginControl.Visible = true;
      webControl.Visible = false;
      loginControl.LoadTrustedProviders(providers);
    }

    private void loginControl_Login()
    {
      // The product version of this assembly's file is passed to the service along with the login
      // details.
      Assembly executingAssembly = Assembly.GetExecutingAssembly();
      FileVersionInfo executingVersion = FileVersionInfo.GetVersionInfo(executingAssembly.Location);

      string version = executingVersion.ProductVersion;

      webControl.LoadWeb(loginControl.ServerUrl, loginControl.Username, loginControl.Password, version, loginControl.TrustedProviderName, loginControl.ServiceTokenUrl, loginControl.RelyingParty);

      // For a trusted provider other than "forms", the web view is shown at once; forms and NTLM
      // logins keep the login form up until webControl_LoginSuccess swaps them.
      if (!string.IsNullOrEmpty(loginControl.TrustedProviderName) && loginControl.TrustedProviderName.ToLower() != "forms")
      {
        loginControl.Visible = false;
        webControl.Visible = true;
      }
    }

    private void webControl_LoginSuccess(string isNtlm)
    {
      // The flag is stored in lower case so the constructor's comparison with "false" matches, and
      // forms credentials are saved only for a non-NTLM login.
      AuthenticationSettings.Default.BreezeAuthIsNtlm = isNtlm.ToLower();

      if (isNtlm.ToLower() == "false")
      {
        loginControl.SaveFbaSettings();
      }

      loginControl.Visible = false;
      loginControl.AutoScroll = false;
      loginControl.LoginSuccess();
      webControl.Visible = true;
    }

    public bool IsActiveDocumentAssociated()
    {
      string panelUrl = webControl.GetPanelDocumentUrl();
      string activeDocLocation = UtilWord.UtilDocument.GetActiveDocumentUrl();

      // This is an exact, case-sensitive match; an unsaved document gives an empty active URL, so
      // it matches only when the panel also reports an empty string.
      if (panelUrl == activeDocLocation)
      {
        return true;
      }
      return false;
    }

    public void DocumentSave()
    {
      webControl.DocumentSave();
    }

    public void DocumentOpen(string url)
    {
      webControl.DocumentChange(url);
    }

    public string GetUnsavedAllocationControlIds()
    {
      string s = webControl.GetUnsavedAllocationControlIds();
      return s;
    }
  }
}
