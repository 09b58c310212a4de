using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Linq.Expressions;

using System.Windows.Forms;
using System.ComponentModel;
using System.Reflection;

using RentaZo.Controls;
using RentaZo.Common;
using Kilgray.Utils;
using RentaZo.TranslationMemory.Common;
using RentaZo.Common.ResFx;
using RentaZo.TranslationMemory;

using TM = RentaZo.TranslationMemory;
using RentaZo.TranslationEnvironment.Common;

using RentaZo.TranslationEnvironment.Settings;

namespace ClipboardLookupTool
{
    public partial class MQSearchSettingsControl : UserControl
    {
        private class TMLang
        {
            public string Code { get; private set; }
            public string DisplayName { get; private set; }
            public TMLang(string code, string displayName)
            {
                Code = code;
                DisplayName = displayName;
            }
        }

        private class TMDisplayData
        {
            public Guid TMGuid;
            public bool IsUsed { get; set; }
            public string Name { get; set; }
            public string URL { get; set; }
            public string Source { get; set; }
            public string Target { get; set; }
            public readonly string SourceLangCode;
            public readonly string TargetLangCode;
            public readonly bool AllowReverseLookup;

            public TMDisplayData(Guid guid, string name, string url, string source, string target, string sourceCode, string targetCode, bool allowReverseLookup)
            {
                this.TMGuid = guid;
                this.IsUsed = false;
                this.Name = name;
                this.URL = url;
                this.Source = source;
                this.Target = target;
                this.SourceLangCode = sourceCode;
                this.TargetLangCode = targetCode;
                this.AllowReverseLookup = allowReverseLookup;
            }

            public TMDisplayData(TMData tmData)
            {
                this.TMGuid = tmData.TMInfo.Guid;
                // IsUsed is copied once. Later ticks stay on this object until
                // saveGridDataToTMDataList copies them back.
                this.IsUsed = tmData.IsUsed;
                this.Name = tmData.TMInfo.Name;
                // Directory is shown when set; otherwise the Url is shown.
                this.URL = string.IsNullOrEmpty(tmData.TMInfo.Directory) ? tmData.TMInfo.Url : tmData.TMInfo.Directory;
                this.Source = tmData.TMInfo.LanguagePair.Source.DisplayName;
                this.Target = tmData.TMInfo.LanguagePair.Target.DisplayName;
                this.SourceLangCode = tmData.TMInfo.LanguagePair.Source.LangCode;
                this.TargetLangCode = tmData.TMInfo.LanguagePair.Target.LangCode;
                this.AllowReverseLookup = tmData.TMInfo.AllowReverseLookup;
            }
        }

        #region variables
        private List<TMLang> sourceLangs;
        private List<TMLang> targetLangs;

        private BindingSource bsTMList = new BindingSource();

        // this contains all information needed from SettingsFile on Source and Target lang data in TM files
        private List<TM.Common.TMGlobalInfo> allTMInfos;

        // this contains all the TMs data in the settings file
        private List<TMData> allTMData;

        // this is visible in the TM grid controllin the UI
        // not all TMs are visible at the same time because of Source-Target lang filtering
        private List<TMDisplayData> usedTMsSourceData;

        // this contains the used TMs' penalties - it is shown in the
        // penalty grid
        private List<TMPenalty> penaltySourceData;

        #endregion

