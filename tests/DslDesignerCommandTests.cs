/*
 * Drives the designer's menu command and its import dialog through real WinForms controls, found
 * by their control names. Program.ComposeCommand builds the command around a SelectionContext, and
 * QueryStatus reads that context to set the menu item's state. The dialog takes its initial values
 * from settings written through VSSettingsHelper into the same store. Execute opens the dialog and
 * does not return until it closes, so the last test uses a UI-thread timer to choose a type and
 * press OK, then reads the status line written to Console.Out.
 */
using System.Linq;
using System.Windows.Forms;
using DesignerExample;
using Microsoft.VisualStudio.Modeling;
using Microsoft.VisualStudio.Modeling.Diagrams;
using Microsoft.VisualStudio.Modeling.ExtensionEnablement;
using RENVEVIK.ServiceFactory;
using RENVEVIK.ServiceFactory.ImportFromAssembly;
using Xunit;

namespace Tests
{
    /// <summary>The designer command and its dialog; these need a display (Xvfb).</summary>
    public class DslDesignerCommandTests
    {
        /// <summary>
        /// The test assembly itself is the import source, so the dialog lists Order, IOrderBase and
        /// IOrderService.
        /// </summary>
        private static readonly string AssemblyPath = typeof(Order).Assembly.Location;

        private static T Find<T>(Form form, string name) where T : Control
        {
            // The search is recursive through nested containers. Single throws if the name is
            // missing or used twice, which fails the test at once.
            return (T)form.Controls.Find(name, true).Single();
        }

        private static void SelectType(Form dialog, string typeName)
        {
            ComboBox types = Find<ComboBox>(dialog, "cmbType");
            // Chooses by displayed text, not position, so the list order doesn't matter. An absent
            // type makes Single throw.
            types.SelectedIndex = Enumerable.Range(0, types.Items.Count).Single(i => types.GetItemText(types.Items[i]) == typeName);
        }

        [Fact]
        public void QueryStatusShowsTheCommandOnlyWhileADiagramIsSelected()
        {
            // A store with one contract but no DiagramClientView yet, so the first QueryStatus
            // sees no selected diagram.
            var context = new Program.SelectionContext { CurrentStore = ImportFromAssemblyTests.CreateStore("OrderService") };
            ICommandExtension command = Program.ComposeCommand(context);
            var menuCommand = new Program.MenuCommand();
            command.QueryStatus(menuCommand);
            // Both flags must be off. A visible but disabled item would also fail.
            Assert.False(menuCommand.Visible || menuCommand.Enabled);
            context.DiagramClientView = new DiagramClientView(new Diagram());
            command.QueryStatus(menuCommand);
            Assert.True(menuCommand.Visible && menuCommand.Enabled);
        }

        [Fact]
        public void DialogRestoresSettingsListsTypesAndPreselectsTheContract()
        {
            Store store = ImportFromAssemblyTests.CreateStore("OrderService", "Other");
            var settings = new VSSettingsHelper(store, "ServiceFactory", false);
            settings.Set("AssemblyFileName", AssemblyPath);
            settings.Set("TypeSelectorInterfacesOnly", false);
            // All types are listed, not only interfaces, so the class Order must appear.
            settings.Set("TypeSelectorAllTypes", true);
            settings.Set("AutoLayout", false);
            using (var dialog = new UIImportOptions(store, null))
            {
                // Show rather than ShowDialog, so the test keeps running while the form is open.
                dialog.Show();
                Assert.Equal(AssemblyPath, dialog.AssemblyFileName);
                Assert.False(dialog.AutoLayout);
                ComboBox types = Find<ComboBox>(dialog, "cmbType");
                Assert.Contains("Order", types.Items.Cast<object>().Select(types.GetItemText));

                // Checking the radio button refilters the list at once. With interfaces only, the
                // class Order drops out.
                Find<RadioButton>(dialog, "rbtTypeSelectorInterfacesOnly").Checked = true;
                Assert.DoesNotContain("Order", types.Items.Cast<object>().Select(types.GetItemText));
                // No contract name is derived until a type is chosen.
                Assert.Null(dialog.ServiceContractName);
                SelectType(dialog, "IOrderService");
                // IOrderService gives OrderService, the same stripping
                // GetServiceContractNameFromTypeName applies in the import tests.
                Assert.Equal("OrderService", dialog.ServiceContractName);
                dialog.Close();
            }
        }

        [Fact]
        public void ExecuteImportsThroughTheDialog()
        {
            Store store = ImportFromAssemblyTests.CreateStore("OrderBase", "Other");
            new VSSettingsHelper(store, "ServiceFactory", false).Set("AssemblyFileName", AssemblyPath);
            var context = new Program.SelectionContext { CurrentStore = store, DiagramClientView = new DiagramClientView(new Diagram()) };
            // A Forms timer ticks on the UI thread through the message loop, which keeps running
            // while Execute's dialog is open.
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                Form dialog = Application.OpenForms.OfType<UIImportOptions>().FirstOrDefault();
                // Ticks before the dialog appears are skipped. Stopping the timer first makes the
                // select-and-click happen once.
                if (dialog == null) return;
                timer.Stop();
                // IOrderBase declares only Ping, and the store holds a contract named OrderBase
                // for it.
                SelectType(dialog, "IOrderBase");
                Find<Button>(dialog, "btnOk").PerformClick();
            };
            timer.Start();
            var output = new System.IO.StringWriter();
            System.IO.TextWriter original = System.Console.Out;
            // The status line goes to the console, so Console.Out is redirected and restored in
            // finally even if Execute throws.
            System.Console.SetOut(output);
            try
            {
                Program.ComposeCommand(context).Execute(new Program.MenuCommand());
            }
            finally
            {
                System.Console.SetOut(original);
            }
            Assert.Contains("Status: Finished! 2 element(s) imported, 2 created and 0 updated.", output.ToString());
            // Confirms the import reached the model, not just the status text.
            Assert.NotNull(ServiceFactoryModelHelper.GetServiceContract(store, "OrderBase").Operations.Find(o => o.Name == "Ping"));
        }
    }
}
