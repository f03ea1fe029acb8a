/*
 * Adds a designer menu command, shown only while a diagram is selected, that imports operations
 * into a service contract from a type in a compiled assembly. Execute creates an importer and
 * opens a dialog that collects the assembly, type, contract and import switches. It then runs the
 * import with those settings and reports progress and results on the status bar. The status bar
 * object is created at the start of every Execute and shared with the ElementImported handler, so
 * per-element messages go to the same bar. After a run, any errors are shown in a message box, and
 * the diagram can be laid out automatically in its own transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RENVEVIK.ServiceFactory.ImportFromAssembly;
using System.ComponentModel.Composition;
using Microsoft.VisualStudio.Modeling.Diagrams.ExtensionEnablement;
using Microsoft.VisualStudio.Modeling.ExtensionEnablement;
using Microsoft.Practices.Modeling.Common;
using System.Windows.Forms;
using Microsoft.Practices.Modeling.Common.Logging;

namespace RENVEVIK.ServiceFactory.ImportFromAssembly
{
    /// <summary>
    /// Exported through MEF as a command extension, with a metadata entry that carries the filter
    /// key and a null value.
    /// </summary>
    [Export(typeof (ICommandExtension))]
    [ExportMetadata("ServiceContractDslExtensionFilter", null)]
    public class DslDesignerCommand : ICommandExtension
    {

        #region Private Properties

        /// <summary>
        /// Set by MEF import; every member below reads the current store and diagram from it, so it
        /// must be set before QueryStatus or Execute runs.
        /// </summary>
        [Import]
        private IVsSelectionContext SelectionContext { get; set; }

        #endregion

        #region ICommandExtension Members

        public string Text
        {
            // Also used as the caption of the error message box in ShowMessages.
            get { return "Import Operations From Assembly"; }
        }

        public void QueryStatus(IMenuCommand command)
        {
            // Visibility and enablement follow the same test, so the command is hidden rather than
            // greyed out when no diagram is selected.
            command.Visible = command.Enabled = SelectionContext.IsDiagramSelected();
        }

        public void Execute(IMenuCommand command)
        {
            // A new status bar object is made for each run; the ElementImported handler writes to
            // this field, so it must be assigned before the import starts.
            _vsStatus = new VSStatusBar(SelectionContext.CurrentStore);
            _vsStatus.ShowMessage(Resources.Status_StartImport);
            try
            {
                // The importer and the dialog are disposed at the end of the run whatever the
                // outcome; the dialog is given both the store and the importer.
                using (ImportFromAssembly import = new ImportFromAssembly())
                {
                    import.ElementImported += ImportFromAssembly_ElementImported;
                    using (var dialog = new UIImportOptions(SelectionContext.CurrentStore, import))
                    {
                        if (dialog.ShowDialog() == DialogResult.OK)
                        {
                            string assemblyFileName = dialog.AssemblyFileName;
                            // A confirmed dialog with no assembly file only reports that on the
                            // status bar and imports nothing.
                            if (assemblyFileName != null)
                            {
                                // The previous cursor is saved so the finally block can restore it
                                // even if the import throws.
                                Cursor original = Cursor.Current;
                                try
                                {
                                    Cursor.Current = Cursors.WaitCursor;
                                    import.ImportOperationsFromDataType(SelectionContext.CurrentStore,
                                                                        dialog.ServiceContractName, assemblyFileName,
                                                                        dialog.TypeName, new ImportFromAssembyOptions
                                                                                      {
                                                                                          OverwriteSettingsForExistingElements = dialog.OverwriteSettingsForExistingElements,
                                                                                          RemoveInexistentOperations = dialog.RemoveInexistentOperations,
                                                                                          RemoveUnreferencedMessages = dialog.RemoveUnreferencedMessages,
                                                                                          GenerateDummyRequestForMethodsWithoutParameters = dialog.GenerateDummyRequestForMethodsWithoutParameters,
                                                                                          SetReplyActionSameAsAction = dialog.SetReplyActionSameAsAction,
                                                                                          SetIsOneWayDependingOnResponse = dialog.SetIsOneWayDependingOnResponse,
                                                                                          SetIsWrappedDependingOnMessagePartCount = dialog.SetIsWrappedDependingOnMessagePartCount,
                                                                                          DataContractsFileName = dialog.DataContractsFileName,
                                                                                          FaultContractName = dialog.FaultContractName,
                                                                                          TypeSelectorMethod = dialog.TypeSelectorMethod
                                                                                      });
                                    // If there is any error message, the report shows the error
                                    // count and a message box lists the errors; otherwise it shows
                                    // the created, updated and imported counts.
                                    if (import.ErrorMessages.Count() > 0)
                                    {
                                        _vsStatus.ShowMessage(String.Format(Resources.Status_FinishedWithErrors, import.ErrorMessages.Count()));
                                        ShowMessages(import.ErrorMessages);
                                    }
                                    else
                                    {
                                        _vsStatus.ShowMessage(String.Format(Resources.Status_FinishedSuccessfully, import.CreatedCount, import.UpdatedCount, import.ImportedCount));
                                    }
                                    // Layout runs after the report in either case, whenever the
                                    // dialog asked for it.
                                    if (dialog.AutoLayout)
                                    {
                                        AutoLayout();
                                    }
                                    // The Logger is cleared only after a completed run; an
                                    // exception skips this line and goes to the outer catch.
                                    Logger.Clear();
                                }
                                finally
                                {
                                    Cursor.Current = original;
                                }
                            }
                            else
                            {
                                _vsStatus.ShowMessage(Resources.Status_AssemblyNotSpecified);
                            }
                        }
                        else
                        {
                            // Cancelling the dialog clears the start message from the status bar.
                            _vsStatus.Clear();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the dialog, the import or the layout is logged and not
                // rethrown, so the command returns normally and the status bar keeps its last
                // message.
                Logger.Write(ex);
            }
        }


        #endregion

        #region Private Members

        private VSStatusBar _vsStatus;

        /// <summary>
        /// Raised by the importer for each element; e.Data is the text placed into the status
        /// message.
        /// </summary>
        private void ImportFromAssembly_ElementImported(object sender, EventArgs<string> e)
        {
            _vsStatus.ShowMessage(String.Format(Resources.Status_ImportingElement, e.Data));
        }

        private void ShowMessages(IEnumerable<string> messages)
        {
            var builder = new StringBuilder();
            foreach (var message in messages)
            {
                // Line breaks go only between messages, so three messages give two breaks and no
                // trailing one.
                if (builder.Length > 0)
                {
                    builder.Append(Environment.NewLine);
                }
                builder.Append(message);
            }

            MessageBox.Show(builder.ToString(), Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        private void AutoLayout()
        {
            // Shapes on the diagram change, so the layout call runs inside a store transaction
            // that is committed only if it returns without throwing.
            using (var transaction = SelectionContext.CurrentStore.TransactionManager.BeginTransaction("AutoLayout"))
            {

                Microsoft.VisualStudio.Modeling.Diagrams.GraphObject.VGRoutingStyle routingStyle = Microsoft.VisualStudio.Modeling.Diagrams.GraphObject.VGRoutingStyle.VGRouteRightAngle;
                Microsoft.VisualStudio.Modeling.Diagrams.GraphObject.PlacementValueStyle vgPlacementValue = Microsoft.VisualStudio.Modeling.Diagrams.GraphObject.PlacementValueStyle.VGPlaceRadial;
                // Lays out the diagram's nested child shapes with right-angle connector routing
                // and radial placement, passing false as the last argument.
                SelectionContext.DiagramClientView.Diagram.AutoLayoutShapeElements(
                    SelectionContext.DiagramClientView.Diagram.NestedChildShapes, routingStyle, vgPlacementValue, false);

  
                transaction.Commit();

            }
        }
        #endregion
    }
}
