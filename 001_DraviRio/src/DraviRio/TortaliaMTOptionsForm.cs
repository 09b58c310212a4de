/*
 * Options dialog where the user enters a base URL and API key, connects to the MT service, picks a
 * group and engines, and sets file logging. OnLoad copies the plugin's Options into the controls
 * and calls UpdateFormValues. That method fetches the groups and the engine list, resolves which
 * group to show, and calls UpdateEngines. UpdateEngines rebuilds selectableEnginesDictionary, the
 * per-engine selection state shared by the checkbox handler, ManageEngineSelection and the list
 * rebuild; the ListView only mirrors it. On OK, FormClosing writes engines, group and text
 * settings back to Options, or cancels the close and shows a message. Options must be set before
 * the form loads.
 */
using Tortalia_JSONclasses;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using RentaZo.MTInterfaces;
using RentaZo.Tortalia.src.Models;

namespace DraviRio
{
    /// <summary>
    /// Options dialog for the MT plugin.
    /// </summary>
    public class TortaliaMTOptionsForm : Form
    {
        /// <summary>
        /// Used only to open help, and only when it also implements IEnvironment2.
        /// </summary>
        private IEnvironment environment;
        /// <summary>
        /// After each successful Connect this starts with the id -1 "All" entry, and it maps the
        /// combo box's integer value back to an EngineGroup.
        /// </summary>
        private List<EngineGroup> groups = new List<EngineGroup>();
        /// <summary>
        /// Engines of the currently shown group with their instances; SetEngines and
        /// CheckInstanceCount read its keys.
        /// </summary>
        private Dictionary<Engine, List<EngineInstance>> engines;
        /// <summary>
        /// Filled by GetEngines with group id -1 and given to the group resolver and to
        /// GetEnginesWithInstances.
        /// </summary>
        private List<Engine> allEnginesAcrossGroups = new List<Engine>();
        /// <summary>
        /// Keyed by engine UUID, which is also the Name of each ListViewItem, so list items map
        /// back to their state entry.
        /// </summary>
        private Dictionary<string, SelectableEngine> selectableEnginesDictionary;

        private System.ComponentModel.IContainer components = null;
        private Button btnOK;
        private Button btnCancel;
        private TextBox tbBaseURL;
        private Label lblBaseURL;
        private CheckBox cbLogEnabled;
        private Label lblAPIKey;
        private TextBox tbAPIKey;
        private Label tbAPIKeyValidation;
        private Button btnValidate;
        private Label lblEngine;
        private VScrollBar formScrollBar;
        private ListView lvEngines;
        private ColumnHeader lvColumnHeader;
        private ListViewGroup lvgAvailableEngines;
        private ListViewGroup lvgSelectedEngines;
        private ComboBox cbGroups;
        private Label lblGroup;
        private Label lblLogFile;
        private TextBox tbLogPath;
        private Button btnHelp;
        private GroupBox gbLogIn;
        private GroupBox gbGroupEngine;
        private GroupBox gbLogEvents;

        /// <summary>
        /// InitializeComponent must run before LocalizeContent, because it creates the controls
        /// whose texts are replaced.
        /// </summary>
        public TortaliaMTOptionsForm(IEnvironment environment)
        {
            InitializeComponent();
            this.environment = environment;
            LocalizeContent();
        }

        /// <summary>
        /// The Options property will be set by the plugin when the dialog box is created.
        /// </summary>
        public TortaliaMTOptions Options { get; set; }

        /// <summary>
        /// The custom OnLoad event fills in values when the dialog pops up
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            //setup the log so we can get to it later
            Log.InitializeLog(Options);

            // The handler is detached while Checked is set from Options, so loading values neither
            // rewrites Options nor reinitializes the log. Setting the two text boxes still raises
            // their TextChanged handlers, which turn OK off until UpdateFormValues below
            // validates.
            cbLogEnabled.CheckedChanged -= chLogEnabled_CheckedChanged;
            tbBaseURL.Text = Options.GeneralSettings.BaseURL;
            tbAPIKey.Text = Options.SecureSettings.APIKey;
            tbLogPath.Text = Options.GeneralSettings.logPath;
            cbLogEnabled.Checked = Options.GeneralSettings.logEnabled;
            tbLogPath.Enabled = Options.GeneralSettings.logEnabled;
            // This must come after the text boxes are filled, because it reads them to contact the
            // service; with either box empty it only shows the missing-field message.
            UpdateFormValues();
            cbLogEnabled.CheckedChanged += chLogEnabled_CheckedChanged;
        }

