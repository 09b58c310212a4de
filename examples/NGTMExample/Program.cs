/*
 * Opens a translation-memory engine on the folder given first, then splits the remaining arguments
 * into commands, each starting at one of the known command words. It runs those commands in order
 * on the same engine, and each one builds a request object, passes it to the engine and prints
 * what comes back. Wrapper exceptions and InvalidOperationException are counted and printed, and
 * the next command still runs. The exit code is 1 when any of these failures occurred, 0
 * otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NGTM;
using NGTM.Exceptions;
using NGTM.Model;
using NGTM.Model.Commands;

// Initializes the translation-memory engine on a folder and runs the TM and entry commands given on the command line.
static class Program
{
    /// <summary>
    /// An argument equal to one of these words always starts a new command, so such a word cannot
    /// be passed as text to a command.
    /// </summary>
    static readonly string[] Names = { "create", "add", "lookup", "concordance", "list", "entries", "delete" };

    static int Main(string[] args)
    {
        if (args.Length < 2)
        {
            Console.WriteLine("usage: NGTMExample <TM folder> <command> [args] [<command> [args]]...  commands: create <tm> <source lang> <target lang> [--reverse] | add <tm> <source> <target> | lookup <tm> <text> [--reverse] | concordance <tm> <text> | list | entries <tm> | delete <tm>");
            return 2;
        }
        var ngtm = new NGTMWrapper();
        ngtm.Initialize(new InitCommand(System.IO.Path.GetFullPath(args[0])));
        int failures = 0;
        // For "tm create a en de add a hi hallo" the commands are [create, a, en, de] and [add, a,
        // hi, hallo]; i advances inside the loop body.
        for (int i = 1; i < args.Length;)
        {
            var a = new List<string> { args[i++] };
            while (i < args.Length && !Names.Contains(args[i])) a.Add(args[i++]);
            // Only these two exception types are counted; any other exception leaves Main before
            // UnInit.
            try { Run(ngtm, a); }
            catch (Exception e) when (e is NGTMWrapperException || e is InvalidOperationException) { failures++; Console.WriteLine("  error: " + e.Message); }
        }
        ngtm.UnInit();
        return failures == 0 ? 0 : 1;
    }

    /// <summary>
    /// A plain segment with no tags and no format ranges.
    /// </summary>
    static Segment Seg(string text) => new Segment(new List<Tag>(), new List<FormatRange>(), text);

    static void Run(NGTMWrapper ngtm, List<string> a)
    {
        Console.WriteLine("> " + string.Join(" ", a));
        // Remove takes out the first --reverse and reports whether there was one. The flag may
        // therefore stand anywhere after the command word while a[1], a[2] and a[3] stay
        // positional.
        bool reverse = a.Remove("--reverse");
        switch (a[0])
        {
            case "create":
                ngtm.Create(new Command<Create>(new Create(a[1], null, new CoreTMProperties(
                    new ImmutableTMProperties(MutableTMProperties.ContextType.None, a[2], a[3], reverse, guid: Guid.NewGuid().ToString()), new MutableTMProperties()))));
                Console.WriteLine($"  created {a[1]} ({a[2]} -> {a[3]}{(reverse ? ", reverse lookup allowed" : "")})");
                break;
            case "add":
                var add = ngtm.AddEntry(new Command<AddEntry>(new AddEntry(a[1], new Entry(Seg(a[2]), Seg(a[3]), null, null, null, null))));
                Console.WriteLine($"  {add.Result.ResultTypeString}: ID {add.Result.Id}");
                break;
            case "lookup":
                var hits = ngtm.Lookup(new Command<Lookup>(new Lookup(a[1], new List<Lookup.Query> { new Lookup.Query(Seg(a[2]), null, null, null) },
                    new TMSettings(reverseLookup: reverse)))).Results[0].Hits;
                hits.ForEach(h => Console.WriteLine($"  {h.Score}%  {h.Source.Text}  =>  {h.Target.Text}"));
                if (hits.Count == 0) Console.WriteLine("  no hits");
                break;
            case "concordance":
                var conc = ngtm.Concordance(new Command<Concordance>(new Concordance(a[1], new List<string> { a[2] }, false, false, false, 50, null,
                    new SortParams(ColumnField.Source, MetaField.ModifTime, FirstLastField.Last, true))));
                foreach (var r in conc.Result)
                    Console.WriteLine($"  {r.EntryHit.Source.Text}  =>  {r.EntryHit.Target.Text}  ranges: " + string.Join(", ", r.TextRanges.Select(x => $"[{x.Start},{x.Length}]")));
                Console.WriteLine($"  {conc.TotalResultsNum} hit(s)");
                break;
            case "list":
                // The list gives only names and locations; the languages and size need one
                // GetProperties call per TM.
                foreach (var tm in ngtm.List(new Command<List>(new List())).Result.List)
                {
                    var p = ngtm.GetProperties(new Command<GetProperties>(new GetProperties(tm.Name))).Result;
                    var c = p.Properties.ImmutableProperties;
                    Console.WriteLine($"  {tm.Name}  {c.SourceLanguage} -> {c.TargetLanguage}{(c.Reverse ? " (reverse)" : "")}  {p.TranslationMemorySize} entries  {tm.Location}");
                }
                break;
            case "entries":
                foreach (var e in ngtm.GetEntries(new Command<GetEntries>(new GetEntries(a[1], 0, uint.MaxValue))).Result.Entries)
                    Console.WriteLine($"  #{e.ID}  {e.Source.Text}  =>  {e.Target.Text}");
                break;
            case "delete":
                ngtm.DeleteTM(new Command<DeleteTM>(new DeleteTM(a[1])));
                Console.WriteLine($"  deleted {a[1]}");
                break;
            default:
                // Thrown as a wrapper exception so that Main counts it as a failure and goes on
                // with the next command.
                throw new NGTMWrapperException("", "unknown command " + a[0]);
        }
    }
}
