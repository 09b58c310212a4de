using System;
using System.Linq;
using RentaZo.DocConverters.TradosBilingualRTF.Interop;

namespace Convert
{
    internal static class Trados
    {
        /// <summary>
        /// Convert trados-prepare &lt;source.rtf|.doc&gt; &lt;workdir&gt; [--library]: saves the working RTF (and, for a .doc,
        /// the .docx) into workdir. Convert trados-finish &lt;exported.rtf&gt; &lt;target.doc|.rtf&gt; [--library]: writes
        /// the target. --library: the settings ask for the conversion library instead of Word.
        /// </summary>
        public static int Run(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: Convert trados-prepare <source> <workdir> [--library]\n       Convert trados-finish <exported.rtf> <target> [--library]");
                return 2;
            }
            BilingualRTFInteropConverter converter = new BilingualRTFInteropConverter();
            converter.Config.UseConversionLibrary = args.Contains("--library");
            try
            {
                if (args[0] == "trados-prepare")
                    Console.WriteLine("Working RTF: " + converter.PrepareSource(System.IO.Path.GetFullPath(args[1]), System.IO.Path.GetFullPath(args[2])));
                else
                {
                    converter.WriteTarget(System.IO.Path.GetFullPath(args[1]), System.IO.Path.GetFullPath(args[2]));
                    Console.WriteLine("Wrote " + args[2]);
                }
            }
            finally
            {
                Program.printMessages(converter);
            }
            return 0;
        }
    }
}
