/*
 * Declares the handler signature for web browser navigation error events.
 */
namespace Lormevik.BreezePanel.Excel2010 {
    public delegate void WebBrowserNavigateErrorEventHandler(object sender , WebBrowserNavigateErrorEventArgs e);
}
