using WebBrowserNavigateErrorEventArgs = Lormevik.BreezePanel.Excel2010.WebBrowserNavigateErrorEventArgs;
namespace Lormevik.BreezePanel.AddIn
{
    /// <summary>
    /// Webbrowser navigate error handler
    /// </summary>
    public delegate void WebBrowserNavigateErrorEventHandler(object sender, WebBrowserNavigateErrorEventArgs e);
}