        public MQSearchSettingsControl()
        {
            InitializeComponent();
            ControlLocalizer.Instance.SetAllTexts(Assembly.GetExecutingAssembly(), this);
            // Everything below needs the TM list and the settings, so in the designer the
            // constructor stops here.
            if (DesignHelper.IsDesigning())
                return;

            // start the CellValidating event and add validation
            dgrvTMPenalties.CellValidating += new DataGridViewCellValidatingEventHandler(dgrvTMPenalties_CellValidating);

            
            
            colPenalty.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            colPenalty.Width = 80;

            colTM.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

            resizeTMDgrv();
            dgrvTMs.ClientSizeChanged += new EventHandler(dgrvTMs_ClientSizeChanged);

            // these event are to show combox lang filtering in the TM grid
            cmbSource.SelectedIndexChanged += new EventHandler(cmbSource_SelectedIndexChanged);
            cmbTarget.SelectedIndexChanged += new EventHandler(cmbTarget_SelectedIndexChanged);

            // this must be here, because for clicking on the check in the first cell in the dgrv
            dgrvTMs.CellClick += new DataGridViewCellEventHandler(dgrvTMs_CellClick);
            dgrvTMPenalties.CellClick += new DataGridViewCellEventHandler(dgrvTMPenalties_CellClick);

            tabSettings.SelectedIndexChanged += new EventHandler(tabSettings_SelectedIndexChanged);
            
            llSelectAll.Click += new EventHandler(llSelectAll_Click);
            
            // get the available TMs and store all needed information in a list to display them
            fillTMLists(ref this.allTMInfos, ref this.allTMData);

            // create lang lists for the lang combo boxes
            createLanguageLists(this.allTMInfos);

            // set the grid to use applicable TMs in the display
            this.bsTMList.DataSource = this.usedTMsSourceData;
            this.dgrvTMs.DataSource = this.bsTMList;

            #region "TMs to search grid setup"
            dgrvTMs.AutoGenerateColumns = false;
            this.colSearch.Frozen = false;
            this.colSearch.DataPropertyName = "IsUsed";
            this.colTMName.DataPropertyName = "Name";
            this.colTMName.ReadOnly = true;
            this.colPath.DataPropertyName = "URL";
            this.colPath.ReadOnly = true;
            this.colSourceL.DataPropertyName = "Source";
            this.colSourceL.ReadOnly = true;
            this.colTargetL.DataPropertyName = "Target";
            this.colTargetL.ReadOnly = true;
            if ((dgrvTMs.Columns.Count > 5) && (dgrvTMs.Columns["IsUsed"] != null))
                dgrvTMs.Columns["IsUsed"].Visible = false;
            #endregion

            #region "Search settings grid setup"
            // Source and target combo boxes
            cmbSource.DataSource = this.sourceLangs;
            cmbSource.DisplayMember = "DisplayName";
            cmbSource.ValueMember = "Code";
            // The SelectedIndexChanged handlers are already attached, so this runs the language
            // filter.
            cmbSource.SelectedIndex = 0;

            cmbTarget.DataSource = this.targetLangs;
            cmbTarget.DisplayMember = "DisplayName";
            cmbTarget.ValueMember = "Code";
            cmbTarget.SelectedIndex = 0;
            
            // Tag strictness
            fillTagStrictness();

            // TM Penalties
            dgrvTMPenalties.AutoGenerateColumns = false;
            this.dgrvTMPenalties.DataSource = this.penaltySourceData;

            colTM.DataPropertyName = "TMName";
            colPenalty.DataPropertyName = "Penalty";
            if ((dgrvTMPenalties.Columns.Count > 2) && (dgrvTMPenalties.Columns["Guid"] != null))
                dgrvTMPenalties.Columns["Guid"].Visible = false;
            #endregion

            loadSettingsToUI();
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            // Lists are rebuilt from allTMData each time the control is shown. Grid edits not
            // copied back by OK are dropped.
            if (this.Visible == true)
                // when the form is made visible, we refresh the data
                // from the settings using refreshUIFromSettings
                refreshUIFromSettings();

            base.OnVisibleChanged(e);
        }



        #region Methods for TMPenalties grid

        /// <summary>
        /// This is here primarily to ensure that the values are not over 100%
        /// if the penalties are over 100, should not be searched by default anyway
        /// </summary>
        private void dgrvTMPenalties_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            // we validate only on the penalty column
            if (e.ColumnIndex != 1)
                return;

            int val;

            // Accepts only whole numbers from 0 to 100. Both "105" and "abc" cancel the edit and
            // show the warning.
            if (int.TryParse(e.FormattedValue.ToString(), out val) &&
                (val >= 0) && (val <= 100))
                return;
            
            
            // Cancel keeps focus in the cell until a valid value is entered.
            e.Cancel = true;

            string msg = RentaZoResourceManager.Instance.GetString("ClipboardLookupTool.Error.WrongPercentValue");
            string caption = RentaZoResourceManager.Instance.GetString("ClipboardLookupTool.Warning");
            
            MessageBox.Show(this.ParentForm, msg, caption);
            
        }


        #endregion

        #region event handling for the tmdatagridview 

