/*
 * Wraps the status bar service that the store hands out as SVsStatusbar, fetched once at
 * construction; ShowMessage sets the bar's text and Clear empties it.
 */
using Microsoft.VisualStudio.Modeling;
using Microsoft.VisualStudio.Shell.Interop;

namespace RENVEVIK.ServiceFactory.ImportFromAssembly
{
    /// <summary>
    /// Shows messages on the designer's status bar.
    /// </summary>
    public class VSStatusBar
    {
        private readonly IVsStatusbar _statusBar;

        public VSStatusBar(Store store)
        {
            _statusBar = (IVsStatusbar)store.GetService(typeof(SVsStatusbar));
        }

        public void ShowMessage(string message)
        {
            _statusBar.SetText(message);
        }

        public void Clear()
        {
            _statusBar.Clear();
        }
    }
}
