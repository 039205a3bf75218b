/*
 * Extends the WinForms WebBrowser with a NavigateError event. CreateSink connects a nested COM
 * sink for DWebBrowserEvents2 to the underlying ActiveX browser through a connection point cookie,
 * and DetachSink disconnects it before the base teardown runs. When the browser reports a failed
 * navigation, the sink wraps the COM arguments in WebBrowserNavigateErrorEventArgs and raises the
 * event through OnNavigateError. It then passes the handler's Cancel value back to the browser.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Security.Permissions;

namespace Lormevik.BreezePanel.Excel2010
{
    public class BetterWebBrowser : WebBrowser
    {
        private AxHost.ConnectionPointCookie cookie;
        private BetterWebBrowserEventHelper helper;

        public BetterWebBrowser()
        {
        }

        [PermissionSet(SecurityAction.LinkDemand, Name = "FullTrust")]
        protected override void CreateSink()
        {
            base.CreateSink();
            helper = new BetterWebBrowserEventHelper(this);
            // The cookie holds the live connection, and keeping it in a field lets DetachSink
            // disconnect the same sink later.
            cookie = new AxHost.ConnectionPointCookie(this.ActiveXInstance, helper, typeof(DWebBrowserEvents2));
        }

        [PermissionSet(SecurityAction.LinkDemand, Name = "FullTrust")]
        protected override void DetachSink()
        {
            // cookie is null when no sink was connected or it was already disconnected, and
            // clearing it afterwards makes a second DetachSink call skip Disconnect.
            if (null != cookie)
            {
                cookie.Disconnect();
                cookie = null;
            }
            base.DetachSink();
        }

        #region NavigateError

        public event WebBrowserNavigateErrorEventHandler NavigateError;

        protected virtual void OnNavigateError(WebBrowserNavigateErrorEventArgs e)
        {
            // With no subscribers nothing runs, and the Cancel value the browser passed in is
            // returned unchanged.
            if (NavigateError != null) NavigateError(this, e);
        }

        #endregion NavigateError

        private void InitializeComponent()
        {
            this.SuspendLayout();
            IsWebBrowserContextMenuEnabled = false;
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Handles the NavigateError events of the WebBrowser control.
        /// </summary>
        private class BetterWebBrowserEventHelper : StandardOleMarshalObject, DWebBrowserEvents2
        {
            private BetterWebBrowser parent;

            public BetterWebBrowserEventHelper(BetterWebBrowser parent)
            {
                this.parent = parent;
            }

            public void NavigateError(object pDisp, ref object url, ref object frame, ref object statusCode, ref bool cancel)
            {
                // The casts assume the COM event supplies a string url and frame and an int status
                // code. Any other type throws InvalidCastException. A handler's Cancel is copied
                // back, so setting it cancels the navigation.
                var e = new WebBrowserNavigateErrorEventArgs((string)url, (string)frame, (int)statusCode, cancel);
                parent.OnNavigateError(e);
                cancel = e.Cancel;
            }
        }
    }

    /// <summary>
    /// All four values are settable, but the sink reads back only Cancel after the handlers run, so
    /// changes to the other three never reach the browser.
    /// </summary>
    public class WebBrowserNavigateErrorEventArgs : EventArgs
    {
        private string urlValue;
        private string frameValue;
        private int statusCodeValue;
        private bool cancelValue;

        public WebBrowserNavigateErrorEventArgs(string url, string frame, int statusCode, bool cancel)
        {
            urlValue = url;
            frameValue = frame;
            statusCodeValue = statusCode;
            cancelValue = cancel;
        }

        public string Url
        {
            get
            {
                return urlValue;
            }
            set
            {
                urlValue = value;
            }
        }

        public string Frame
        {
            get
            {
                return frameValue;
            }
            set
            {
                frameValue = value;
            }
        }

        public int StatusCode
        {
            get
            {
                return statusCodeValue;
            }
            set
            {
                statusCodeValue = value;
            }
        }

        public bool Cancel
        {
            get
            {
                return cancelValue;
            }
            set
            {
                cancelValue = value;
            }
        }
    }
}
