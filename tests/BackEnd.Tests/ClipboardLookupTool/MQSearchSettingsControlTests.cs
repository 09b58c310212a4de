/*
 * Exercises the TM search settings control as a user would, inside a real shown form whose data
 * comes from TMs created in a fresh temp folder. Each test builds a window through show, drives
 * named child controls found by recursive search, and pumps pending messages with
 * Application.DoEvents after each change. This lets the control's handlers run before the asserts
 * read the grids. Penalty edits run a validation that can open a modal message box, which a timer
 * closes so that EndEdit can return. The static settings path points into the temp folder, so a
 * save lands there and a second control reads it back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ClipboardLookupTool;
using NGTM;
using NGTM.Model;
using NGTM.Model.Commands;
using RentaZo.TranslationEnvironment.Settings;
using Xunit;

namespace BackEnd.Tests.ClipboardLookupTool
{
    /// <summary>
    /// The settings control in a shown window (Xvfb), over a temp TM folder holding three TMs made through the
    /// engine (en→de, de→en allowing reverse lookup, en→fr), with its settings file in that folder. The engine is
    /// one per process, so these tests join the NGTM tests' collection.
    /// </summary>
    [Collection("NGTM")]
    public class MQSearchSettingsControlTests : IDisposable
    {
        /// <summary>
        /// The names carry each TM's language pair, and the tests expect the rows in this creation
        /// order: Alpha, Beta, Gamma.
        /// </summary>
        private const string Alpha = "Alpha en-de", Beta = "Beta de-en", Gamma = "Gamma en-fr";
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so every test gets its own
        /// folder and no TMs or settings file carry over.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "tmsearch-" + Guid.NewGuid().ToString("N"));
        private readonly string settingsFile;
        private readonly INGTMWrapper engine = new NGTMWrapper();
        /// <summary>
        /// Every window that is shown is kept here so that Dispose can dispose it before the engine
        /// is shut down.
        /// </summary>
        private readonly List<Form> windows = new List<Form>();

        public MQSearchSettingsControlTests()
        {
            // The engine must be initialized on the folder before any TM can be created in it.
            engine.Initialize(new InitCommand(folder));
            create(Alpha, "en", "de", false);
            // Beta is the only TM that allows reverse lookup, and the language filter theory
            // relies on this.
            create(Beta, "de", "en", true);
            create(Gamma, "en", "fr", false);
            // No settings file exists yet, so a fresh control starts with no TM ticked, and the
            // cancel test can check that the file is still absent.
            TMSearchToolSettings.FilePath = settingsFile = Path.Combine(folder, "settings.json");
        }

        private void create(string name, string source, string target, bool reverse)
        {
            // The flag after the target language is the reverse-lookup setting, and each TM gets
            // its own new Guid string.
            var created = new ImmutableTMProperties(MutableTMProperties.ContextType.None, source, target, reverse, Guid.NewGuid().ToString());
            engine.Create(new Command<Create>(new Create(name, null, new CoreTMProperties(created, new MutableTMProperties()))));
        }

        public void Dispose()
        {
            // The windows are disposed first, then the engine is uninitialized, and only then is
            // the folder deleted, so nothing still uses its files.
            foreach (Form window in windows)
                window.Dispose();
            engine.UnInit();
            Directory.Delete(folder, true);
        }

        private MQSearchSettingsControl show()
        {
            Form window = new Form { ClientSize = new Size(660, 440) };
            MQSearchSettingsControl control = new MQSearchSettingsControl { Dock = DockStyle.Fill };
            window.Controls.Add(control);
            windows.Add(window);
            window.Show();
            // Lets the load and layout messages run, so the grids are filled before the caller
            // reads them.
            Application.DoEvents();
            return control;
        }

        private static T find<T>(Control control, string name) where T : Control
        {
            // Searches all nested controls, and Single throws when the name matches none or more
            // than one, so a renamed control fails the test at once.
            return (T)control.Controls.Find(name, true).Single();
        }

        private static List<string> column(Control control, string grid, string col)
        {
            // Each cell value is read as text, so check boxes show as "True" or "False"; a null
            // cell value would throw here.
            return find<DataGridView>(control, grid).Rows.Cast<DataGridViewRow>().Select(r => r.Cells[col].Value.ToString()).ToList();
        }

        private static void tick(Control control, bool value, params string[] names)
        {
            // Sets the check box values directly in the rows whose name matches, and names that
            // are not in the grid are ignored.
            foreach (DataGridViewRow row in find<DataGridView>(control, "dgrvTMs").Rows)
                if (names.Contains((string)row.Cells["colTMName"].Value))
                    row.Cells["colSearch"].Value = value;
        }

        private static void choose(Control control, string source, string target)
        {
            // Setting SelectedValue by language code raises the combos' change handlers, which
            // filter the TM list again once messages are pumped.
            find<ComboBox>(control, "cmbSource").SelectedValue = source;
            find<ComboBox>(control, "cmbTarget").SelectedValue = target;
            Application.DoEvents();
        }

        private static void openTab(Control control, int index)
        {
            // Index 1 brings up the penalty grid, which the tests expect to be rebuilt from the
            // ticked TMs on each switch.
            find<TabControl>(control, "tabSettings").SelectedIndex = index;
            Application.DoEvents();
        }

        /// <summary>
        /// Types text into a penalty cell and ends the edit; returns the caption of the message box
        /// the validation shows (closed from a timer), or null when none is shown.
        /// </summary>
        private static string typePenalty(Control control, int row, string text)
        {
            DataGridView grid = find<DataGridView>(control, "dgrvTMPenalties");
            // Column 1 is the penalty column, and it must be the current cell before BeginEdit can
            // open its editor.
            grid.CurrentCell = grid[1, row];
            grid.BeginEdit(true);
            grid.EditingControl.Text = text;
            string caption = null;
            // The timer starts before EndEdit because the validation's message box is modal and
            // EndEdit does not return until the box is closed; the timer ticks inside the box's
            // own message loop.
            using (System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                closer.Tick += (s, e) =>
                {
                    // During the edit, the only modal form open is the message box, so its caption
                    // is recorded before it is closed.
                    Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
                    if (box != null)
                    {
                        caption = box.Text;
                        box.Close();
                    }
                };
                closer.Start();
                grid.EndEdit();
            }
            Application.DoEvents();
            return caption;
        }

        [Fact]
        public void ListsEveryTMWithPathAndLanguages_AndSelectAllTicksThem()
        {
            MQSearchSettingsControl control = show();

            Assert.Equal(new[] { Alpha, Beta, Gamma }, column(control, "dgrvTMs", "colTMName"));
            // Languages are shown by their English names, not by the codes used to create the TMs.
            Assert.Equal(new[] { "English", "German", "English" }, column(control, "dgrvTMs", "colSourceL"));
            Assert.Equal(new[] { "German", "English", "French" }, column(control, "dgrvTMs", "colTargetL"));
            Assert.All(column(control, "dgrvTMs", "colPath"), path => Assert.StartsWith(folder, path));
            Assert.Equal(new[] { "False", "False", "False" }, column(control, "dgrvTMs", "colSearch"));

            // LinkLabel has no PerformClick, so the protected OnClick is invoked by reflection to
            // raise the select-all link's Click handlers.
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(find<LinkLabel>(control, "llSelectAll"), new object[] { EventArgs.Empty });

            Assert.Equal(new[] { "True", "True", "True" }, column(control, "dgrvTMs", "colSearch"));
        }

        [Fact]
        public void PenaltyGridListsTheTickedTMs_AndRefusesAPenaltyOver100()
        {
            MQSearchSettingsControl control = show();
            tick(control, true, Alpha, Gamma);
            openTab(control, 1);

            // Only the ticked TMs appear, and they keep the TM list's order.
            Assert.Equal(new[] { Alpha, Gamma }, column(control, "dgrvTMPenalties", "colTM"));
            // 105 is over the limit of 100, so validation shows a box captioned "Warning"; the
            // same cell then accepts 40 without any box.
            Assert.Equal("Warning", typePenalty(control, 0, "105"));
            Assert.Null(typePenalty(control, 0, "40"));
            // Gamma was never edited and keeps the starting penalty of 0.
            Assert.Equal(new[] { "40", "0" }, column(control, "dgrvTMPenalties", "colPenalty"));
        }

        [Fact]
        public void OKSavesAndTellsTheHost_CancelTellsTheHost_HelpShowsTheTopic()
        {
            MQSearchSettingsControl control = show();
            bool ok = false, cancel = false;
            control.OnOKClick += () => ok = true;
            control.OnCancelClick += () => cancel = true;
            tick(control, true, Beta);

            // Cancel raises its event but must not write the settings file.
            find<Button>(control, "btnCancel").PerformClick();
            Assert.True(cancel);
            Assert.False(File.Exists(settingsFile));

            find<Button>(control, "btnOK").PerformClick();
            Assert.True(ok);
            TMSearchToolSettings.FilePath = settingsFile;
            // Only Beta was ticked, so exactly one TM is saved as checked.
            Assert.Single(TMSearchToolSettings.Instance.CheckedTMs);

            // xdg-open, the desktop's viewer, is replaced by a script that notes what it was asked to open.
            string bin = Path.Combine(folder, "bin"), opened = Path.Combine(folder, "opened.txt");
            Directory.CreateDirectory(bin);
            File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\necho \"$1\" >> \"" + opened + "\"\n");
            System.Diagnostics.Process.Start("chmod", "+x \"" + Path.Combine(bin, "xdg-open") + "\"").WaitForExit();
            string path = Environment.GetEnvironmentVariable("PATH");
            // With the script's folder first in PATH, the script is found before the desktop's own
            // viewer.
            Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
            try
            {
                // The help button and F1, sent through ProcessCmdKey, should each open the help
                // page, so two lines are expected.
                find<Button>(control, "btnHelp").PerformClick();
                Message msg = new Message();
                typeof(MQSearchSettingsControl).GetMethod("ProcessCmdKey", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(control, new object[] { msg, Keys.F1 });
                // The viewer runs as a separate process, so the file is polled up to 50 times at
                // 100 ms each, about five seconds in all, until both lines are there.
                for (int i = 0; i < 50 && !(File.Exists(opened) && File.ReadAllLines(opened).Length == 2); i++)
                    Thread.Sleep(100);
            }
            finally
            {
                // PATH is restored even when the wait fails, because the environment is shared by
                // the whole test process.
                Environment.SetEnvironmentVariable("PATH", path);
            }
            string[] pages = File.ReadAllLines(opened);
            Assert.Equal(2, pages.Length);
            Assert.All(pages, page => Assert.True(File.Exists(page) && page.EndsWith("RentaZo-TM-Search-tool.html"), page));
        }

        [Theory]
        [InlineData("en", "0", Alpha + "|" + Beta + "|" + Gamma)]
        [InlineData("de", "0", Beta)]
        [InlineData("0", "de", Alpha + "|" + Beta)]
        [InlineData("0", "en", Beta)]
        [InlineData("en", "de", Alpha + "|" + Beta)]
        [InlineData("de", "en", Beta)]
        public void LanguageFilter_ReverseLookupTMsAlsoMatchTheSwappedPair(string source, string target, string expected)
        {
            MQSearchSettingsControl control = show();
            // Traced cases: en to de gives Alpha directly, and it also gives Beta, whose swapped
            // pair is en to de and which allows reverse lookup, while Gamma's target is fr. De to
            // en gives Beta only, because Alpha does not allow reverse lookup.
            choose(control, source, target);

            Assert.Equal(expected.Split('|'), column(control, "dgrvTMs", "colTMName"));
        }

        [Fact]
        public void PenaltiesAreKeptAcrossTabSwitches_NewlyTickedTMsStartAtZero()
        {
            MQSearchSettingsControl control = show();
            tick(control, true, Alpha, Gamma);
            openTab(control, 1);
            // Row 1 is Gamma, the second ticked TM in list order.
            typePenalty(control, 1, "30");

            openTab(control, 0);
            tick(control, true, Beta);
            tick(control, false, Alpha);
            openTab(control, 1);

            Assert.Equal(new[] { Beta, Gamma }, column(control, "dgrvTMPenalties", "colTM"));
            // Beta was newly ticked and starts at 0, while Gamma keeps the 30 typed before the tab
            // switch.
            Assert.Equal(new[] { "0", "30" }, column(control, "dgrvTMPenalties", "colPenalty"));
        }

        [Fact]
        public void SettingsSavedByOK_AreShownByTheNextControl()
        {
            MQSearchSettingsControl first = show();
            choose(first, "en", "de");
            // With the en to de filter, the list holds only Alpha and Beta, so both rows get
            // ticked.
            tick(first, true, Alpha, Beta);
            openTab(first, 1);
            // Row 1 of the penalty grid is Beta.
            typePenalty(first, 1, "20");
            find<NumericUpDown>(first, "numMatchRate").Value = 75;
            find<NumericUpDown>(first, "numAlignmentPenalty").Value = 5;
            find<ComboBox>(first, "cmbTagStrictness").SelectedIndex = 2;
            find<Button>(first, "btnOK").PerformClick();

            TMSearchToolSettings.FilePath = settingsFile;
            MQSearchSettingsControl next = show();

            Assert.Equal("en", find<ComboBox>(next, "cmbSource").SelectedValue);
            Assert.Equal("de", find<ComboBox>(next, "cmbTarget").SelectedValue);
            Assert.Equal(new[] { "True", "True" }, column(next, "dgrvTMs", "colSearch"));
            Assert.Equal(75, find<NumericUpDown>(next, "numMatchRate").Value);
            Assert.Equal(5, find<NumericUpDown>(next, "numAlignmentPenalty").Value);
            Assert.Equal(2, find<ComboBox>(next, "cmbTagStrictness").SelectedIndex);
            openTab(next, 1);
            Assert.Equal(new[] { Alpha, Beta }, column(next, "dgrvTMPenalties", "colTM"));
            // Alpha was never edited and stays at 0, while Beta keeps its 20.
            Assert.Equal(new[] { "0", "20" }, column(next, "dgrvTMPenalties", "colPenalty"));
        }
    }
}
