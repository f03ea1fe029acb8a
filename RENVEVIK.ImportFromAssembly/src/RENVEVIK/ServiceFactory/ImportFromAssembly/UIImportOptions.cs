/*
 * Runs a Windows Forms dialog that collects the options for importing operations from a compiled
 * assembly into a service contract model held in a modeling Store. On load it lists the store's
 * service contracts, restores remembered paths and check states through a settings helper, then
 * reads the assembly to fill the CLR type combo and the data contract file to fill the fault
 * combo. Choosing a type preselects a service contract by a name derived from the type. A loaded
 * fault list preselects a fault already used by that contract. Import checks every input at once,
 * saves the settings and closes with OK, after which callers read the public properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using Microsoft.VisualStudio.Modeling;
using SF2010 = Microsoft.Practices.ServiceFactory;
using SFDC = Microsoft.Practices.ServiceFactory.DataContracts;
using SFSC = Microsoft.Practices.ServiceFactory.ServiceContracts;
using Microsoft.Practices.Modeling.Common.Logging;
using System.Reflection;
using System.Linq;
using System.Text;
namespace RENVEVIK.ServiceFactory.ImportFromAssembly
{
    /// <summary>
    /// The public properties read the controls live rather than a snapshot, so each read reflects
    /// the controls' state at that moment.
    /// </summary>
    public class UIImportOptions : Form
    {
        #region Controls
        private OpenFileDialog ofdAssemblyFile;
        private TextBox txtAssemblyFilePath;
        private Button btnSelectAssembly;
        private Label lblAssemblyFileName;
        private Label label1;
        private Label label2;
        private Button btnOk;
        private Button btnCancel;
        /// <summary>
        /// The three combos get their items only through DataSource, set by LoadCombo to a List of
        /// NamedItem. DisplayMember Name and ValueMember Value bind to that wrapper's properties.
        /// </summary>
        private ComboBox cmbServiceContracts;
        private Label lblDataContractsFile;
        private Button btnSelectDataContractsFile;
        private TextBox txtDataContractsFileParth;
        private OpenFileDialog ofdDataContracts;
        private ComboBox cmbFaultContracts;
        private Label lblFaultContract;
        private ToolTip toolTips;
        private ComboBox cmbType;
        private CheckBox chkSetReplyActionSameAsAction;
        private CheckBox chkGenerateDummyRequestForMethodsWithoutParameters;
        private CheckBox chkRemoveUnreferencedMessages;
        private CheckBox chkRemoveInexistentOperations;
        private CheckBox chkSetIsOneWayDependingOnResponse;
        private CheckBox chkSetIsWrappedDependingOnMessagePartCount;
        private GroupBox groupBox1;
        private RadioButton rbtTypeSelectorAllTypes;
        private RadioButton rbtTypeSelectorInterfacesOnly;
        private CheckBox chkOverwriteSettingsForExistingElements;
        private CheckBox chkAutoLayout;
        #endregion

        /// <summary>
        /// The service contract model this dialog reads. It supplies the contract list, the
        /// contract looked up for fault preselection, and the scope of the settings helper.
        /// </summary>
        private Store _serviceContractStore;
        /// <summary>
        /// Built once in the constructor, read by LoadSettings during Load and written by
        /// SaveSettings only on a successful Import.
        /// </summary>
        private VSSettingsHelper _settingsHelper;

        /// <summary>
        /// The ToolTip was created with the components container, so it is disposed here with it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// The browse buttons and Cancel have CausesValidation false, so clicking them does not
        /// first raise the text boxes' Validating handlers and their file reads. AcceptButton and
        /// CancelButton map Enter to Import and Esc to Cancel. The checked defaults set here are
        /// what LoadSettings leaves in place when nothing is stored.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UIImportOptions));
            this.ofdAssemblyFile = new System.Windows.Forms.OpenFileDialog();
            this.txtAssemblyFilePath = new System.Windows.Forms.TextBox();
            this.btnSelectAssembly = new System.Windows.Forms.Button();
            this.lblAssemblyFileName = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.cmbServiceContracts = new System.Windows.Forms.ComboBox();
            this.lblDataContractsFile = new System.Windows.Forms.Label();
            this.btnSelectDataContractsFile = new System.Windows.Forms.Button();
            this.txtDataContractsFileParth = new System.Windows.Forms.TextBox();
            this.ofdDataContracts = new System.Windows.Forms.OpenFileDialog();
            this.cmbFaultContracts = new System.Windows.Forms.ComboBox();
            this.lblFaultContract = new System.Windows.Forms.Label();
            this.toolTips = new System.Windows.Forms.ToolTip(this.components);
            this.cmbType = new System.Windows.Forms.ComboBox();
            this.chkSetReplyActionSameAsAction = new System.Windows.Forms.CheckBox();
            this.chkGenerateDummyRequestForMethodsWithoutParameters = new System.Windows.Forms.CheckBox();
            this.chkRemoveUnreferencedMessages = new System.Windows.Forms.CheckBox();
            this.chkRemoveInexistentOperations = new System.Windows.Forms.CheckBox();
            this.chkSetIsOneWayDependingOnResponse = new System.Windows.Forms.CheckBox();
            this.chkSetIsWrappedDependingOnMessagePartCount = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.rbtTypeSelectorAllTypes = new System.Windows.Forms.RadioButton();
            this.rbtTypeSelectorInterfacesOnly = new System.Windows.Forms.RadioButton();
            this.chkOverwriteSettingsForExistingElements = new System.Windows.Forms.CheckBox();
            this.chkAutoLayout = new System.Windows.Forms.CheckBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // ofdAssemblyFile
            // 
            this.ofdAssemblyFile.Filter = "Assembly files (*.dll)|*.dll";
            // 
            // txtAssemblyFilePath
            // 
            this.txtAssemblyFilePath.Location = new System.Drawing.Point(111, 7);
            this.txtAssemblyFilePath.Name = "txtAssemblyFilePath";
            this.txtAssemblyFilePath.Size = new System.Drawing.Size(638, 20);
            this.txtAssemblyFilePath.TabIndex = 10;
            this.txtAssemblyFilePath.Validating += new System.ComponentModel.CancelEventHandler(this.txtAssemblyFilePath_Validating);
            // 
            // btnSelectAssembly
            // 
            this.btnSelectAssembly.AutoSize = true;
            this.btnSelectAssembly.CausesValidation = false;
            this.btnSelectAssembly.Location = new System.Drawing.Point(755, 5);
            this.btnSelectAssembly.Name = "btnSelectAssembly";
            this.btnSelectAssembly.Size = new System.Drawing.Size(26, 23);
            this.btnSelectAssembly.TabIndex = 20;
            this.btnSelectAssembly.Text = "...";
            this.btnSelectAssembly.UseVisualStyleBackColor = true;
            this.btnSelectAssembly.Click += new System.EventHandler(this.btnSelectAssembly_Click);
            // 
            // lblAssemblyFileName
            // 
            this.lblAssemblyFileName.AutoSize = true;
            this.lblAssemblyFileName.Location = new System.Drawing.Point(12, 10);
            this.lblAssemblyFileName.Name = "lblAssemblyFileName";
            this.lblAssemblyFileName.Size = new System.Drawing.Size(70, 13);
            this.lblAssemblyFileName.TabIndex = 4;
            this.lblAssemblyFileName.Text = "Assembly File";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 36);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(96, 13);
            this.label1.TabIndex = 5;
            this.label1.Text = "CLR Type (source)";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(407, 36);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(146, 13);
            this.label2.TabIndex = 6;
            this.label2.Text = "Service Contract (destination)";
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(625, 210);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 76;
            this.btnOk.Text = "Import";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.CausesValidation = false;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(706, 210);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 77;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // cmbServiceContracts
            // 
            this.cmbServiceContracts.DisplayMember = "Name";
            this.cmbServiceContracts.FormattingEnabled = true;
            this.cmbServiceContracts.Location = new System.Drawing.Point(559, 32);
            this.cmbServiceContracts.Name = "cmbServiceContracts";
            this.cmbServiceContracts.Size = new System.Drawing.Size(190, 21);
            this.cmbServiceContracts.TabIndex = 40;
            this.cmbServiceContracts.ValueMember = "Value";
            // 
            // lblDataContractsFile
            // 
            this.lblDataContractsFile.AutoSize = true;
            this.lblDataContractsFile.Location = new System.Drawing.Point(12, 63);
            this.lblDataContractsFile.Name = "lblDataContractsFile";
            this.lblDataContractsFile.Size = new System.Drawing.Size(92, 13);
            this.lblDataContractsFile.TabIndex = 12;
            this.lblDataContractsFile.Text = "Data Contract File";
            // 
            // btnSelectDataContractsFile
            // 
            this.btnSelectDataContractsFile.AutoSize = true;
            this.btnSelectDataContractsFile.CausesValidation = false;
            this.btnSelectDataContractsFile.Location = new System.Drawing.Point(755, 58);
            this.btnSelectDataContractsFile.Name = "btnSelectDataContractsFile";
            this.btnSelectDataContractsFile.Size = new System.Drawing.Size(26, 23);
            this.btnSelectDataContractsFile.TabIndex = 60;
            this.btnSelectDataContractsFile.Text = "...";
            this.btnSelectDataContractsFile.UseVisualStyleBackColor = true;
            this.btnSelectDataContractsFile.Click += new System.EventHandler(this.btnSelectDataContractsFile_Click);
            // 
            // txtDataContractsFileParth
            // 
            this.txtDataContractsFileParth.Location = new System.Drawing.Point(111, 60);
            this.txtDataContractsFileParth.Name = "txtDataContractsFileParth";
            this.txtDataContractsFileParth.Size = new System.Drawing.Size(638, 20);
            this.txtDataContractsFileParth.TabIndex = 50;
            this.txtDataContractsFileParth.Validating += new System.ComponentModel.CancelEventHandler(this.txtDataContractsFileParth_Validating);
            // 
            // ofdDataContracts
            // 
            this.ofdDataContracts.Filter = "Data contract models (*.datacontract)|*.datacontract";
            // 
            // cmbFaultContracts
            // 
            this.cmbFaultContracts.DisplayMember = "Name";
            this.cmbFaultContracts.FormattingEnabled = true;
            this.cmbFaultContracts.Location = new System.Drawing.Point(111, 87);
            this.cmbFaultContracts.Name = "cmbFaultContracts";
            this.cmbFaultContracts.Size = new System.Drawing.Size(277, 21);
            this.cmbFaultContracts.TabIndex = 70;
            this.cmbFaultContracts.ValueMember = "Value";
            // 
            // lblFaultContract
            // 
            this.lblFaultContract.AutoSize = true;
            this.lblFaultContract.Location = new System.Drawing.Point(12, 90);
            this.lblFaultContract.Name = "lblFaultContract";
            this.lblFaultContract.Size = new System.Drawing.Size(73, 13);
            this.lblFaultContract.TabIndex = 14;
            this.lblFaultContract.Text = "Fault Contract";
            // 
            // cmbType
            // 
            this.cmbType.DisplayMember = "Name";
            this.cmbType.FormattingEnabled = true;
            this.cmbType.Location = new System.Drawing.Point(111, 33);
            this.cmbType.Name = "cmbType";
            this.cmbType.Size = new System.Drawing.Size(277, 21);
            this.cmbType.TabIndex = 30;
            this.cmbType.ValueMember = "Value";
            this.cmbType.SelectedIndexChanged += new System.EventHandler(this.cmbType_SelectedIndexChanged);
            // 
            // chkSetReplyActionSameAsAction
            // 
            this.chkSetReplyActionSameAsAction.AutoSize = true;
            this.chkSetReplyActionSameAsAction.Checked = true;
            this.chkSetReplyActionSameAsAction.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkSetReplyActionSameAsAction.Location = new System.Drawing.Point(559, 129);
            this.chkSetReplyActionSameAsAction.Name = "chkSetReplyActionSameAsAction";
            this.chkSetReplyActionSameAsAction.Size = new System.Drawing.Size(177, 17);
            this.chkSetReplyActionSameAsAction.TabIndex = 110;
            this.chkSetReplyActionSameAsAction.Text = "Set ReplyAction same as Action";
            this.chkSetReplyActionSameAsAction.UseVisualStyleBackColor = true;
            // 
            // chkGenerateDummyRequestForMethodsWithoutParameters
            // 
            this.chkGenerateDummyRequestForMethodsWithoutParameters.AutoSize = true;
            this.chkGenerateDummyRequestForMethodsWithoutParameters.Checked = true;
            this.chkGenerateDummyRequestForMethodsWithoutParameters.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkGenerateDummyRequestForMethodsWithoutParameters.Location = new System.Drawing.Point(238, 152);
            this.chkGenerateDummyRequestForMethodsWithoutParameters.Name = "chkGenerateDummyRequestForMethodsWithoutParameters";
            this.chkGenerateDummyRequestForMethodsWithoutParameters.Size = new System.Drawing.Size(300, 17);
            this.chkGenerateDummyRequestForMethodsWithoutParameters.TabIndex = 90;
            this.chkGenerateDummyRequestForMethodsWithoutParameters.Text = "Generate dummy Request for Methods without parameters";
            this.chkGenerateDummyRequestForMethodsWithoutParameters.UseVisualStyleBackColor = true;
            // 
            // chkRemoveUnreferencedMessages
            // 
            this.chkRemoveUnreferencedMessages.AutoSize = true;
            this.chkRemoveUnreferencedMessages.Location = new System.Drawing.Point(238, 129);
            this.chkRemoveUnreferencedMessages.Name = "chkRemoveUnreferencedMessages";
            this.chkRemoveUnreferencedMessages.Size = new System.Drawing.Size(183, 17);
            this.chkRemoveUnreferencedMessages.TabIndex = 100;
            this.chkRemoveUnreferencedMessages.Text = "Remove unreferenced Messages";
            this.chkRemoveUnreferencedMessages.UseVisualStyleBackColor = true;
            // 
            // chkRemoveInexistentOperations
            // 
            this.chkRemoveInexistentOperations.AutoSize = true;
            this.chkRemoveInexistentOperations.Location = new System.Drawing.Point(15, 152);
            this.chkRemoveInexistentOperations.Name = "chkRemoveInexistentOperations";
            this.chkRemoveInexistentOperations.Size = new System.Drawing.Size(167, 17);
            this.chkRemoveInexistentOperations.TabIndex = 80;
            this.chkRemoveInexistentOperations.Text = "Remove inexistent Operations";
            this.chkRemoveInexistentOperations.UseVisualStyleBackColor = true;
            // 
            // chkSetIsOneWayDependingOnResponse
            // 
            this.chkSetIsOneWayDependingOnResponse.AutoSize = true;
            this.chkSetIsOneWayDependingOnResponse.Location = new System.Drawing.Point(559, 152);
            this.chkSetIsOneWayDependingOnResponse.Name = "chkSetIsOneWayDependingOnResponse";
            this.chkSetIsOneWayDependingOnResponse.Size = new System.Drawing.Size(209, 17);
            this.chkSetIsOneWayDependingOnResponse.TabIndex = 120;
            this.chkSetIsOneWayDependingOnResponse.Text = "Set IsOneWay depending on response";
            this.chkSetIsOneWayDependingOnResponse.UseVisualStyleBackColor = true;
            // 
            // chkSetIsWrappedDependingOnMessagePartCount
            // 
            this.chkSetIsWrappedDependingOnMessagePartCount.AutoSize = true;
            this.chkSetIsWrappedDependingOnMessagePartCount.Location = new System.Drawing.Point(559, 175);
            this.chkSetIsWrappedDependingOnMessagePartCount.Name = "chkSetIsWrappedDependingOnMessagePartCount";
            this.chkSetIsWrappedDependingOnMessagePartCount.Size = new System.Drawing.Size(216, 17);
            this.chkSetIsWrappedDependingOnMessagePartCount.TabIndex = 130;
            this.chkSetIsWrappedDependingOnMessagePartCount.Text = "Set IsWrapped depending on part count";
            this.chkSetIsWrappedDependingOnMessagePartCount.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.rbtTypeSelectorAllTypes);
            this.groupBox1.Controls.Add(this.rbtTypeSelectorInterfacesOnly);
            this.groupBox1.Location = new System.Drawing.Point(15, 188);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(373, 45);
            this.groupBox1.TabIndex = 140;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "CLR Types read from the Assembly File";
            // 
            // rbtTypeSelectorAllTypes
            // 
            this.rbtTypeSelectorAllTypes.AutoSize = true;
            this.rbtTypeSelectorAllTypes.Location = new System.Drawing.Point(215, 17);
            this.rbtTypeSelectorAllTypes.Name = "rbtTypeSelectorAllTypes";
            this.rbtTypeSelectorAllTypes.Size = new System.Drawing.Size(113, 17);
            this.rbtTypeSelectorAllTypes.TabIndex = 1;
            this.rbtTypeSelectorAllTypes.Text = "All Exported Types";
            this.rbtTypeSelectorAllTypes.UseVisualStyleBackColor = true;
            this.rbtTypeSelectorAllTypes.CheckedChanged += new System.EventHandler(this.rbtTypeSelectorAllTypes_CheckedChanged);
            // 
            // rbtTypeSelectorInterfacesOnly
            // 
            this.rbtTypeSelectorInterfacesOnly.AutoSize = true;
            this.rbtTypeSelectorInterfacesOnly.Checked = true;
            this.rbtTypeSelectorInterfacesOnly.Location = new System.Drawing.Point(27, 17);
            this.rbtTypeSelectorInterfacesOnly.Name = "rbtTypeSelectorInterfacesOnly";
            this.rbtTypeSelectorInterfacesOnly.Size = new System.Drawing.Size(141, 17);
            this.rbtTypeSelectorInterfacesOnly.TabIndex = 0;
            this.rbtTypeSelectorInterfacesOnly.TabStop = true;
            this.rbtTypeSelectorInterfacesOnly.Text = "Exported Interfaces Only";
            this.rbtTypeSelectorInterfacesOnly.UseVisualStyleBackColor = true;
            this.rbtTypeSelectorInterfacesOnly.CheckedChanged += new System.EventHandler(this.rbtTypeSelectorInterfacesOnly_CheckedChanged);
            // 
            // chkOverwriteSettingsForExistingElements
            // 
            this.chkOverwriteSettingsForExistingElements.AutoSize = true;
            this.chkOverwriteSettingsForExistingElements.Location = new System.Drawing.Point(15, 129);
            this.chkOverwriteSettingsForExistingElements.Name = "chkOverwriteSettingsForExistingElements";
            this.chkOverwriteSettingsForExistingElements.Size = new System.Drawing.Size(211, 17);
            this.chkOverwriteSettingsForExistingElements.TabIndex = 72;
            this.chkOverwriteSettingsForExistingElements.Text = "Overwrite Settings on existing Elements";
            this.chkOverwriteSettingsForExistingElements.UseVisualStyleBackColor = true;
            // 
            // chkAutoLayout
            // 
            this.chkAutoLayout.AutoSize = true;
            this.chkAutoLayout.Checked = true;
            this.chkAutoLayout.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkAutoLayout.Location = new System.Drawing.Point(423, 216);
            this.chkAutoLayout.Name = "chkAutoLayout";
            this.chkAutoLayout.Size = new System.Drawing.Size(178, 17);
            this.chkAutoLayout.TabIndex = 1450;
            this.chkAutoLayout.Text = "Perform Auto Layout after Import";
            this.chkAutoLayout.UseVisualStyleBackColor = true;
            // 
            // UIImportOptions
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(793, 242);
            this.Controls.Add(this.chkAutoLayout);
            this.Controls.Add(this.chkOverwriteSettingsForExistingElements);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.chkSetIsWrappedDependingOnMessagePartCount);
            this.Controls.Add(this.chkSetIsOneWayDependingOnResponse);
            this.Controls.Add(this.chkSetReplyActionSameAsAction);
            this.Controls.Add(this.chkGenerateDummyRequestForMethodsWithoutParameters);
            this.Controls.Add(this.chkRemoveUnreferencedMessages);
            this.Controls.Add(this.chkRemoveInexistentOperations);
            this.Controls.Add(this.cmbType);
            this.Controls.Add(this.cmbFaultContracts);
            this.Controls.Add(this.lblFaultContract);
            this.Controls.Add(this.btnSelectDataContractsFile);
            this.Controls.Add(this.txtDataContractsFileParth);
            this.Controls.Add(this.cmbServiceContracts);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lblAssemblyFileName);
            this.Controls.Add(this.btnSelectAssembly);
            this.Controls.Add(this.txtAssemblyFilePath);
            this.Controls.Add(this.lblDataContractsFile);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UIImportOptions";
            this.Text = "Import Operations From Assembly for Web Services Software Factory 2010";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.UIImportOptions_FormClosing);
            this.Load += new System.EventHandler(this.UIImportOptions_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #region Constructors

        /// <summary>
        /// InitializeComponent must run first, because the settings helper and the tooltips work on
        /// controls it creates. No file is read here; that waits for the Load event, so the
        /// controls are filled only once the form is shown.
        /// </summary>
        public UIImportOptions(Store serviceContractStore, ImportFromAssembly import)
        {
            InitializeComponent();
            _serviceContractStore = serviceContractStore;
            // The settings are scoped to the given store and a collection name taken from
            // resources, so the remembered choices travel with that store.
            _settingsHelper = new VSSettingsHelper(_serviceContractStore, Resources.Const_VSSettingsStoreCollection, false);
            SetTooltips();
        }
        private IContainer components = null;
        /// <summary>
        /// Set by FormClosing and never reset, so once the form starts closing the Validating
        /// handlers stay inert.
        /// </summary>
        private bool _formClosing = false;

        /// <summary>
        /// Each path box shares its tooltip text with its browse button, so both explain the same
        /// input.
        /// </summary>
        private void SetTooltips()
        {
            // Assembly File-Name
            toolTips.SetToolTip(txtAssemblyFilePath, Resources.Tooltip_AssemblyFilePath);
            toolTips.SetToolTip(btnSelectAssembly, Resources.Tooltip_AssemblyFilePath);
            // Data Contracts File-Name
            toolTips.SetToolTip(txtDataContractsFileParth, Resources.Tooltip_DataContractsFilePath);
            toolTips.SetToolTip(btnSelectDataContractsFile, Resources.Tooltip_DataContractsFilePath);
            // Data Type Name
            toolTips.SetToolTip(cmbType, Resources.Tooltip_DataTypeName);
            // Fault Contracts
            toolTips.SetToolTip(cmbFaultContracts, Resources.Tooltip_FaultContracts);
            // Service Contracts
            toolTips.SetToolTip(cmbServiceContracts, Resources.Tooltip_ServiceContracts);
            // Checkboxes
            toolTips.SetToolTip(chkGenerateDummyRequestForMethodsWithoutParameters, Resources.Tooltip_GenerateDummyRequestForMethodsWithoutParameters);
            toolTips.SetToolTip(chkOverwriteSettingsForExistingElements, Resources.Tooltip_OverwriteSettingsForExistingElements);
            toolTips.SetToolTip(chkRemoveInexistentOperations, Resources.Tooltip_RemoveInexistentOperations);
            toolTips.SetToolTip(chkRemoveUnreferencedMessages, Resources.Tooltip_RemoveUnreferencedMessages);
            toolTips.SetToolTip(chkSetReplyActionSameAsAction, Resources.Tooltip_SetReplyActionSameAsAction);
            toolTips.SetToolTip(chkSetIsOneWayDependingOnResponse, Resources.Tooltip_SetIsOneWayDependingOnResponse);
            toolTips.SetToolTip(chkSetIsWrappedDependingOnMessagePartCount, Resources.Tooltip_SetIsWrappedDependingOnMessagePartCount);
            // Type Selector
            toolTips.SetToolTip(rbtTypeSelectorInterfacesOnly, Resources.Tooltip_TypeSelectorInterfacesOnly);
            toolTips.SetToolTip(rbtTypeSelectorAllTypes, Resources.Tooltip_TypeSelectorAllTypes);
            toolTips.SetToolTip(chkAutoLayout, Resources.Tooltip_AutoLayout);
            // Accept and Cancel Buttons
            toolTips.SetToolTip(btnOk, Resources.Tooltip_ImportAcceptButton);
            toolTips.SetToolTip(btnCancel, Resources.Tooltip_ImportCancelButton);
        }
        #endregion
        #region Event Handlers

        private void UIImportOptions_Load(object sender, EventArgs e)
        {
            LoadServiceContracts();
            LoadSettings();
            // Order matters. Service contracts must be listed before the assembly is read, because
            // choosing a type preselects a service contract in that combo. The assembly is read
            // before the data contract file so that the fault lookup in LoadFaultContracts sees
            // the service contract already chosen.
            if (IsFilePathValid(txtAssemblyFilePath.Text))
            {
                // The dialog is seeded with the remembered path even when the file is gone, so
                // browsing can start from it.
                ofdAssemblyFile.FileName = txtAssemblyFilePath.Text;
                // A remembered file that no longer exists is skipped silently here; reading it
                // would pop up a "file not found" error as the dialog opens.
                if (File.Exists(txtAssemblyFilePath.Text))
                    txtAssemblyFilePath_Validating(null, null);
            }
            // A path with invalid characters skips this block entirely, leaving the fault combo
            // unbound.
            if (IsFilePathValid(txtDataContractsFileParth.Text))
            {
                ofdDataContracts.FileName = txtDataContractsFileParth.Text;
                if (File.Exists(txtDataContractsFileParth.Text))
                    txtDataContractsFileParth_Validating(null, null);
            }
        }

        /// <summary>
        /// A cancelled dialog leaves the text and the combos untouched. ReadAssemblyData is called
        /// directly because setting Text from code does not raise Validating.
        /// </summary>
        private void btnSelectAssembly_Click(object sender, EventArgs e)
        {
            // Opens the file dialog at the path currently typed in the box.
            ofdAssemblyFile.FileName = AssemblyFileName;
            if (ofdAssemblyFile.ShowDialog() == DialogResult.OK)
            {
                txtAssemblyFilePath.Text = ofdAssemblyFile.FileName;
                ReadAssemblyData(txtAssemblyFilePath.Text);
            }
        }

        /// <summary>
        /// Works like the assembly browse button, but rebuilds the fault combo instead of the type
        /// combo.
        /// </summary>
        private void btnSelectDataContractsFile_Click(object sender, EventArgs e)
        {
            ofdDataContracts.FileName = DataContractsFileName;
            if (ofdDataContracts.ShowDialog() == DialogResult.OK)
            {
                txtDataContractsFileParth.Text = ofdDataContracts.FileName;
                ReadDataContractsData(txtDataContractsFileParth.Text);
            }
        }

        /// <summary>
        /// When validation fails, ValidateAllData has already shown its message box, and the dialog
        /// stays open for corrections.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            // Settings are saved only for a valid selection. Setting DialogResult closes the modal
            // dialog.
            if (ValidateAllData())
            {
                SaveSettings();
                DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// An index of 0 (placeholder) is handled too, which clears the service contract selection;
        /// -1 means no item at all.
        /// </summary>
        private void cmbType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cmbType.SelectedIndex >= 0)
                SetServiceContractFromDataType();
        }
        #endregion
        #region Form Behavior

        /// <summary>
        /// Keys must match those read in LoadSettings. Both radio button states are stored so the
        /// pair restores consistently.
        /// </summary>
        private void SaveSettings()
        {
            // Paths are stored as typed, even when the file no longer exists. Load decides later
            // whether to read them again.
            _settingsHelper.Set<string>("AssemblyFileName", AssemblyFileName);
            _settingsHelper.Set<string>("DataContractsFileName", DataContractsFileName);
            _settingsHelper.Set<bool>("OverwriteSettingsForExistingElements", OverwriteSettingsForExistingElements);
            _settingsHelper.Set<bool>("RemoveInexistentOperations", RemoveInexistentOperations);
            _settingsHelper.Set<bool>("RemoveUnreferencedMessages", RemoveUnreferencedMessages);
            _settingsHelper.Set<bool>("SetReplyActionSameAsAction", SetReplyActionSameAsAction);
            _settingsHelper.Set<bool>("SetIsOneWayDependingOnResponse", SetIsOneWayDependingOnResponse);
            _settingsHelper.Set<bool>("SetIsWrappedDependingOnMessagePartCount", SetIsWrappedDependingOnMessagePartCount);
            _settingsHelper.Set<bool>("TypeSelectorInterfacesOnly", TypeSelectorInterfacesOnly);
            _settingsHelper.Set<bool>("TypeSelectorAllTypes", TypeSelectorAllTypes);
            _settingsHelper.Set<bool>("AutoLayout", AutoLayout);
            _settingsHelper.Set<bool>("GenerateDummyRequestForMethodsWithoutParameters", GenerateDummyRequestForMethodsWithoutParameters);
        }

        /// <summary>
        /// Only keys found in the store overwrite the designer defaults. On the first run the
        /// checked defaults set in InitializeComponent stay.
        /// </summary>
        private void LoadSettings()
        {
            string assemblyFileName;
            if (_settingsHelper.TryGet<string>("AssemblyFileName", out assemblyFileName))
                txtAssemblyFilePath.Text = assemblyFileName;
            string dataContractsFileName;
            if (_settingsHelper.TryGet<string>("DataContractsFileName", out dataContractsFileName))
                txtDataContractsFileParth.Text = dataContractsFileName;
            bool overwriteSettingsForExistingElements;
            if (_settingsHelper.TryGet<bool>("OverwriteSettingsForExistingElements", out overwriteSettingsForExistingElements))
                chkOverwriteSettingsForExistingElements.Checked = overwriteSettingsForExistingElements;
            bool removeInexistentOperations;
            if (_settingsHelper.TryGet<bool>("RemoveInexistentOperations", out removeInexistentOperations))
                chkRemoveInexistentOperations.Checked = removeInexistentOperations;
            bool removeUnreferencedMessages;
            if (_settingsHelper.TryGet<bool>("RemoveUnreferencedMessages", out removeUnreferencedMessages))
                chkRemoveUnreferencedMessages.Checked = removeUnreferencedMessages;
            bool setReplyActionSameAsAction;
            if (_settingsHelper.TryGet<bool>("SetReplyActionSameAsAction", out setReplyActionSameAsAction))
                chkSetReplyActionSameAsAction.Checked = setReplyActionSameAsAction;
            bool setIsOneWayDependingOnResponse;
            if (_settingsHelper.TryGet<bool>("SetIsOneWayDependingOnResponse", out setIsOneWayDependingOnResponse))
                chkSetIsOneWayDependingOnResponse.Checked = setIsOneWayDependingOnResponse;
            bool setIsWrappedDependingOnMessagePartCount;
            if (_settingsHelper.TryGet<bool>("SetIsWrappedDependingOnMessagePartCount", out setIsWrappedDependingOnMessagePartCount))
                chkSetIsWrappedDependingOnMessagePartCount.Checked = setIsWrappedDependingOnMessagePartCount;
            bool typeSelectorInterfacesOnly;
            // The assembly path is restored above, so a change of radio state here raises
            // CheckedChanged, which reads the assembly before Load's own read.
            if (_settingsHelper.TryGet<bool>("TypeSelectorInterfacesOnly", out typeSelectorInterfacesOnly))
                rbtTypeSelectorInterfacesOnly.Checked = typeSelectorInterfacesOnly;
            bool typeSelectorAllTypes;
            if (_settingsHelper.TryGet<bool>("TypeSelectorAllTypes", out typeSelectorAllTypes))
                rbtTypeSelectorAllTypes.Checked = typeSelectorAllTypes;
            bool autoLayout;
            if (_settingsHelper.TryGet<bool>("AutoLayout", out autoLayout))
                chkAutoLayout.Checked = autoLayout;

            bool generateDummyRequestForMethodsWithoutParameters;
            if (_settingsHelper.TryGet<bool>("GenerateDummyRequestForMethodsWithoutParameters", out generateDummyRequestForMethodsWithoutParameters))
                chkGenerateDummyRequestForMethodsWithoutParameters.Checked = generateDummyRequestForMethodsWithoutParameters;

        }

        /// <summary>
        /// Closes without calling SaveSettings, so changes made in this session are not remembered.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Collects every problem into one message box instead of stopping at the first. Index 0 in
        /// each combo is the placeholder, so a SelectedIndex of 0 or -1 counts as nothing chosen.
        /// The data contract file is checked only when a real fault contract is selected; otherwise
        /// it is optional.
        /// </summary>
        private bool ValidateAllData()
        {
            StringBuilder sb = new StringBuilder();
            // Assembly data
            if (String.IsNullOrEmpty(AssemblyFileName))
                sb.AppendLine(String.Format(Resources.Error_MustSelectAnAssembly));
            else
                ValidateFile(AssemblyFileName, sb, false);
            // Data Type is required
            if (cmbType.SelectedIndex <= 0)
                sb.AppendLine(String.Format(Resources.Error_MustSelectDataType));
            // Service Contract is required
            if (cmbServiceContracts.SelectedIndex <= 0)
                sb.AppendLine(String.Format(Resources.Error_MustSelectServiceContract));
            // DataContract data, if file was selected
            if (cmbFaultContracts.SelectedIndex > 0)
                ValidateFile(DataContractsFileName, sb, false);
            // error metter
            if (sb.Length > 0)
            {
                // For example, an empty assembly path with nothing chosen yields three lines: the
                // assembly error, the type error and the service contract error. The fault check
                // is skipped because its index is not above 0.
                ShowError(sb.ToString());
                return false;
            }
            return true;
        }

        private void txtAssemblyFilePath_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Validating also fires when focus leaves the box as the form closes; the flag
            // prevents file reads and error boxes at that point. Each time focus leaves a
            // non-empty box, the dependent combo is rebuilt and its selection reset.
            if (!_formClosing)
                if (!string.IsNullOrEmpty(txtAssemblyFilePath.Text))
                    ReadAssemblyData(txtAssemblyFilePath.Text);
        }

        private void txtDataContractsFileParth_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Works like the assembly handler: a closing form skips the read, and an empty box
            // leaves the fault combo as it was.
            if (!_formClosing)
                if (!string.IsNullOrEmpty(txtDataContractsFileParth.Text))
                    ReadDataContractsData(txtDataContractsFileParth.Text);
        }

        private void UIImportOptions_FormClosing(object sender, FormClosingEventArgs e)
        {
            // From here on, both Validating handlers return without reading files or showing
            // errors.
            _formClosing = true;
        }
        #endregion
        // Validations
        public bool IsFilePathValid(string fileName)
        {
            // True when the path has no invalid path characters; an empty string passes. It does
            // not check that the file exists. fileName must not be null.
            return Path.GetInvalidPathChars().Where(myChar => fileName.Contains(myChar)).Count() == 0;
        }


        // Fill Combo Box
        private void LoadServiceContracts()
        {
            // Called once from Load, so contracts added to the store while the dialog is open do
            // not appear.
            LoadCombo(cmbServiceContracts, ServiceFactoryModelHelper.GetServiceContracts(_serviceContractStore));
        }
        private void LoadCombo<T>(ComboBox combo, IEnumerable<T> items)
        {
            List<NamedItem<T>> comboItems = new List<NamedItem<T>>();
            // Index 0 is always a placeholder holding default(T). For the reference types used
            // here that is null, so its Name shows Option_Select and its SelectedValue is null.
            comboItems.Add(new NamedItem<T>() { Value = default(T) });
            foreach (T item in items)
            {
                comboItems.Add(new NamedItem<T>() { Value = item });
            }
            // Assigning DataSource replaces any earlier list and normally leaves the first item,
            // the placeholder, current. Callers that want another item set SelectedIndex
            // afterwards.
            combo.DataSource = comboItems;
        }

        /// <summary>
        /// Matches Name case-insensitively and falls back to the placeholder when the name is empty
        /// or not found. T must be the same item type that LoadCombo used for this combo.
        /// </summary>
        private void SetComboByDisplayName<T>(ComboBox combo, string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                combo.SelectedIndex = 0;
                return;
            }
            // A combo that was never bound is left unchanged.
            if (combo.DataSource != null)
            {
                List<NamedItem<T>> items = combo.DataSource as List<NamedItem<T>>;
                int selectedIndex = 0;
                // For example, with items [placeholder, Orders, Customers] and name "orders", the
                // loop stops at i = 1. With name "Billing" nothing matches and the index stays 0.
                for (int i = 0; i < items.Count; i++)
                {
                    if (string.Equals(items[i].Name, name, StringComparison.InvariantCultureIgnoreCase))
                    {
                        selectedIndex = i;
                        break;
                    }
                }
                combo.SelectedIndex = selectedIndex;
            }
        }
        // Load Comboboxes based on upper level comboboxes or textboxes
        private void LoadTypes(string assemblyFilePath)
        {
            // TypeSelectorMethod is read at call time, so the current radio button decides whether
            // only interfaces or all exported types are listed.
            LoadCombo(cmbType, ImportFromAssembly.GetDataTypesToImportFrom(assemblyFilePath, TypeSelectorMethod).ToList());
        }

        private void LoadFaultContracts(string dataContractFileName)
        {
            try
            {
                IEnumerable<SFDC.FaultContract> faults;
                // The data contract model is loaded into its own store, apart from the service
                // contract store, only to list its fault contracts.
                using (Store tempStore = ServiceFactoryModelHelper.CreateStore<SFDC.DataContractDslDomainModel>())
                {
                    SFDC.DataContractModel dataContractModel = ServiceFactoryModelHelper.LoadDataContractModel(tempStore, dataContractFileName);
                    faults = dataContractModel.Contracts.Where(myContract => myContract is SFDC.FaultContract).Select(myContract => myContract as SFDC.FaultContract);
                    // The list is materialized inside the using block, while the temporary store
                    // is still open. Deferred LINQ would otherwise enumerate after disposal.
                    LoadCombo(cmbFaultContracts, faults.ToList());
                }
                SFSC.ServiceContract serviceContract = ServiceFactoryModelHelper.GetServiceContract(_serviceContractStore, ServiceContractName);
                // ServiceContractName is null while the placeholder is selected, so no fault is
                // preselected then.
                if (serviceContract != null)
                {
                    // The cast relies on LoadCombo having just bound a List of NamedItem of
                    // FaultContract to this combo above.
                    List<NamedItem<SFDC.FaultContract>> faultItems = this.cmbFaultContracts.DataSource as List<NamedItem<SFDC.FaultContract>>;
                    // Preselects the first fault, across all operations of the selected service
                    // contract, whose name matches a fault contract in the file, ignoring case.
                    SFSC.Fault candidateFault = serviceContract.Operations.SelectMany(myOperation => myOperation.Faults).Where(myFault =>
                        faultItems.Count(myFaultItem => string.Equals(myFaultItem.Name, myFault.Name, StringComparison.InvariantCultureIgnoreCase)) > 0).FirstOrDefault();

                    // If nothing matches, the combo keeps the selection LoadCombo left. For
                    // example, if the contract's operations use OrderFault and AuthFault and the
                    // file defines only authfault, AuthFault is preselected.
                    if (candidateFault != null) SetComboByDisplayName<SFDC.FaultContract>(this.cmbFaultContracts, candidateFault.Name);
                }
            }
            catch (Exception ex)
            {
                // Any load failure is logged and reported, and the dialog stays open. The fault
                // combo keeps its earlier contents if the failure happens before it is refilled.
                Logger.Write(ex);
                // A null path is shown as the literal text null, so the message still formats.
                ShowError(String.Format(Resources.Error_CouldNotLoadDataContractFile,
                    dataContractFileName ?? "null", ex.Message));
            }
        }
        // After setting value for each combo and textbox it validate the data and populate the dependent comboboxes and textboxes
        private bool ReadAssemblyData(string assemblyFilePath)
        {
            // The one-argument ValidateFile shows its own error box. A bad path therefore reports
            // once, and the type combo keeps its previous contents.
            if (ValidateFile(assemblyFilePath))
            {
                LoadTypes(assemblyFilePath);
                // The list always starts with the placeholder, so a count of 2 means exactly one
                // matching type, and that type is preselected. With 3 types the count is 4 and the
                // placeholder stays selected. A count of 1 means no type matched the filter.
                List<NamedItem<Type>> types = cmbType.DataSource as List<NamedItem<Type>>;
                // Be helpful only when source has uniques Type avoiding empty row
                cmbType.SelectedIndex = types.Count == 2 ? 1 : 0;
                // if found only empty row, show the error
                if (types.Count == 1) ShowMessage(Resources.Message_DataTypeNotFoundInAssembly);
                // Called explicitly because SelectedIndexChanged is raised only when the index
                // actually changes, e.g. not when it stays at 0 after a reload.
                SetServiceContractFromDataType();
                return true;
            }
            return false; // Set validation problem
        }

        /// <summary>
        /// Only the contract name derived from the type by ImportFromAssembly is used, matched
        /// against the displayed contract names. No type, or no match, resets the contract combo to
        /// the placeholder.
        /// </summary>
        private void SetServiceContractFromDataType()
        {
            // select service contract by datatype
            Type type = cmbType.SelectedValue as Type;
            if (type == null)
                SetComboByDisplayName<SFSC.ServiceContract>(cmbServiceContracts, string.Empty);
            else
            {
                string serviceContractName = ImportFromAssembly.GetServiceContractNameFromTypeName(type);
                SetComboByDisplayName<SFSC.ServiceContract>(cmbServiceContracts, serviceContractName);
            }
        }

        /// <summary>
        /// On a bad path ValidateFile has already shown the error, and the fault combo is left as
        /// it was.
        /// </summary>
        private bool ReadDataContractsData(string dataContractsFilePath)
        {
            if (ValidateFile(dataContractsFilePath))
            {
                LoadFaultContracts(dataContractsFilePath);
                return true;
            }
            return false; // Set validation problem
        }
        // Generic File Validation for mandatory and optional controls
        private bool ValidateFile(string filePath)
        {
            // Used by the interactive reads. It shows the error at once and collects nothing,
            // while ValidateAllData uses the collecting form with showError false.
            return ValidateFile(filePath, null, true);
        }
        /// <summary>
        /// Two modes: append the message to the messages builder when one is given, and/or show it
        /// at once when showError is set. It stops at the first failure, so each path yields at
        /// most one message.
        /// </summary>
        private bool ValidateFile(string filePath, StringBuilder messages, bool showError)
        {
            string message;
            if (!IsFilePathValid(filePath))
            {
                message = String.Format(Resources.Error_InvalidFileName, filePath);
                if (messages != null)
                    messages.AppendLine(message);
                if (showError)
                    ShowError(message);
                return false;
            }
            // An empty path passes the character check above but fails here, because File.Exists
            // returns false for it.
            if (!File.Exists(filePath))
            {
                message = String.Format(Resources.Error_FileNotFound, filePath);
                if (messages != null)
                    messages.AppendLine(message);
                if (showError)
                    ShowError(message);
                return false;
            }
            return true;
        }
        // Generic error show
        private DialogResult ShowError(string message)
        {
            // The form title is used as the caption. With only an OK button, the returned result
            // is the button that closed the box.
            return MessageBox.Show(message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        // Generic message show
        private DialogResult ShowMessage(string message)
        {
            // Same as ShowError, but uses the information icon; it reports a loaded assembly that
            // yielded no matching types.
            return MessageBox.Show(message, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        #region Properties
        /// <summary>
        /// Returns the raw box text, which may be empty or point to a missing file until
        /// ValidateAllData has passed.
        /// </summary>
        public string AssemblyFileName { get { return txtAssemblyFilePath.Text; } }

        public string DataContractsFileName { get { return txtDataContractsFileParth.Text; } }

        public bool OverwriteSettingsForExistingElements { get { return chkOverwriteSettingsForExistingElements.Checked; } }

        public bool RemoveUnreferencedMessages { get { return chkRemoveUnreferencedMessages.Checked; } }

        public bool RemoveInexistentOperations { get { return chkRemoveInexistentOperations.Checked; } }

        public bool GenerateDummyRequestForMethodsWithoutParameters { get { return chkGenerateDummyRequestForMethodsWithoutParameters.Checked; } }

        /// <summary>
        /// If true sets operation reply ActionId to same value of Action ID.
        /// </summary>
        public bool SetReplyActionSameAsAction { get { return chkSetReplyActionSameAsAction.Checked; } }

        public bool SetIsOneWayDependingOnResponse { get { return chkSetIsOneWayDependingOnResponse.Checked; } }

        public bool SetIsWrappedDependingOnMessagePartCount { get { return chkSetIsWrappedDependingOnMessagePartCount.Checked; } }

        /// <summary>
        /// The two radios sit in one group box, so in normal use exactly one of this and
        /// TypeSelectorAllTypes is true.
        /// </summary>
        public bool TypeSelectorInterfacesOnly { get { return rbtTypeSelectorInterfacesOnly.Checked; } }
        public bool TypeSelectorAllTypes { get { return rbtTypeSelectorAllTypes.Checked; }}
        /// <summary>
        /// Checked by default in the designer; only a stored setting overrides that.
        /// </summary>
        public bool AutoLayout { get { return chkAutoLayout.Checked; } }
        /// <summary>
        /// Interfaces only keeps types where IsInterface is true; otherwise every exported type
        /// passes.
        /// </summary>
        public Func<Type, bool> TypeSelectorMethod { get { return TypeSelectorInterfacesOnly ? (Func<Type, bool>)(myType => myType.IsInterface) : myType => true; } }
        /// <summary>
        /// Null while the placeholder is selected.
        /// </summary>
        public string ServiceContractName { get { return cmbServiceContracts.SelectedIndex > 0 ? (cmbServiceContracts.SelectedValue as SF2010.ServiceContracts.ServiceContract).Name : null; } }
        /// <summary>
        /// Null while the placeholder is selected.
        /// </summary>
        public string FaultContractName { get { return cmbFaultContracts.SelectedIndex > 0 ? (cmbFaultContracts.SelectedValue as SFDC.Contract).Name : null; } }
        /// <summary>
        /// Meant for use after ValidateAllData has confirmed a real type; with the placeholder
        /// selected, SelectedValue is null.
        /// </summary>
        public string TypeName { get { return ((Type)cmbType.SelectedValue).FullName; } }
        #endregion
        #region ComboBox Provider Classes
        /// <summary>
        /// Combo item wrapper. Value holds the model element or CLR type, and Name feeds
        /// DisplayMember.
        /// </summary>
        private class NamedItem<T>
        {
            private T _value;
            public T Value
            {
                get { return _value; }
                set { _value = value; }
            }

            #region Name
            public string Name
            {
                get
                {
                    // Computed on each read, so the displayed text follows the wrapped element's
                    // current Name.
                    return Value == null ? Resources.Option_Select : GetName(Value);
                }
            }
            /// <summary>
            /// The lookup uses typeof(T), the static item type, not the runtime type of Value.
            /// </summary>
            private string GetName(T Value)
            {
                // Reads a public property called Name by reflection, so T must expose one; Type,
                // ServiceContract and FaultContract all do. Otherwise InvalidDataException is
                // thrown when the combo shows the item.
                PropertyInfo nameProperty = typeof(T).GetProperty("Name");
                if (nameProperty != null)
                    return (string)nameProperty.GetValue(Value, null);
                else
                    throw new InvalidDataException(String.Format(Resources.Exception_PropertyNotFound, typeof(T).FullName, "Name"));
            }
            #endregion
        }
        #endregion

        /// <summary>
        /// Switching between the two radio buttons raises CheckedChanged on both, so the type list
        /// is rebuilt for each event.
        /// </summary>
        private void rbtTypeSelectorInterfacesOnly_CheckedChanged(object sender, EventArgs e)
        {
            // Each reread rebuilds the type list, resets the type and contract selection, and
            // shows any file error again, once per event.
            if (!string.IsNullOrEmpty(txtAssemblyFilePath.Text))
                ReadAssemblyData(txtAssemblyFilePath.Text);
        }

        private void rbtTypeSelectorAllTypes_CheckedChanged(object sender, EventArgs e)
        {
            // The radio that became unchecked also lands here, so one switch reads the assembly
            // twice. With an empty path box nothing is read.
            if (!string.IsNullOrEmpty(txtAssemblyFilePath.Text))
                ReadAssemblyData(txtAssemblyFilePath.Text);
        }

        

    }
}
