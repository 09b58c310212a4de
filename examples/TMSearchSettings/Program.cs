using System;
using System.Windows.Forms;
using ClipboardLookupTool;
using NGTM;
using NGTM.Model.Commands;
using RentaZo.TranslationEnvironment.Settings;

namespace TMSearchSettings
{
    /// <summary>
    /// A window hosting the TM search settings control over the TMs of the TM folder given on the
    /// command line. OK saves the settings and closes; Cancel closes.
    /// </summary>
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("Usage: TMSearchSettings.exe <TM folder>");
                return 2;
            }
            INGTMWrapper engine = new NGTMWrapper();
            engine.Initialize(new InitCommand(System.IO.Path.GetFullPath(args[0])));

            // The window takes the control's size, which grows with the font the control is scaled to.
            Form window = new Form { Text = "TM search settings", AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink };
            MQSearchSettingsControl control = new MQSearchSettingsControl();
            control.OnOKClick += () => { Console.WriteLine("OK: settings saved to " + TMSearchToolSettings.FilePath); window.Close(); };
            control.OnCancelClick += () => { Console.WriteLine("Cancel"); window.Close(); };
            window.Controls.Add(control);
            Application.Run(window);

            engine.UnInit();
            return 0;
        }
    }
}