        /// <summary>
        /// Replaces the designer's default texts, including the two ListView group headers, with
        /// resource strings.
        /// </summary>
        private void LocalizeContent()
        {
            Text = LocalizationHelper.Instance.GetResourceString("OptionsFormCaption");
            lblBaseURL.Text = LocalizationHelper.Instance.GetResourceString("BaseURLLabelText");
            lblAPIKey.Text = LocalizationHelper.Instance.GetResourceString("APIKeyLabelText");
            btnOK.Text = LocalizationHelper.Instance.GetResourceString("OkButtonText");
            btnCancel.Text = LocalizationHelper.Instance.GetResourceString("CancelButtonText");
            btnHelp.Text = LocalizationHelper.Instance.GetResourceString("HelpButtonText");
            cbLogEnabled.Text = LocalizationHelper.Instance.GetResourceString("chLogEnabledText");
            lblEngine.Text = LocalizationHelper.Instance.GetResourceString("EngineLabelText");
            gbLogIn.Text = LocalizationHelper.Instance.GetResourceString("GbLogInText");
            gbGroupEngine.Text = LocalizationHelper.Instance.GetResourceString("GbGroupEngineText");
            gbLogEvents.Text = LocalizationHelper.Instance.GetResourceString("GbLogEventsText");
            btnValidate.Text = LocalizationHelper.Instance.GetResourceString("BtnValidateText");
            lvgSelectedEngines.Header = LocalizationHelper.Instance.GetResourceString("LvgSelectedEngines");
            lvgAvailableEngines.Header = LocalizationHelper.Instance.GetResourceString("LvgAvailableEngines");
            lblLogFile.Text = LocalizationHelper.Instance.GetResourceString("LblLogFileText");
            lblGroup.Text = LocalizationHelper.Instance.GetResourceString("LblGroupText");
        }