        /// <summary>
        /// If we change from the selectTMs to the penalties tab, the order TMs will appear in the settings
        /// may change, so we need to fill the penalty list and penalty display list again. However, we
        /// want to keep the already set penalties
        /// </summary>
        private void tabSettings_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 1 is the "Search settings" page. The penalty list is rebuilt from the rows
            // ticked right now, in display order.
            if (this.tabSettings.SelectedIndex == 1)
            {
                // refresh the penalty data list.
                // we need to do this, when we change from TMs to search to Penalties.
                this.penaltySourceData = refreshPenaltyList(this.usedTMsSourceData);
                dgrvTMPenalties.DataSource = this.penaltySourceData;
            }
        }

        /// <summary>
        /// Event handler to set edit mode for TM names, path/url, source and target language cells
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgrvTMs_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Column 0 is the colSearch checkbox. Every other clicked cell is forced read-only.
            if ((e.RowIndex >= 0) && (e.ColumnIndex != 0))
                dgrvTMs[e.ColumnIndex, e.RowIndex].ReadOnly = true;
        }

        private void dgrvTMPenalties_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Column 1 is colPenalty. Every other clicked cell is forced read-only.
            if ((e.RowIndex >= 0) && (e.ColumnIndex != 1))
                    dgrvTMPenalties[e.ColumnIndex, e.RowIndex].ReadOnly = true;
        }


        /// <summary>
        /// We use this to filter the TMs displayed in the TM grid to show only the
        /// TMs that correspond to the source-target language filter
        /// We also have to refresh the grid permanently, because otherwise only the last visible rows
        /// would have the check marks in this dgrv
        /// </summary>
        private void cmbSource_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.filterTMDataSource();
            dgrvTMs.DataSource = bsTMList;
        }

        private void cmbTarget_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.filterTMDataSource();
            dgrvTMs.DataSource = bsTMList;
        }
        #endregion

        #region event handling for buttons
        private void btnOK_Click(object sender, EventArgs e)
        {
            // Saving comes before OnOKClick so listeners see the stored settings.
            this.saveData(this.allTMData);
            if (this.OnOKClick != null)
                this.OnOKClick();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            if (this.OnCancelClick != null)
                this.OnCancelClick();
        }
        #endregion
        
        #region Show Help for Setting control

        protected override bool ProcessCmdKey(ref Message msg, Keys keydata)
        {
            if (keydata == Keys.F1)
            {
                this.showHelp();
                // Returning true marks F1 as handled so it goes no further.
                return true;
            }

            return base.ProcessCmdKey(ref msg, keydata);
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            this.showHelp();
        }

        private void showHelp()
        {
            HelpHelper.ShowHelp("RentaZo-TM-Search-tool.html");
        }

        #endregion
        
        #region Helper methods for forms
        
        #region Grid methods
        /// <summary>
        /// Method to resize the tm grid on grid resize
        /// </summary>
        private void dgrvTMs_ClientSizeChanged(object sender, EventArgs e)
        {
            resizeTMDgrv();
        }

        private void resizeTMDgrv()
        {
            // Example with w = 636: the name column is floor(586 × 0.4) − 3 = 231, the path column
            // is floor(586 × 0.2) − 2 = 115, and the source column is (636 − 50 − 231 − 115) / 2 −
            // 8 = 112. The target column fills the rest.
            int w = this.dgrvTMs.ClientSize.Width;

            this.colSearch.Width = 50;
            this.colTMName.Width = (int) Math.Floor((w - this.colSearch.Width) * 0.4) - 3;
            this.colPath.Width = (int) Math.Floor((w - this.colSearch.Width) * 0.2) - 2;
            this.colSourceL.Width = (w - this.colSearch.Width - this.colTMName.Width - this.colPath.Width)/2 - 8;
            this.colTargetL.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
        }

        /// <summary>
        /// Sets the dgrvTMs data source to show all source-target language TMs, even if some of them (not all) are unchecked
        /// </summary>
        private void filterTMDataSource()
        {
            // Either combo can still be unselected while the other is being bound in the
            // constructor, because setting DataSource fires SelectedIndexChanged. Filtering waits
            // until both have a value.
            if (this.cmbSource.SelectedItem == null)
                return;
            if (this.cmbTarget.SelectedItem == null)
                return;

            string sourceCond;
            string targetCond;

            // Index 0 of both language lists is always the "All languages" entry with code "0".
            // Picking it clears that side of the filter.
            if (((TMLang)cmbSource.SelectedItem).Code == this.sourceLangs[0].Code)
                sourceCond = "";
            else
                sourceCond = ((TMLang)cmbSource.SelectedItem).Code;

            if (((TMLang)cmbTarget.SelectedItem).Code == this.targetLangs[0].Code)
                targetCond = "";
            else
                targetCond = ((TMLang)cmbTarget.SelectedItem).Code;

            if (sourceCond == "")
            {
                if (targetCond == "")
                    this.bsTMList.DataSource = this.usedTMsSourceData;
                else
                    this.bsTMList.DataSource = this.usedTMsSourceData.FindAll(
                        delegate(TMDisplayData tmdata)
                        {
                            // A TM that allows reverse lookup also matches when its languages are
                            // swapped. With target filter X, a TM whose source is X passes.
                            return
                                tmdata.TargetLangCode == targetCond ||
                                (tmdata.AllowReverseLookup && tmdata.SourceLangCode == targetCond);
                        });
            }
            else
            {
                if (targetCond == "")
                    this.bsTMList.DataSource = this.usedTMsSourceData.FindAll(
                        delegate(TMDisplayData tmdata)
                        {
                            return
                                tmdata.SourceLangCode == sourceCond ||
                                (tmdata.AllowReverseLookup && tmdata.TargetLangCode == sourceCond);
                        });

                else
                    this.bsTMList.DataSource = this.usedTMsSourceData.FindAll(
                        delegate(TMDisplayData tmdata)
                        {
                            return
                                (tmdata.SourceLangCode == ((TMLang)this.cmbSource.SelectedItem).Code &&
                                 tmdata.TargetLangCode == ((TMLang)this.cmbTarget.SelectedItem).Code) ||
                                (tmdata.AllowReverseLookup &&
                                 tmdata.SourceLangCode == targetCond &&
                                 tmdata.TargetLangCode == sourceCond);
                        }
                    );
            }
        }

        #endregion

        #region Save and load settings from UI to settings and vice versa in TMSearchToolSettings.Instance
        /// <summary>
        /// Method to save data to TMSearchToolSettings.Instance and then to the settings file.
        /// </summary>
        private void saveData(List<TMData> allTMs)
        {
            // save data from TMDataGridView
            this.saveGridDataToTMDataList();

            List<Guid> checkedTMs = new List<Guid>();
            foreach (TMData tm in allTMs)
                if (tm.IsUsed)
                    checkedTMs.Add(tm.TMInfo.Guid);
             TMSearchToolSettings.Instance.CheckedTMs = checkedTMs;

            TMSearchToolSettings.Instance.SourceLangCode = ((TMLang)cmbSource.SelectedItem).Code;
            TMSearchToolSettings.Instance.TargetLangCode = ((TMLang)cmbTarget.SelectedItem).Code;
            
            // The combo index is cast straight to the enum, so the item order in fillTagStrictness
            // must match the TMITagStrictness values.
            TMSearchToolSettings.Instance.TagStrictness = (TMITagStrictness) cmbTagStrictness.SelectedIndex;
            // The designer leaves these NumericUpDowns at the default 0 to 100 range, so the byte
            // casts cannot overflow.
            TMSearchToolSettings.Instance.AlignmentPenalty = (byte)numAlignmentPenalty.Value;
            // Floor drops any fraction before the byte cast. For example, 75.9 is stored as 75.
            TMSearchToolSettings.Instance.MinMatchRate = (byte)Math.Floor(numMatchRate.Value);
            
            List<TMPenalty> tmp = new List<TMPenalty>();
            foreach (TMData tm in this.allTMData)
            {
                // Only non-zero penalties are stored. On load, a TM with no stored entry keeps the
                // Penalty its TMData already has.
                if (tm.Penalty > 0)
                    tmp.Add(new TMPenalty(tm));
            }

            TMSearchToolSettings.Instance.PenaltyList = tmp;

            // save to settings
            TMSearchToolSettings.Instance.Save();
        }

        private void loadSettingsToUI()
        {

            // source lang
            TMLang tmpSourceLang = (from o in cmbSource.Items.Cast<TMLang>()
                                    where o.Code == TMSearchToolSettings.Instance.SourceLangCode
                                    select o).SingleOrDefault();
            // A stored code that matches no listed language falls back to "All languages".
            if (tmpSourceLang != null)
                cmbSource.SelectedItem = tmpSourceLang;
            else
                cmbSource.SelectedIndex = 0;


            // target lang
            TMLang tmpTargetLang = (from o in cmbTarget.Items.Cast<TMLang>()
                                    where o.Code == TMSearchToolSettings.Instance.TargetLangCode
                                    select o).SingleOrDefault();
            if (tmpTargetLang != null)
                cmbTarget.SelectedItem = tmpTargetLang;
            else
                cmbTarget.SelectedIndex = 0;
            if (cmbSource.SelectedIndex == -1)
                cmbSource.SelectedIndex = 0;
            if (cmbTarget.SelectedIndex == -1)
                cmbTarget.SelectedIndex = 0;

            // some of the numeric fields
            numMatchRate.Value = TMSearchToolSettings.Instance.MinMatchRate;
            numAlignmentPenalty.Value = TMSearchToolSettings.Instance.AlignmentPenalty;
        }

        /// <summary>
        /// Method to get and set required data used for the UI content
        /// First 'checked' TMs will appear on top, then TMs will be ordered by languages and TM Name.
        /// Only TMs are displayed that correspond to the Source-Target lang filter is on.
        /// </summary>
        private void refreshUIFromSettings()
        {
            // refresh lists from settings
            this.usedTMsSourceData = createUsedTMSourceList(this.allTMData);

            // create penalty lists again so that
            // the last chosen penalty values
            // are shown
            this.penaltySourceData = createNewPenaltyList(this.allTMData);

            // this one we refresh in any case
            cmbTagStrictness.SelectedIndex = (int) TMSearchToolSettings.Instance.TagStrictness;

            // load data into UI
            loadSettingsToUI();

            // create binding to grids
            dgrvTMPenalties.DataSource = this.penaltySourceData;

            this.filterTMDataSource();
            dgrvTMs.DataSource = bsTMList;
        }


        #region Method to save data to TMDataList
        private void saveGridDataToTMDataList()
        {
            // saving exactly the TMDataList is the way to move these
            // checkboxes into the TMSearchToolSettings.Instance
            foreach (TMData tmData in this.allTMData)
            {
                // A TM missing from the display or penalty list keeps its previous IsUsed or
                // Penalty instead of being reset.
                TMDisplayData sourceData = this.usedTMsSourceData.Find(delegate(TMDisplayData data) { return data.TMGuid == tmData.TMInfo.Guid; });
                tmData.IsUsed = sourceData != null ? sourceData.IsUsed : tmData.IsUsed;

                TMPenalty newPenalty = this.penaltySourceData.Find(delegate(TMPenalty data) { return data.TMGuid == tmData.TMInfo.Guid; });
                tmData.Penalty = newPenalty != null ? newPenalty.Penalty : tmData.Penalty;
            }
        }
        #endregion

        

        
        #endregion

        #region Methods to fill the TM information fileds from settings
        /// <summary>
        /// Sets the IsUsed, Penalty fields according to the settings file, if such info is found
        /// in settings
        /// 
        /// </summary>
        private void setTMDataFieldsFromSettings(ref List<TMData> tmDataList)
        {
            // reset the fields for isUsed and penalty, which are not stored in TMData
            foreach (TMData data in tmDataList)
            {
                // IsUsed comes only from the saved checked list. A TM not listed there is
                // unticked.
                if (TMSearchToolSettings.Instance.CheckedTMs.Contains(data.TMInfo.Guid))
                    data.IsUsed = true;
                else
                    data.IsUsed = false;

                TMPenalty pen = TMSearchToolSettings.Instance.PenaltyList.Find(delegate(TMPenalty e) { return e.TMGuid == data.TMInfo.Guid; });
                // Penalty is overwritten only when a saved entry exists.
                if (pen != null)
                    data.Penalty = pen.Penalty;
            }
        }
        #endregion
        #region Data methods

        /// <summary>
        /// This will create the penalty list with fresh penalies - only for used TMs
        /// </summary>
        /// <param name="originalList"></param>
        /// <returns></returns>
        private List<TMPenalty> createNewPenaltyList(List<TMData> originalList)
        {
            List<TMPenalty> list = new List<TMPenalty>();

            foreach (TMData data in originalList)
            {
                // create only for used TMs
                if (data.IsUsed)
                    list.Add(new TMPenalty(data));
            }

            return list;
        }

        /// <summary>
        /// This updates the penaltylist when the user changes the TM List selection by
        /// checking new TMs for use and by removing those TMs that are unchecked, and adding
        /// new TMs to the end of the list
        /// </summary>
        /// <param name="isUsedList"></param>
        private List<TMPenalty> refreshPenaltyList(List<TMDisplayData> isUsedList)
        {
            List<TMPenalty> pList = new List<TMPenalty>();

            TMData d;

            foreach (TMDisplayData data in isUsedList)
            {
                // create only for used TMs
                if (data.IsUsed)
                {
                    // The penalty already typed into penaltySourceData is carried over. A newly
                    // ticked TM gets the Penalty of a fresh TMData.
                    d = this.getNewPenaltyDataForGuid(data.TMGuid, true);
                    pList.Add(new TMPenalty(d));
                }
            }

            return pList;
        }

        /// <summary>
        /// This will create the used TMs list from all TMs and used selection
        /// </summary>
        /// <param name="originalList"></param>
        /// <returns></returns>
        private List<TMDisplayData> createUsedTMSourceList(List<TMData> originalList)
        {
            List<TMDisplayData> dispList = new List<TMDisplayData>();

            foreach (TMData data in originalList)
                dispList.Add(new TMDisplayData(data));

            return dispList;
        }


        /// <summary>
        /// This creates data to attach to the penalty list, when TMs are added to the list
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="newIsUsed"></param>
        /// <returns></returns>
        private TMData getNewPenaltyDataForGuid(Guid guid, bool newIsUsed)
        {
            // Expects guid to be present in allTMData, because data is dereferenced at once.
            TMData data = this.allTMData.Find(delegate(TMData tmData) { return tmData.TMInfo.Guid == guid; });
            
            // A new TMData is built so that setting IsUsed here leaves the shared entry in
            // allTMData untouched.
            TMData newData = new TMData(data.TMInfo);
            TMPenalty p = null;

            if (this.penaltySourceData != null)
                if ((p = this.penaltySourceData.Find(delegate(TMPenalty p2) { return p2.TMGuid == guid; })) != null)
                    newData.Penalty = p.Penalty;

            newData.IsUsed = newIsUsed;

            return newData;
        }
        #endregion
        
        #region Misc Lists Methods
        private void fillTagStrictness()
        {
            // These three items must stay in TMITagStrictness value order, since the index is cast
            // to and from the enum.
            cmbTagStrictness.Items.Add(RentaZoResourceManager.Instance.GetString("TranslationMemory.TM100MatchITagSetting.AllSameITagsAndAttributes"));
            cmbTagStrictness.Items.Add(RentaZoResourceManager.Instance.GetString("TranslationMemory.TM100MatchITagSetting.AllSameITagsWithSourceTargetMapping"));
            cmbTagStrictness.Items.Add(RentaZoResourceManager.Instance.GetString("TranslationMemory.TM100MatchITagSetting.LookupAndTMEntryMapping"));
            cmbTagStrictness.SelectedIndex = (int)TMSearchToolSettings.Instance.TagStrictness;
        }

        /// <summary>
        /// Creates tm language pair lists - where all unique langpairs are placed ni lists for source and target
        /// langs that can be bound to cmb source lang and target lang
        /// </summary>
        /// <param name="tmInfos"></param>
        private void createLanguageLists(List<TMGlobalInfo> tmInfos)
        {
            // get the list of languages from the langpairs and add an "All languages" option
            SortedDictionary<string, TMLang> sourceLangDict = new SortedDictionary<string, TMLang>();
            SortedDictionary<string, TMLang> targetLangDict = new SortedDictionary<string, TMLang>();

            // Keyed by display name, so each language appears once and the combos list them
            // alphabetically. A later TM with the same display name does not add an entry.
            foreach (TMGlobalInfo info in this.allTMInfos)
            {
                if (!sourceLangDict.ContainsKey(info.LanguagePair.Source.DisplayName))
                    sourceLangDict.Add(info.LanguagePair.Source.DisplayName, new TMLang(info.LanguagePair.Source.LangCode, info.LanguagePair.Source.DisplayName));
                if (!targetLangDict.ContainsKey(info.LanguagePair.Target.DisplayName))
                    targetLangDict.Add(info.LanguagePair.Target.DisplayName, new TMLang(info.LanguagePair.Target.LangCode, info.LanguagePair.Target.DisplayName));
            }

            this.sourceLangs = new List<TMLang>();
            this.targetLangs = new List<TMLang>();

            // "All languages" goes first with code "0". filterTMDataSource and loadSettingsToUI
            // depend on it being at index 0.
            this.sourceLangs.Add(new TMLang("0", RentaZoResourceManager.Instance.GetString("ClipboardLookupTool.AllLanguages")));
            this.targetLangs.Add(new TMLang("0", RentaZoResourceManager.Instance.GetString("ClipboardLookupTool.AllLanguages")));
            
            this.sourceLangs.AddRange(sourceLangDict.Values);
            this.targetLangs.AddRange(targetLangDict.Values);
        }
        #endregion
        
        #region Data methods
        /// <summary>
        /// Called with ref this.allTMInfos and ref this.allTMData, so each assignment to tmInfos
        /// and tmDataList also sets the field. That is why the loop below can read this.allTMInfos,
        /// and why the lists built at the end see the new, sorted data.
        /// </summary>
        private void fillTMLists(ref List<TMGlobalInfo> tmInfos, ref List<TMData> tmDataList)
        {
            // fill full TM list
            tmInfos = TMLister.GetTMInfoList();

            tmDataList = new List<TMData>();
            foreach (TMGlobalInfo info in this.allTMInfos)
                tmDataList.Add(new TMData(info));

            this.setTMDataFieldsFromSettings(ref tmDataList);

            // Sorting happens before the display and penalty lists are built, so both grids start
            // in TM name order.
            tmDataList.Sort(delegate(TMData x, TMData y) { return String.Compare(x.TMInfo.Name, y.TMInfo.Name); });

            // copy everything in usedTM list source and penalty source list
            this.usedTMsSourceData = createUsedTMSourceList(this.allTMData);
            this.penaltySourceData = createNewPenaltyList(this.allTMData);

        }


        #endregion

        #region UI Event handling methods
        private void llSelectAll_Click(object sender, EventArgs e)
        {
            // Counts over all TMs, not only the filtered rows. If every TM is ticked, the link
            // unticks; otherwise it ticks.
            int notUsedCount = this.countNotUsedTMs(this.usedTMsSourceData);

            // no empty TMs, then the link is "uncheck all"
            if (notUsedCount == 0)
            {
                this.selectAllTMs(false);
            }
            else // select all the TMs
            {
                this.selectAllTMs(true);
            }
        }

        /// <summary>
        /// Select all TMs even if they are filtered from the current TM grid
        /// To select exactly the visible TMs, you can immitate this feat with
        /// a a translation memory with the same source and target lang pairs
        /// (it will be displayed in te TM grid)
        /// </summary>
        /// <param name="setToSelected">use true for select all, false for unselect all</param>
        private void selectAllTMs(bool setToSelected)
        {
            // Only rows currently in dgrvTMs are changed. These are the rows left after language
            // filtering.
            foreach (DataGridViewRow row in dgrvTMs.Rows)
                row.Cells["colSearch"].Value = setToSelected;

            // Reloads the cell being edited from its new value so the grid shows the change.
            this.dgrvTMs.RefreshEdit();
        }
        #endregion

        private int countNotUsedTMs(List<TMDisplayData> tmList)
        {
            // A null list counts as zero, so the click unticks.
            if (tmList == null)
                return 0;
            else
                return tmList.Count(tm => tm.IsUsed == false);
        }
        #endregion

        #region EventHandler

        public delegate void ButtonClickEventHandler();

        public event ButtonClickEventHandler OnOKClick;
        public event ButtonClickEventHandler OnCancelClick;
        #endregion
    }




}
