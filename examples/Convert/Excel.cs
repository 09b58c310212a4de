using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RentaZo.DocConverterFramework.Sdk;
using RentaZo.DocConverters.MSExcel;
using RentaZo.DocConverters.MSExcel.Interop;

namespace Convert
{
    internal static class Excel
    {
        /// <summary>
        /// The Excel converter. --hidden: hidden sheets too; --formulae: formula cells too; --sheetnames: the
        /// sheet names first; --dir RowsLeftToRight|RowsRightToLeft|ColumnsLeftToRight|ColumnsRightToLeft;
        /// --exclude Sheet!A1:B2,...: ranges left out; --comment $B1: each cell's comment cell (relative to A1);
        /// --context Sheet!A1:A9=$C$1,...: context IDs from the given cell for the cells of each range.
        /// </summary>
        public static CharacterBasedConverterBase Create(ICollection<string> flags)
        {
            List<string> args = flags.ToList();
            Func<string, string> value = name => args.IndexOf(name) >= 0 && args.IndexOf(name) + 1 < args.Count ? args[args.IndexOf(name) + 1] : null;
            MSExcelInteropConverter converter = new MSExcelInteropConverter();
            MSExcelFilterConfiguration config = converter.filterConfig;
            config.IncludeHiddenWorksheets = args.Contains("--hidden");
            config.IncludeFormulae = args.Contains("--formulae");
            config.IncludeSheetNames = args.Contains("--sheetnames");
            if (value("--dir") != null)
            {
                config.LinearizationDir = (LinearizationDirOptions)Enum.Parse(typeof(LinearizationDirOptions), value("--dir"), true);
            }
            config.ExcludedRangeList = ranges(value("--exclude"));
            if (value("--comment") != null)
            {
                config.CommentType = CommentTypes.GeneralComment;
                config.GeneralComment = value("--comment");
            }
            if (value("--context") != null)
            {
                config.UseContextIDs = true;
                foreach (string rule in value("--context").Split(','))
                {
                    MyRange range = (MyRange)ranges(rule.Split('=')[0])[0];
                    range.ContextCell = rule.Split('=')[1];
                    config.AdvContextRules.Add(range);
                }
            }
            return converter;
        }

        /// <summary>The ranges of "Sheet!A1:B2,Sheet!C3".</summary>
        private static ArrayList ranges(string list)
        {
            ArrayList result = new ArrayList();
            foreach (string r in (list ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int bang = r.LastIndexOf('!');
                result.Add(new MyRange(r.Substring(bang + 1), r.Substring(0, Math.Max(bang, 0))));
            }
            return result;
        }
    }
}