        /// <summary>
        /// If the user clicked OK, read out the fields from the dialog box and set the options accordingly.
        /// </summary>
        private void TortaliaMTOptionsForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Options are changed only on an OK that closes the dialog. SetEngines and SetGroup
            // can still cancel the close, and SetEngines writes only a valid selection.
            if (this.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                // SetEngines runs first; if it cancels the close, the group and the text settings
                // are not written at all.
                SetEngines(ref e);
                if (!e.Cancel)
                    SetGroup(ref e);
                if (!e.Cancel)
                {
                    Options.GeneralSettings.BaseURL = this.tbBaseURL.Text;
                    Options.SecureSettings.APIKey = this.tbAPIKey.Text;
                    Options.GeneralSettings.logEnabled = this.cbLogEnabled.Checked;
                    Options.GeneralSettings.logPath = this.tbLogPath.Text;
                }
            }
        }

        /// <summary>
        /// Writes the logging settings into Options at once and reinitializes the log, so the
        /// change takes effect while the dialog is open, and nothing here undoes it on Cancel.
        /// </summary>
        private void chLogEnabled_CheckedChanged(object sender, EventArgs e)
        {
            Options.GeneralSettings.logEnabled = cbLogEnabled.Checked;
            Options.GeneralSettings.logPath = tbLogPath.Text;
            tbLogPath.Enabled = Options.GeneralSettings.logEnabled;

            //reinitialize log
            Log.InitializeLog(Options);
        }

        /// <summary>
        /// Any edit means the shown groups and engines may not match the key, so OK stays off until
        /// Connect succeeds again. This handler only turns Connect on; UpdateFormValues turns it
        /// off when a field is empty.
        /// </summary>
        private void tbAPIKey_TextChanged(object sender, EventArgs e)
        {
            btnOK.Enabled = false;
            if (!String.IsNullOrEmpty(tbAPIKey.Text) && !String.IsNullOrEmpty(tbBaseURL.Text))
            {
                btnValidate.Enabled = true;
            }
        }
        /// <summary>
        /// Same rule as the API key handler: editing the URL disables OK until a new Connect.
        /// </summary>
        private void tbBaseURL_TextChanged(object sender, EventArgs e)
        {
            btnOK.Enabled = false;
            if (!String.IsNullOrEmpty(tbAPIKey.Text) && !String.IsNullOrEmpty(tbBaseURL.Text))
            {
                btnValidate.Enabled = true;
            }
        }

        private void btnValidate_Click(object sender, EventArgs e)
        {
            UpdateFormValues();
        }

        private void UpdateFormValues()
        {
            try
            {
                if (String.IsNullOrEmpty(tbAPIKey.Text) || String.IsNullOrEmpty(tbBaseURL.Text))
                {
                    tbAPIKeyValidation.Text = LocalizationHelper.Instance.GetResourceString("TbAPIKeyValidationBaseUrl");
                    tbAPIKeyValidation.ForeColor = ColorTranslator.FromHtml("#ED2727");
                    btnOK.Enabled = false;
                    btnValidate.Enabled = false;
                }
                else
                {
                    // Detached so that binding the new data source and setting SelectedValue do
                    // not each run UpdateEngines; the engine list is built once, explicitly,
                    // further down.
                    cbGroups.SelectedValueChanged -= cbGroups_SelectedValueChanged;
                    this.groups = new List<EngineGroup>();
                    // The pseudo-group id -1 is the same id passed to GetEngines below to fill
                    // allEnginesAcrossGroups.
                    this.groups.Add(new EngineGroup() { id = -1, name = "All" });
                    var userGroups = TortaliaMTServiceHelper.GetGroups(tbAPIKey.Text, tbBaseURL.Text);
                    // With no user groups only the "All" entry remains, and the combo box is
                    // disabled.
                    if (userGroups.Count > 0)
                    {
                        this.groups.AddRange(userGroups);
                        cbGroups.Enabled = true;
                    }
                    else
                    {
                        cbGroups.Enabled = false;
                    }
                    cbGroups.DisplayMember = "Value";
                    cbGroups.ValueMember = "Key";
                    // Binding a Dictionary makes each item a KeyValuePair<int,string>, hence the
                    // "Key"/"Value" member names and the cast in cbGroups_DrawItem. ToDictionary
                    // throws on a duplicate group id, which ends in the catch below.
                    cbGroups.DataSource = new BindingSource(this.groups.ToDictionary(x => x.id, x => x.name), null);

                    this.allEnginesAcrossGroups = TortaliaMTServiceHelper.GetEngines(tbAPIKey.Text, tbBaseURL.Text, -1);

                    // The resolver picks the group from the saved Engines and the full engine
                    // list; the same id drives both the combo selection and UpdateEngines, so the
                    // two agree.
                    var resolvedGroupId = TortaliaMTGroupResolver.ResolveGroupId(this.groups, Options.GeneralSettings.Engines, this.allEnginesAcrossGroups);
                    cbGroups.SelectedValue = resolvedGroupId;
                    cbGroups.SelectedValueChanged += cbGroups_SelectedValueChanged;

                    UpdateEngines(resolvedGroupId);
                    ChangeEngineLabelText();
                    btnOK.Enabled = true;
                    tbAPIKeyValidation.Text = LocalizationHelper.Instance.GetResourceString("TbAPIKeyValidationValid");
                    tbAPIKeyValidation.ForeColor = ColorTranslator.FromHtml("#06995A");
                }
            }
            catch (Exception ex)
            {
                // Any exception from the service calls or the binding lands here: the key is shown
                // as invalid, the message is displayed and OK is disabled.
                tbAPIKeyValidation.Text = LocalizationHelper.Instance.GetResourceString("TbAPIKeyValidationInvalid");
                tbAPIKeyValidation.ForeColor = ColorTranslator.FromHtml("#ED2727");
                MessageBox.Show("Could not validate API key: " + ex.Message, "API key error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                btnOK.Enabled = false;
            }
        }

        /// <summary>
        /// Updates the engines list with the engines from the selected group.
        /// </summary>
        /// <param name="groupID"></param>
        private void UpdateEngines(int groupID)
        {
            // ItemChecked is detached for the whole rebuild because items are re-added with
            // Checked already set.
            lvEngines.ItemChecked -= LvEngines_ItemChecked;

            // Build list of previously selected engines/language pairs from GeneralSettings.Engines
            var checkedEngines = Options.GeneralSettings.Engines.Select(e => new
            {
                Uuid = e.Uuid,
                LanguagePair = "[" + e.SourceLanguage + ">" + e.TargetLanguage + "]"
            });

            // Get engines from selected group.
            engines = TortaliaMTServiceHelper.GetEnginesWithInstances(this.allEnginesAcrossGroups, tbAPIKey.Text, tbBaseURL.Text, groupID);

            selectableEnginesDictionary = new Dictionary<string, SelectableEngine>();
            foreach (var engine in engines.Keys)
            {
                // Example: source en, target de, name X and id 7 give the text "[en>de] X (ID: 7)"
                // and the language pair "[en>de]". Add throws if two engines share a UUID.
                var displayString = string.Format("[{0}>{1}] {2} (ID: {3})", engine.source_language, engine.target_language, engine.name, engine.id);
                selectableEnginesDictionary.Add(
                    engine.uuid,
                    new SelectableEngine(false, displayString, "[" + engine.source_language + ">" + engine.target_language + "]", engine.uuid)
                );
            }

            // Mark previously selected engines
            foreach (var saved in checkedEngines)
            {
                // A saved engine found in this group is selected through ManageEngineSelection,
                // which also disables the other engines with its language pair.
                if (selectableEnginesDictionary.ContainsKey(saved.Uuid))
                {
                    ManageEngineSelection(saved.Uuid);
                }
                else
                {
                    // Engine not found by UUID in this group — check if it exists anywhere else
                    if (TortaliaMTGroupResolver.EngineStillExistsAnywhere(saved.Uuid, this.allEnginesAcrossGroups))
                    {
                        // Exists in another group — disable engines with the same language pair
                        var engines = selectableEnginesDictionary.Values.Where(x => x.LanguagePair == saved.LanguagePair);
                        // The saved engine belongs to another group, so same-pair engines here are
                        // greyed out but left unselected, keeping one engine per language pair.
                        foreach (var item in engines)
                            item.Enabled = false;
                    }
                    else
                    {
                        // Saved engine no longer exists in any group
                        Kilgray.Utils.Log.WriteInfo("Tortalia: saved engine " + saved.Uuid + " (" + saved.LanguagePair + ") no longer exists, dropping stale selection");
                    }
                }
            }

            // The list is rebuilt only after all saved selections are applied, so the group
            // placement and the grey text show the final state.
            AddListViewEnginesInSortedOrder();
            lvEngines.ItemChecked += LvEngines_ItemChecked;
        }

        private void ChangeEngineLabelText()
        {
            // With no selected entries the plain label is used; otherwise the count is formatted
            // into the resource string, for example 2 selected engines fill that string with 2.
            var numOfSelected = selectableEnginesDictionary.Values.Where(x => x.IsSelected).Count();
            lblEngine.Text = numOfSelected > 0 ? String.Format(LocalizationHelper.Instance.GetResourceString("EngineLabelTextWithSelected"), numOfSelected) : LocalizationHelper.Instance.GetResourceString("EngineLabelText");
        }

        /// <summary>
        /// Custom draw method for the Groups drop down, so we can draw grouped items.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cbGroups_DrawItem(object sender, DrawItemEventArgs e)
        {
            // The background is drawn before the Index check, so a row with no item is still
            // cleared; for real items only the group name (Value) is drawn.
            e.DrawBackground();
            if (e.Index == -1)
            {
                return;
            }
            string text = ((KeyValuePair<int,string>)cbGroups.Items[e.Index]).Value;
            e.Graphics.DrawString(text, ((Control)sender).Font, Brushes.Black, (float)e.Bounds.X, (float)e.Bounds.Y);
        }

        private void cbGroups_SelectedValueChanged(object sender, EventArgs e)
        {
            // SelectedValue is the boxed int key from the bound dictionary, hence Convert.ToInt32;
            // a null value is skipped.
            if (cbGroups.SelectedValue != null)
            {
                var group = groups.Where(x => x.id == Convert.ToInt32(cbGroups.SelectedValue)).First();
                UpdateEngines(group.id);
                ChangeEngineLabelText();
            }
        }

        /// <summary>
        /// When the environment does not implement IEnvironment2, the click does nothing.
        /// </summary>
        private void btnHelp_Click(object sender, EventArgs e)
        {
            (environment as IEnvironment2)?.ShowHelp("tortalia-by-rentazo-plugin-settings.html");
        }

        private void LvEngines_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            // Setting Checked below raises ItemChecked again, so the handler is detached until the
            // end.
            lvEngines.ItemChecked -= LvEngines_ItemChecked;

            // Prevent checkbox leaving checked, use selectableEnginesDictionary for tracking checked state instead
            e.Item.Checked = false;

            // The box was just forced off, since the real state lives in
            // selectableEnginesDictionary and the rebuild sets Checked from it. When
            // ManageEngineSelection refuses, no rebuild happens and the box stays off.
            bool success = ManageEngineSelection(e.Item.Name);

            if (success)
            {
                AddListViewEnginesInSortedOrder();
                ChangeEngineLabelText();

                // e.Item was removed by the rebuild, but its Name is still the UUID key. Only a
                // newly selected engine is checked for instances.
                if (selectableEnginesDictionary[e.Item.Name].IsSelected == true)
                {
                    CheckInstanceCount(e.Item);
                }
            }

            lvEngines.ItemChecked += LvEngines_ItemChecked;
        }

        private void CheckInstanceCount(ListViewItem item)
        {
            // If the UUID is not among the current engines, instanceCount is null and null == 0 is
            // false, so the warning only appears for an engine whose instance_ids list is empty.
            Engine selectedEngine = engines.Where(k => k.Key.uuid == item.Name).Select(k => k.Key).FirstOrDefault();
            var instanceCount = selectedEngine?.instance_ids.Count;
            if (instanceCount == 0)
            {
                MessageBox.Show(this, LocalizationHelper.Instance.GetResourceString("EngineInstanceWarningMessage"), LocalizationHelper.Instance.GetResourceString("EngineInstanceWarningTitle"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void AddListViewEnginesInSortedOrder()
        {
            // Items are rebuilt from scratch in the dictionary's enumeration order, with no
            // sorting here. The Group property places each item under Selected or Available, and
            // grey text marks engines that are currently disabled.
            lvEngines.Items.Clear();
            foreach (var item in selectableEnginesDictionary)
            {
                lvEngines.Items.Add(new ListViewItem
                {
                    Text = item.Value.EngineString,
                    Name = item.Key,
                    Group = item.Value.IsSelected ? lvgSelectedEngines : lvgAvailableEngines,
                    Checked = item.Value.IsSelected,
                    ForeColor = item.Value.Enabled ? Color.Black : Color.Gray
                });
            }
        }

        /// <summary>
        /// Manages the selection of engines by updating their state and disabling other engines if necessary.
        /// </summary>
        /// <param name="engineId">The ID of the engine to manage.</param>
        /// <returns>True if the engine selection is successful, false otherwise.</returns>
        private bool ManageEngineSelection(string engineId)
        {
            // Toggles one engine and keeps at most one selected engine per language pair; the
            // return value tells the caller whether to rebuild the list.
            bool returnStatus = false;

            SelectableEngine currentEngine = selectableEnginesDictionary[engineId];
            // The query is deferred, so it is evaluated against the current state inside each
            // branch; it excludes the engine itself.
            var engines = selectableEnginesDictionary.Values
                                 .Except(new[] { currentEngine })
                                 .Where(x => x.LanguagePair == currentEngine.LanguagePair);

            var checkedEngines = Options.GeneralSettings.Engines.Select(e => "[" + e.SourceLanguage + ">" + e.TargetLanguage + "]");

            // Selecting is refused with a message when the engine is disabled. Example: with
            // [en>de] A selected, B with [en>de] is disabled, so checking B shows the warning and
            // returns false.
            if (currentEngine.IsSelected == false)
            {
                if (currentEngine.Enabled == true)
                {
                    currentEngine.IsSelected = true;
                    foreach (var item in engines)
                        item.Enabled = false;
                    returnStatus = true;
                }
                else
                {
                    MessageBox.Show(this, LocalizationHelper.Instance.GetResourceString("MultipleEngineWarningMessage"), LocalizationHelper.Instance.GetResourceString("MultipleEngineWarningTitle"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    returnStatus = false;
                }
            }
            else
            {
                // Deselecting re-enables every other engine with the same language pair.
                currentEngine.IsSelected = false;
                foreach (var item in engines)
                    item.Enabled = true;
                returnStatus = true;
            }
            return returnStatus;
        }

        /// <summary>
        /// Sets the group based on the selected value in the combo box.
        /// </summary>
        /// <param name="formClosingEventArgs">The form closing event arguments.</param>
        private void SetGroup(ref FormClosingEventArgs formClosingEventArgs)
        {
            // With nothing selected in the combo box, the saved group is left unchanged and the
            // close proceeds.
            if (cbGroups.SelectedValue != null)
            {
                List<EngineGroup> selectedGroup = groups.Where(x => x.id == Convert.ToInt32(cbGroups.SelectedValue)).ToList();
                if (selectedGroup.Count != 0)
                {
                    Options.GeneralSettings.group = selectedGroup.First();
                }
                else
                {
                    HandleError(ref formClosingEventArgs, "Choose a group.", "#000000");
                }
            }
        }

        /// <summary>
        /// Set the engine property based on the selected value in the list view.
        /// </summary>
        /// <param name="formClosingEventArgs">The form closing event arguments.</param>
        private void SetEngines(ref FormClosingEventArgs formClosingEventArgs)
        {
            // The group's Items are the ListView items whose Group was set to it in
            // AddListViewEnginesInSortedOrder; ContainsKey matches on item Name, which is the
            // engine UUID.
            if (lvgSelectedEngines.Items.Count > 0)
            {
                // Only engines of the currently shown group can match, so Engines is replaced by
                // the selection made in that group.
                var selectedEngine = engines.Where(k => lvgSelectedEngines.Items.ContainsKey(k.Key.uuid)).Select(k => k.Key).ToArray();
                if (selectedEngine.Length != 0)
                {
                    Options.GeneralSettings.Engines = selectedEngine.Select(EngineModel.FromJsonEngine).ToList();
                    // The single engine field is cleared once the Engines list is written.
                    Options.GeneralSettings.engine = null;
                }
                else
                {
                    HandleError(ref formClosingEventArgs, "Choose an engine.", "#000000");
                }
            }
            else
            {
                HandleError(ref formClosingEventArgs, "Choose an engine.", "#000000");
            }
        }

        private void HandleError(ref FormClosingEventArgs cancelEventArgs, string errorMessage, string errorColor)
        {
            // Cancelling keeps the dialog open, and the message reuses the API key validation
            // label.
            cancelEventArgs.Cancel = true;
            tbAPIKeyValidation.Text = errorMessage;
            tbAPIKeyValidation.ForeColor = ColorTranslator.FromHtml(errorColor);
        }

        protected override void Dispose(bool disposing)
        {
            // The designer components are disposed only on an explicit Dispose call, not during
            // finalization.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The designer layout gives OK and Cancel their DialogResult values and makes them
        /// AcceptButton and CancelButton, so OK reaches the FormClosing check. It also wires the
        /// event handlers and makes cbGroups owner-drawn, which is why cbGroups_DrawItem must paint
        /// every item.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.tbBaseURL = new System.Windows.Forms.TextBox();
            this.lblBaseURL = new System.Windows.Forms.Label();
            this.cbLogEnabled = new System.Windows.Forms.CheckBox();
            this.lblAPIKey = new System.Windows.Forms.Label();
            this.tbAPIKey = new System.Windows.Forms.TextBox();
            this.tbAPIKeyValidation = new System.Windows.Forms.Label();
            this.btnValidate = new System.Windows.Forms.Button();
            this.lblEngine = new System.Windows.Forms.Label();
            this.lvColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.formScrollBar = new System.Windows.Forms.VScrollBar();
            this.lvEngines = new System.Windows.Forms.ListView();
            this.lvgAvailableEngines = new System.Windows.Forms.ListViewGroup();
            this.lvgSelectedEngines = new System.Windows.Forms.ListViewGroup();
            this.cbGroups = new System.Windows.Forms.ComboBox();
            this.lblGroup = new System.Windows.Forms.Label();
            this.lblLogFile = new System.Windows.Forms.Label();
            this.tbLogPath = new System.Windows.Forms.TextBox();
            this.btnHelp = new System.Windows.Forms.Button();
            this.gbLogIn = new System.Windows.Forms.GroupBox();
            this.gbGroupEngine = new System.Windows.Forms.GroupBox();
            this.gbLogEvents = new System.Windows.Forms.GroupBox();
            this.gbLogIn.SuspendLayout();
            this.gbGroupEngine.SuspendLayout();
            this.gbLogEvents.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(240, 630);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 8;
            this.btnOK.Text = "&OK";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(320, 630);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 9;
            this.btnCancel.Text = "&Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // tbBaseURL
            // 
            this.tbBaseURL.Location = new System.Drawing.Point(106, 22);
            this.tbBaseURL.Name = "tbBaseURL";
            this.tbBaseURL.Size = new System.Drawing.Size(350, 22);
            this.tbBaseURL.TabIndex = 1;
            this.tbBaseURL.TextChanged += new System.EventHandler(this.tbBaseURL_TextChanged);
            // 
            // lblBaseURL
            // 
            this.lblBaseURL.Location = new System.Drawing.Point(5, 25);
            this.lblBaseURL.Name = "lblBaseURL";
            this.lblBaseURL.Size = new System.Drawing.Size(95, 16);
            this.lblBaseURL.TabIndex = 11;
            this.lblBaseURL.Text = "Base URL";
            // 
            // cbLogEnabled
            // 
            this.cbLogEnabled.AutoSize = true;
            this.cbLogEnabled.Location = new System.Drawing.Point(8, 25);
            this.cbLogEnabled.Name = "chLogEnabled";
            this.cbLogEnabled.Size = new System.Drawing.Size(143, 17);
            this.cbLogEnabled.TabIndex = 6;
            this.cbLogEnabled.Text = "Logging to file is enabled";
            this.cbLogEnabled.UseVisualStyleBackColor = true;
            this.cbLogEnabled.CheckedChanged += new System.EventHandler(this.chLogEnabled_CheckedChanged);
            // 
            // lblAPIKey
            // 
            this.lblAPIKey.Location = new System.Drawing.Point(5, 60);
            this.lblAPIKey.Name = "lblAPIKey";
            this.lblAPIKey.Size = new System.Drawing.Size(95, 16);
            this.lblAPIKey.TabIndex = 19;
            this.lblAPIKey.Text = "API key";
            // 
            // tbAPIKey
            // 
            this.tbAPIKey.Location = new System.Drawing.Point(105, 57);
            this.tbAPIKey.Name = "tbAPIKey";
            this.tbAPIKey.PasswordChar = '*';
            this.tbAPIKey.Size = new System.Drawing.Size(350, 22);
            this.tbAPIKey.TabIndex = 2;
            this.tbAPIKey.TextChanged += new System.EventHandler(this.tbAPIKey_TextChanged);
            // 
            // tbAPIKeyValidation
            // 
            this.tbAPIKeyValidation.BackColor = System.Drawing.SystemColors.Control;
            this.tbAPIKeyValidation.ImeMode = System.Windows.Forms.ImeMode.On;
            this.tbAPIKeyValidation.Location = new System.Drawing.Point(200, 84);
            this.tbAPIKeyValidation.Name = "tbAPIKeyValidation";
            this.tbAPIKeyValidation.Size = new System.Drawing.Size(255, 39);
            this.tbAPIKeyValidation.TabIndex = 21;
            this.tbAPIKeyValidation.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnValidate
            // 
            this.btnValidate.Location = new System.Drawing.Point(105, 92);
            this.btnValidate.Name = "btnValidate";
            this.btnValidate.Size = new System.Drawing.Size(75, 23);
            this.btnValidate.TabIndex = 3;
            this.btnValidate.Text = "Connect";
            this.btnValidate.UseVisualStyleBackColor = true;
            this.btnValidate.Click += new System.EventHandler(this.btnValidate_Click);
            // 
            // lblEngine
            // 
            this.lblEngine.Location = new System.Drawing.Point(5, 60);
            this.lblEngine.Name = "lblEngineID";
            this.lblEngine.Size = new System.Drawing.Size(127, 20);
            this.lblEngine.TabIndex = 23;
            this.lblEngine.Text = "Engine";
            // 
            // formScrollBar
            // 
            this.formScrollBar.Dock = System.Windows.Forms.DockStyle.Right;
            this.formScrollBar.Location = new System.Drawing.Point(653, 0);
            this.formScrollBar.Name = "formScrollBar";
            this.formScrollBar.Size = new System.Drawing.Size(21, 519);
            this.formScrollBar.TabIndex = 0;
            // 
            // lvEngines
            // 
            this.lvEngines.CheckBoxes = true;
            this.lvEngines.HideSelection = false;
            this.lvEngines.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.lvColumnHeader});
            this.lvEngines.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.lvEngines.Groups.AddRange(new System.Windows.Forms.ListViewGroup[] {
            this.lvgSelectedEngines,
            this.lvgAvailableEngines});
            this.lvEngines.Location = new System.Drawing.Point(8, 85);
            this.lvEngines.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.lvEngines.Name = "lvEngines";
            this.lvEngines.ShowItemToolTips = true;
            this.lvEngines.Size = new System.Drawing.Size(448, 230);
            this.lvEngines.TabIndex = 5;
            this.lvEngines.UseCompatibleStateImageBehavior = false;
            this.lvEngines.View = System.Windows.Forms.View.Details;
            // 
            // lvColumnHeader
            // 
            this.lvColumnHeader.Text = "Engines";
            this.lvColumnHeader.Width = 500;
            // 
            // lvgSelectedEngines
            // 
            this.lvgSelectedEngines.Header = "Selected engines";
            this.lvgSelectedEngines.HeaderAlignment = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // lvgAvailableEngines
            // 
            this.lvgAvailableEngines.Header = "Available engines";
            this.lvgAvailableEngines.HeaderAlignment = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // cbGroups
            // 
            this.cbGroups.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.cbGroups.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.cbGroups.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cbGroups.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbGroups.FormattingEnabled = true;
            this.cbGroups.Location = new System.Drawing.Point(106, 27);
            this.cbGroups.Name = "cbGroups";
            this.cbGroups.Size = new System.Drawing.Size(350, 23);
            this.cbGroups.TabIndex = 4;
            this.cbGroups.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.cbGroups_DrawItem);
            this.cbGroups.SelectedValueChanged += new System.EventHandler(this.cbGroups_SelectedValueChanged);
            // 
            // lblGroup
            // 
            this.lblGroup.Location = new System.Drawing.Point(5, 30);
            this.lblGroup.Name = "lblGroup";
            this.lblGroup.Size = new System.Drawing.Size(127, 20);
            this.lblGroup.TabIndex = 25;
            this.lblGroup.Text = "Group";
            // 
            // lblLogFile
            // 
            this.lblLogFile.Location = new System.Drawing.Point(5, 55);
            this.lblLogFile.Name = "lblLogFile";
            this.lblLogFile.Size = new System.Drawing.Size(200, 20);
            this.lblLogFile.TabIndex = 27;
            this.lblLogFile.Text = "Choose path for log files";
            // 
            // tbLogPath
            // 
            this.tbLogPath.Location = new System.Drawing.Point(5, 79);
            this.tbLogPath.Name = "tbLogPath";
            this.tbLogPath.Size = new System.Drawing.Size(450, 22);
            this.tbLogPath.TabIndex = 7;
            // 
            // btnHelp
            // 
            this.btnHelp.Location = new System.Drawing.Point(400, 630);
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Size = new System.Drawing.Size(75, 23);
            this.btnHelp.TabIndex = 10;
            this.btnHelp.Text = "&Help";
            this.btnHelp.UseVisualStyleBackColor = true;
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // gbLogIn
            // 
            this.gbLogIn.Controls.Add(this.lblBaseURL);
            this.gbLogIn.Controls.Add(this.tbBaseURL);
            this.gbLogIn.Controls.Add(this.lblAPIKey);
            this.gbLogIn.Controls.Add(this.tbAPIKey);
            this.gbLogIn.Controls.Add(this.tbAPIKeyValidation);
            this.gbLogIn.Controls.Add(this.btnValidate);
            this.gbLogIn.Location = new System.Drawing.Point(12, 12);
            this.gbLogIn.Name = "groupBox1";
            this.gbLogIn.Size = new System.Drawing.Size(465, 130);
            this.gbLogIn.TabIndex = 28;
            this.gbLogIn.TabStop = false;
            this.gbLogIn.Text = "Log in";
            // 
            // gbGroupEngine
            // 
            this.gbGroupEngine.Controls.Add(this.cbGroups);
            this.gbGroupEngine.Controls.Add(this.lblEngine);
            this.gbGroupEngine.Controls.Add(this.lvEngines);
            this.gbGroupEngine.Controls.Add(this.lblGroup);
            this.gbGroupEngine.Location = new System.Drawing.Point(12, 157);
            this.gbGroupEngine.Name = "groupBox2";
            this.gbGroupEngine.Size = new System.Drawing.Size(465, 330);
            this.gbGroupEngine.TabIndex = 29;
            this.gbGroupEngine.TabStop = false;
            this.gbGroupEngine.Text = "Filter group and select engines";
            // 
            // gbLogEvents
            // 
            this.gbLogEvents.Controls.Add(this.tbLogPath);
            this.gbLogEvents.Controls.Add(this.cbLogEnabled);
            this.gbLogEvents.Controls.Add(this.lblLogFile);
            this.gbLogEvents.Location = new System.Drawing.Point(12, 500);
            this.gbLogEvents.Name = "groupBox3";
            this.gbLogEvents.Size = new System.Drawing.Size(465, 114);
            this.gbLogEvents.TabIndex = 29;
            this.gbLogEvents.TabStop = false;
            this.gbLogEvents.Text = "Log events";
            // 
            // TortaliaMTOptionsForm
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(490, 660);
            this.Controls.Add(this.gbGroupEngine);
            this.Controls.Add(this.gbLogEvents);
            this.Controls.Add(this.gbLogIn);
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TortaliaMTOptionsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "tortalia by rentaZo plugin settings";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TortaliaMTOptionsForm_FormClosing);
            this.gbLogIn.ResumeLayout(false);
            this.gbLogIn.PerformLayout();
            this.gbGroupEngine.ResumeLayout(false);
            this.gbLogEvents.ResumeLayout(false);
            this.gbLogEvents.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Per-engine list state: IsSelected is the real check state; Enabled is false while a
        /// same-LanguagePair engine is selected or a saved engine of that pair sits in another
        /// group; EngineId equals the dictionary key.
        /// </summary>
        private class SelectableEngine
        {
            internal bool IsSelected;
            internal string LanguagePair;
            internal string EngineString;
            internal string EngineId;
            internal bool Enabled = true;

            public SelectableEngine(bool isSelected, string engineString, string languagePair, string engineId)
            {
                IsSelected = isSelected;
                EngineString = engineString;
                LanguagePair = languagePair;
                EngineId = engineId;
            }
        }

        /// <summary>
        /// Main delegate for methods called on form login.
        /// </summary>
        /// <param name="userName">The name of the user logging in</param>
        /// <param name="apiKey">The API key of the user logging in</param>
        private delegate void LoginDelegate(String userName, String apiKey);
    }
}
