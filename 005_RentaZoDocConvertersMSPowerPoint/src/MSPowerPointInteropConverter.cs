/*
 * Converts PowerPoint presentations through PowerPoint COM wrappers, either handing work to the
 * base converter or, in Segment import mode, doing its own round trip. On import, OpenDocument
 * copies the source into a working .mrd file. GetNextChar then walks the master and slide shapes,
 * including table cells and group members, through getNextShape and feeds their text into a
 * Buffer, using private-use marker characters for formatting and breaks.
 * ReplaceCurrentSegmentPartWithID then replaces each consumed text span in the live presentation
 * with its part ID, and ImportFinished saves that labelled copy and can build an HTML preview. On
 * export, ExportDocument reopens the .mrd file, walks the shapes in the same order, swaps each
 * label back for segment text and formatting, and saves the target. The application comes from
 * PowerPointApplicationPool and is given back in ClosePowerPoint, while whole-file resaves run
 * under PowerPointComAppHolder.AppLock.
 */
using RentaZo.DocConverterFramework.Sdk;
using RentaZo.Common;
using RentaZo.DocConverters.PowerPointInteropWrappers;
using RentaZo.DocConverters.PPTX;
using RentaZo.DocConverters.PPTX.Interop;
using RentaZo.CoreStructures;
using System.IO.Abstractions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using Kilgray.Utils;


namespace RentaZo.DocConverters.MSPowerPoint.Interop
{
  /// <summary>
  /// Overrides the resave hooks to use PowerPoint itself unless useAsposeForResave says otherwise.
  /// In Segment mode it replaces the base import and export with a shape walk over a live
  /// presentation. Most fields are traversal and search state that OpenDocument and ExportDocument
  /// reset before walking the shapes.
  /// </summary>
  public class MSPowerPointInteropConverter : MSPowerPointConverter
  {
    #region constants
    private const MsoTriStateWrapper ON = MsoTriStateWrapper.msoTrue;
    private const MsoTriStateWrapper OFF = MsoTriStateWrapper.msoFalse;
    #endregion

    /// <summary>
    /// Path of the working copy, built from the working directory, the working file name and .mrd.
    /// OpenDocument writes it, ImportFinished saves the labelled presentation over it,
    /// ExportDocument reopens it and Cancel deletes it.
    /// </summary>
    private string mrdOutputFileName;

    /// <summary>
    /// Set after ClosePowerPoint has run once, so repeat calls do nothing; cleared whenever a
    /// presentation is opened again.
    /// </summary>
    private bool closed = false;
    private PresentationWrapper myPresentation;
    private ApplicationClassWrapper myApp;
    // True if myApp was started by us; tells the pool how to release the instance.
    private bool myAppStartedByUs;

    /// <summary>
    /// 0 selects the slide master's shapes in getNextShape; 1 and above are 1-based slide indexes.
    /// </summary>
    private int currentSlide;
    /// <summary>
    /// 1-based index of the next top-level shape on the current slide or master.
    /// </summary>
    private int currentShape;
    /// <summary>
    /// -1 outside a group; otherwise the 1-based index of the next group member to return.
    /// </summary>
    private int inGroupIdx;
    /// <summary>
    /// -1 outside a table; otherwise a zero-based, column-major counter over the table's cells.
    /// </summary>
    private int inTableIdx;

    /// <summary>
    /// Progress total computed in OpenDocument.
    /// </summary>
    private int totalNumOfShapes;
    /// <summary>
    /// Counts top-level shapes finished by getNextShape and is reported as progress by
    /// ReadNextShape.
    /// </summary>
    private int idxofCurrentShape;

    /// <summary>
    /// Whether the master footer text was queued as the first buffered entry; OpenDocument encodes
    /// it into the master name so export can read it back.
    /// </summary>
    private bool includeMFooter;
    private bool includeMaster;
    /// <summary>
    /// Remembers a range whose text was replaced by a shorter part ID and how many characters were
    /// lost, so the preview can pad it back out.
    /// </summary>
    private struct ModifiedTextRange {
      public TextRangeWrapper tr;
      public int numOfRemovedChars;
    }
    /// <summary>
    /// The text effect or text range searched last and the position to continue from; a different
    /// object resets the position to 0, so consecutive parts in one shape are matched left to
    /// right.
    /// </summary>
    private object lastProcessedtr;
    private int lastProcessedtrPos;
    /// <summary>
    /// Queue of characters and markers that GetNextChar reads; recreated in OpenDocument and
    /// dropped in ClosePowerPoint.
    /// </summary>
    private Buffer buffer;

    /// <summary>
    /// Null in non-interactive runs, in which case no ranges are recorded and the preview does no
    /// padding.
    /// </summary>
    private List<ModifiedTextRange> ModifiedTextRangeList;
    /// <summary>
    /// Per-shape list of ExCharFormat entries in shape positions, filled by AddSegmentPartToShape
    /// and applied by ExportDocument after all labels of the shape are replaced.
    /// </summary>
    private ArrayList cellformatting;
    /// <summary>
    /// Highest numeric part ID seen so far by ReplaceCurrentSegmentPartWithID.
    /// </summary>
    private int maxid = -1;

    public MSPowerPointInteropConverter()
      : base()
    {
      closed = false;
    }


    /// <summary>
    /// Reopens the source read-only, untitled and without a window, then saves it under the target
    /// path with its extension removed. An Office major version of 15 or higher gets the Open XML
    /// format explicitly; lower versions use the default format. The app lock covers opening,
    /// saving and CloseApp, so no other resave uses the shared instance in between.
    /// </summary>
    protected override void ResaveSourceToPptx(string filePath, string savedPptxPath)
    {
      if (useAsposeForResave())
      {
        base.ResaveSourceToPptx(filePath, savedPptxPath);
        return;
      }
      lock (PowerPointComAppHolder.AppLock)
      {
        try
        {
          PowerPointComAppHolder.EnsureApp();
          PresentationWrapper presentation = PowerPointComAppHolder.OpenPresentation(filePath, MsoTriStateWrapper.msoTrue, MsoTriStateWrapper.msoTrue, MsoTriStateWrapper.msoFalse);
          string targetWithoutExtension = Path.ChangeExtension(savedPptxPath, null);
          // see http://msdn.microsoft.com/en-us/library/ff743835.aspx
          if (PPTXAvailabilityManager.OfficeVersion >= 15)
          {
            presentation.SaveAs(targetWithoutExtension, PpSaveAsFileTypeWrapper.ppSaveAsOpenXMLPresentation, MsoTriStateWrapper.msoTrue);
          }
          else
          {
            presentation.SaveAs(targetWithoutExtension, PpSaveAsFileTypeWrapper.ppSaveAsDefault, MsoTriStateWrapper.msoTrue);
          }
        }
        finally
        {
          PowerPointComAppHolder.CloseApp();
        }
      }
    }

    protected override bool IsPowerPointInteropAvailable()
    {
      return PPTXAvailabilityManager.PPTXCapable;
    }


    /// <summary>
    /// Picks the save format from the target extension, case-insensitively: .pps saves as a show,
    /// .pot as a template and anything else as a presentation; for example 'deck.POT' is saved as a
    /// template.
    /// </summary>
    protected override void ResaveExportedToTarget(string exportedPptxPath, string targetPath)
    {
      if (useAsposeForResave())
      {
        base.ResaveExportedToTarget(exportedPptxPath, targetPath);
        return;
      }
      PpSaveAsFileTypeWrapper saveFormat = PpSaveAsFileTypeWrapper.ppSaveAsPresentation;
      if (Path.GetExtension(targetPath).ToLowerInvariant() == ".pps")
      {
        saveFormat = PpSaveAsFileTypeWrapper.ppSaveAsShow;
      }
      else if (Path.GetExtension(targetPath).ToLowerInvariant() == ".pot")
      {
        saveFormat = PpSaveAsFileTypeWrapper.ppSaveAsTemplate;
      }

      lock (PowerPointComAppHolder.AppLock)
      {
        try
        {
          PowerPointComAppHolder.EnsureApp();
          PresentationWrapper presentation = PowerPointComAppHolder.OpenPresentation(exportedPptxPath, MsoTriStateWrapper.msoTrue, MsoTriStateWrapper.msoTrue, MsoTriStateWrapper.msoFalse);
          presentation.SaveAs(targetPath, saveFormat, MsoTriStateWrapper.msoTrue);
        }
        finally
        {
          PowerPointComAppHolder.CloseApp();
        }
      }

      // For a target with no extension, the saved file is expected under the same name with .ppt
      // added, and it is copied onto the bare path, overwriting any file already there.
      if (!Path.HasExtension(targetPath))
      {
        FileSystem.File.Copy(Path.ChangeExtension(targetPath, ".ppt"), targetPath, true);
      }
    }

    protected override PPTXConverter CreatePPTXConverter()
    {
      return new PPTXInteropConverter();
    }

    /// <summary>
    /// A shape counts when it has text: a text effect needs non-empty text, and any other shape
    /// needs a text frame with non-empty text. Text that starts with ‹ and whose first › is its
    /// last character is rejected, so '‹x›' fails while 'a‹x›' or '‹x› b' passes. Import and export
    /// both use this test, so both visit the same shapes.
    /// </summary>
    public bool IsValid(ShapeWrapper sel)
    {
      string targetText = "";
      if (sel.Type == MsoShapeTypeWrapper.msoTextEffect)
      {
        if (sel.TextEffect.Text == "")
        {
          return false;
        }

        return true;
      }

      if (sel.HasTextFrame == MsoTriStateWrapper.msoFalse)
      {
        return false;
      }

      targetText = sel.TextFrame.TextRange.Text;

      if (targetText == "")
      {
        return false;
      }

      int iBegin = targetText.IndexOf('‹');
      int iEnd = targetText.IndexOf('›');

      if (iBegin == 0 && iEnd == targetText.Length - 1)
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// A line feed is the only character that ends a segment.
    /// </summary>
    private bool IsSegmentBreak(char c)
    {
      return (c == '\n');
    }

    /// <summary>
    /// A vertical tab, or any character from U+F000 to U+F0FF, splits parts within a segment.
    /// </summary>
    private bool IsSegmentPartBreak(char c)
    {
      if (c == '\x0b')
      {
        return true;
      }
      if ((c >= '\uF000') && (c <= '\uF0FF'))
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Writes a uniformly formatted string. It adds opening markers U+E000, U+E002 and U+E004 for
    /// bold, italic and underline, then the text with '\r' dropped and '\n' mapped to U+E021 and
    /// part breaks to U+E020. It ends with closing markers U+E001, U+E003, U+E005 and a final
    /// U+E021. Markers are added with the flag true and text with false; for example, bold 'Hi\nyo'
    /// gives E000 H i E021 y o E001 E021.
    /// </summary>
    private void StoreCharacters(string s, bool isBoldOn, bool isItalicOn, bool isUnderlineOn)
    {
      if (isBoldOn)
      {
        buffer.AddChar('\uE000', true);
      }
      if (isItalicOn)
      {
        buffer.AddChar('\uE002', true);
      }
      if (isUnderlineOn)
      {
        buffer.AddChar('\uE004', true);
      }

      for (int i = 0; i < s.Length; i++)
      {
        char c = s[i];
        if (c == '\r')
        {
          //ignore carriage returns
        }
        else if (IsSegmentBreak(c))
        {
          buffer.AddChar('\uE021', true);
        }
        else if (IsSegmentPartBreak(c))
        {
          buffer.AddChar('\uE020', true);
        }
        else
        {
          buffer.AddChar(c, false);
        }
      }

      if (isBoldOn)
      {
        buffer.AddChar('\uE001', true);
      }
      if (isItalicOn)
      {
        buffer.AddChar('\uE003', true);
      }
      if (isUnderlineOn)
      {
        buffer.AddChar('\uE005', true);
      }
      buffer.AddChar('\uE021', true);
    }

    /// <summary>
    /// Records the shape in the buffer through SetTextBoxValue, then chooses between one
    /// StoreCharacters call and a per-character walk. The single call is used only when bold,
    /// italic, underline, subscript and superscript are all unmixed, size is positive, the font
    /// name is non-empty and every character has the same RGB color. Returns true on every path.
    /// </summary>
    public bool ShapeIntoBuffer(ShapeWrapper sel)
    {
      buffer.SetTextBoxValue(sel);
      if (sel.Type == MsoShapeTypeWrapper.msoTextEffect)
      {
        StoreCharacters(sel.TextEffect.Text, (sel.TextEffect.FontBold == MsoTriStateWrapper.msoTrue), (sel.TextEffect.FontItalic == MsoTriStateWrapper.msoTrue), false);
        return true;
      }

      MsoTriStateWrapper isBoldOn, isItalicOn, isUnderlineOn, sameAllchars, sameAllsubscript, sameAllsuperscript;
      float sameAllsize;
      string sameAllname;
      TextRangeWrapper textRange = sel.TextFrame.TextRange;
      string s = textRange.Text;
      ColorFormatWrapper c = textRange.Font.Color;
      FontWrapper f = textRange.Font;
      sameAllchars = f.Bold;
      sameAllsize = f.Size;
      sameAllname = f.Name;
      sameAllsubscript = f.Subscript;
      sameAllsuperscript = f.Superscript;
      isBoldOn = f.Bold;
      isItalicOn = f.Italic;
      isUnderlineOn = f.Underline;

      // Characters is 1-based, hence i runs from 1 to the text length; the first differing color
      // sets c to null, which forces the per-character path.
      for (int i = 1; i <= s.Length; i++)
      {
        if (c.RGB != textRange.Characters(i, 1).Font.Color.RGB)
        {
          c = null;
          break;
        }
      }

      if ((sameAllchars != MsoTriStateWrapper.msoTriStateMixed) && (isItalicOn != MsoTriStateWrapper.msoTriStateMixed) && (sameAllsize > 0) && ((sameAllname.Length) > 0) && (c != null) && (sameAllsubscript != MsoTriStateWrapper.msoTriStateMixed) && (sameAllsuperscript != MsoTriStateWrapper.msoTriStateMixed) && (isUnderlineOn != MsoTriStateWrapper.msoTriStateMixed))
      {
        StoreCharacters(s, isBoldOn == MsoTriStateWrapper.msoTrue, isItalicOn == MsoTriStateWrapper.msoTrue, isUnderlineOn == MsoTriStateWrapper.msoTrue);
      }
      else
      {
        // Mixed formatting is read one character at a time. A part break U+E020 goes before any
        // character whose color, size, name, subscript or superscript differs from the previous
        // one. Bold, italic and underline markers are added only when that state flips, starting
        // from all off; for 'ab' with only b bold the output is a, E000, b, E001, E021.
        c = null;
        sameAllsize = 0.0f;
        sameAllname = "";
        sameAllsubscript = sameAllsuperscript = MsoTriStateWrapper.msoTrue;
        bool boldStateOn = false;
        bool italicStateOn = false;
        bool underlineStateOn = false;
        int k;
        // Counts the non-'\r' characters seen so far and serves as the 1-based position passed to
        // Characters; in 'a\rb' the b at k=2 is read as Characters(2, 1).
        int realCharPos = 0;

        for (k = 0; k < s.Length; k++)
        {
          char charAtK = s[k];
          if (charAtK == '\r') //ignore these
          {
          }
          else
          {
            string t;
            realCharPos++;
            bool isItLineEnd = IsSegmentBreak(charAtK);
            if (isItLineEnd)
            {
              buffer.AddChar('\uE021', true);
            }
            else if (IsSegmentPartBreak(charAtK))
            {
              buffer.AddChar('\uE020', true);
            }
            else
            {
              t = textRange.Characters(realCharPos, 1).Text;
              f = textRange.Characters(realCharPos, 1).Font;
              isBoldOn = f.Bold;
              isItalicOn = f.Italic;
              isUnderlineOn = f.Underline;

              // No comparison is made for k == 0. After that, a null previous color also counts as
              // a change, which happens when only '\r' or break characters came before.
              if (k > 0)
              {
                if ((c == null) || (f.Color == null))
                {
                  buffer.AddChar('\uE020', true);
                }
                else if ((c.RGB != f.Color.RGB) || (sameAllsize != f.Size) || (sameAllname != f.Name) || (sameAllsubscript != f.Subscript) || (sameAllsuperscript != f.Superscript))
                {
                  buffer.AddChar('\uE020', true);
                }
              }
              c = f.Color;

              sameAllsize = f.Size;
              sameAllname = f.Name;
              sameAllsubscript = f.Subscript;
              sameAllsuperscript = f.Superscript;

              if (boldStateOn != (isBoldOn == MsoTriStateWrapper.msoTrue))
              {
                boldStateOn = (isBoldOn == MsoTriStateWrapper.msoTrue);
                if (boldStateOn)
                {
                  buffer.AddChar('\uE000', true);
                }
                else
                {
                  buffer.AddChar('\uE001', true);
                }
              }
              if (italicStateOn != (isItalicOn == MsoTriStateWrapper.msoTrue))
              {
                italicStateOn = (isItalicOn == MsoTriStateWrapper.msoTrue);
                if (italicStateOn)
                {
                  buffer.AddChar('\uE002', true);
                }
                else
                {
                  buffer.AddChar('\uE003', true);
                }
              }
              if (underlineStateOn != (isUnderlineOn == MsoTriStateWrapper.msoTrue))
              {
                underlineStateOn = (isUnderlineOn == MsoTriStateWrapper.msoTrue);
                if (underlineStateOn)
                {
                  buffer.AddChar('\uE004', true);
                }
                else
                {
                  buffer.AddChar('\uE005', true);
                }
              }
              buffer.AddChar(charAtK, false);
            }
          }
        }

        // Closes any style still on and ends with a segment break, matching StoreCharacters.
        if (boldStateOn)
        {
          buffer.AddChar('\uE001', true);
        }
        if (italicStateOn)
        {
          buffer.AddChar('\uE003', true);
        }
        if (underlineStateOn)
        {
          buffer.AddChar('\uE005', true);
        }
        buffer.AddChar('\uE021', true);
      }
      return true;
    }

    /// <summary>
    /// Returns the next shape in traversal order, or null when the slides run out. Master shapes
    /// come first (currentSlide 0), then each slide's shapes. A table yields its cells column by
    /// column, skipping cells merged with the one above or to the left, and a group yields members
    /// 1..n. After its cells or members, the container shape itself is returned and currentShape
    /// advances. Import and export rely on this exact order.
    /// </summary>
    ShapeWrapper getNextShape()
    {
      ShapesWrapper actSlide;
      if (currentSlide == 0)
      {
        actSlide = myPresentation.SlideMaster.Shapes;
      }
      else
      {
        if (myPresentation.Slides.Count > 0)
        {
          actSlide = myPresentation.Slides.Index(currentSlide).Shapes;
        }
        else
        {
          return null;
        }
      }

      // When the current slide has no shape at currentShape, moves to the next slide and starts at
      // shape 1; repeating this passes over slides without shapes.
      while (actSlide.Count < currentShape)
      {
        currentSlide++;
        if (myPresentation.Slides.Count < currentSlide)
        {
          return null;
        }
        currentShape = 1;
        actSlide = myPresentation.Slides.Index(currentSlide).Shapes;
      }
      ShapeWrapper actShape = actSlide.Item(currentShape);
      if (inTableIdx == -1)
      {
        if (actShape.Type == MsoShapeTypeWrapper.msoTable)
        {
          inTableIdx = 0;
          return actShape.Table.Cell(1, 1).Shape;
        }
      }
      else
      {
        while (true)
        {
          inTableIdx++;
          int row, col;
          // Column-major mapping: with 3 rows, counter 1 gives row 2, col 1 and counter 3 gives
          // row 1, col 2; once col exceeds the column count the table is finished.
          col = (inTableIdx / actShape.Table.Rows.Count) + 1;
          row = (inTableIdx % actShape.Table.Rows.Count) + 1;
          if (col > actShape.Table.Columns.Count)
          {
            break;
          }
          CellWrapper cell = actShape.Table.Cell(row, col);
          // skip a cell that is merged with the cell above it
          if (row > 1 && cell == actShape.Table.Cell(row - 1, col))
          { continue; }
          // skip a cell that is merged with the cell on its left
          if (col > 1 && cell == actShape.Table.Cell(row, col - 1))
          { continue; }
          return cell.Shape;
        }
      }

      if (inGroupIdx == -1)
      {
        if (actShape.Type == MsoShapeTypeWrapper.msoGroup && actShape.GroupItems.Count > 0)
        {
          inGroupIdx = 1;
          return actShape.GroupItems.Item(inGroupIdx++);
        }
      }
      else
      {
        if (actShape.GroupItems.Count >= inGroupIdx)
        {
          return actShape.GroupItems.Item(inGroupIdx++);
        }
      }
      // A top-level shape is finished: it is counted for progress, group and table state is
      // cleared, and the post-increment makes the next call look at the following shape.
      idxofCurrentShape++;
      inGroupIdx = -1;
      inTableIdx = -1;
      return actSlide.Item(currentShape++);
    }

    /// <summary>
    /// Pulls shapes until one passes IsValid and has been written to the buffer; since
    /// ShapeIntoBuffer always returns true, the first valid shape ends the loop. A null shape means
    /// the presentation is exhausted and the buffer stays empty.
    /// </summary>
    void ReadNextShape()
    {
      ShapeWrapper sel;
      do
      {
        this.ProgressN = idxofCurrentShape;

        sel = getNextShape();

        if (sel == null)
        {
          return;
        }
      }
      while (!(IsValid(sel) && ShapeIntoBuffer(sel)));
    }

    /// <summary>
    /// In Segment mode characters come from the buffer, which is refilled one shape at a time. When
    /// no shape is left, a NUL is queued as a marker and the method calls itself, so the caller
    /// receives '\0' as the end of input.
    /// </summary>
    public override char GetNextChar()
    {
      if (configuration.ImportType == MSPowerPointConverterConfiguration.MSPowerPointImportType.Segment)
      {
        // it's the segmenting method

        if (this.Cancelled)
        {
          Cancel();
          // Returns a NUL character after cancelling (Cancel drops the buffer), which signals the end of input to the caller.
          return '\x0';
        }

        if (buffer.Count == 0)
        {
          ReadNextShape();

        }
        if (buffer.Count > 0)
        {
          return buffer.GetChar();
        }
        else
        {
          buffer.AddChar('\x0', true);
          return GetNextChar();
        }
      }
      else
      {
        // it's the original simple method
        return base.GetNextChar();
      }
    }

    /// <summary>
    /// In Segment mode the presentation and application held by this object are released through
    /// ClosePowerPoint; other modes defer to the base class.
    /// </summary>
    public override void CleanupAfterException()
    {
      if (configuration.ImportType == MSPowerPointConverterConfiguration.MSPowerPointImportType.Segment)
      {
        ClosePowerPoint();
      }
      else
      {
        base.CleanupAfterException();
      }
    }

		/// <summary>
		/// Sets up a Segment-mode import: prepares the working directory, gets PowerPoint from the
		/// pool, creates the .mrd working copy, resets traversal state, can queue the master footer
		/// and sets the progress total. A presentation that is already open is reused, and only the
		/// state is reset.
		/// </summary>
		public override void OpenDocument(string filePath, ImportTask importTask)
    {
      if (configuration.ImportType == MSPowerPointConverterConfiguration.MSPowerPointImportType.Segment)
      {
        // it's the segmenting method

        mrdOutputFileName = workingDirectory + Path.DirectorySeparatorChar + workingFileName + ".mrd";
        this.MaxProgress = 0;
        IDirectoryInfo dirInfo = FileSystem.DirectoryInfo.New(workingDirectory);
        if (!dirInfo.Exists)
        {
          dirInfo.Create();
          // Polls every 100 ms until the new directory is visible, before anything is saved into
          // it.
          while (!FileSystem.Directory.Exists(workingDirectory))
          {
            Thread.Sleep(100);
          }
        }
        Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
        if (myPresentation == null)
        {
          closed = false;
          try
          {
            if (!AppDefines.RunningInNonInteractiveEnvironment)
            {
              // The pool reports through myAppStartedByUs whether it started this instance, and
              // ClosePowerPoint passes that value back when releasing it.
              myApp = (ApplicationClassWrapper)((OfficeApplicationPool)PowerPointApplicationPool.Instance).GetOfficeApplicationClass(ref myAppStartedByUs);

              ModifiedTextRangeList = new List<ModifiedTextRange>();
            }
            else
            {
              myApp = (ApplicationClassWrapper)((OfficeApplicationPool)PowerPointApplicationPool.Instance).GetOfficeApplicationClass(ref myAppStartedByUs);
              myApp.FeatureInstall = MsoFeatureInstallWrapper.msoFeatureInstallNone;

              ModifiedTextRangeList = null;
            }
          }
          catch
          {
            // Any failure while getting PowerPoint is rethrown as a generic exception carrying the
            // localized Office error text.
            throw new Exception(RentaZoResourceManager.Instance.GetString("DocConverters.OfficeError"));
          }
          if (FileSystem.File.Exists(mrdOutputFileName))
          {
            try
            {
              FileSystem.File.Delete(mrdOutputFileName);
            }
            catch
            { }
          }
          // The major version is the text before the first '.' of the Version string; a value
          // above 11 adds a warning to the progress dialog.
          if (Convert.ToInt32(myApp.Version.Substring(0, myApp.Version.IndexOf('.'))) > 11)
          {
            string warningMessage =
              RentaZoResourceManager.Instance.GetString("DocConverters.HighOfficeVersionWarningPPT");
            AddMessageToProgressDlg(warningMessage, true);
          }

          // we have to resave the document into a temporary file
          // because PPT only stores a small part of document into
          // memory and then dynamically loads/unloads parts
          // of rest of document (depends on ALLOWINPLACEACTIVATION parameter)
          // see also http://support.microsoft.com/default.aspx?scid=AC;DOCPPT;828324
          myPresentation = myApp.Presentations.Open(filePath,
            MsoTriStateWrapper.msoTrue // ReadOnly
            , MsoTriStateWrapper.msoTrue // Untitled
            , MsoTriStateWrapper.msoFalse); // WithWindow
          myPresentation.SaveAs(mrdOutputFileName, PpSaveAsFileTypeWrapper.ppSaveAsDefault, MsoTriStateWrapper.msoTrue);
          myPresentation.Close();
          // The copy is reopened writable because ReplaceCurrentSegmentPartWithID edits its text
          // in place.
          myPresentation = myApp.Presentations.Open(mrdOutputFileName,
            MsoTriStateWrapper.msoFalse, // ReadOnly
            MsoTriStateWrapper.msoTrue, // Untitled
            MsoTriStateWrapper.msoFalse); // WithWindow
        }
        lastProcessedtr = null;

        currentSlide = 0;
        currentShape = 1;
        inGroupIdx = -1;
        inTableIdx = -1;
        buffer = new Buffer(this);

        //find out footer and master usage
        PresentationWrapper pr = myPresentation;
        MasterWrapper cont = pr.SlideMaster;
        includeMaster = configuration.IncludeSlideMaster;
        // The footer counts only when the master is included and its footer text is not empty. Its
        // text is queued first, so it becomes the first segment, which ExportDocument reads as
        // segmentedText[0].
        includeMFooter = (includeMaster && cont.HeadersFooters.Footer.Text != "");
        string s = "";
        if (includeMFooter)
        {
          s += "T";
          StringToBuffer(cont.HeadersFooters.Footer.Text);
        }
        else
        {
          s += "F";
        }
        if (includeMaster)
        {
          s += "T";
        }
        else
        {
          s += "F";
          // Without the master, traversal starts at slide 1.
          currentSlide++;
        }
        // Prefixes the master name with two flag letters and ';', so a queued footer with an
        // included master gives 'TT;' plus the name. ExportDocument reads the two letters and
        // strips three characters, so the prefix must keep exactly this length.
        cont.Name = s + ";" + cont.Name;

        // calculate max progress
        totalNumOfShapes = 1; // whole master
        // Example: 3 slides of 4 shapes and an included master of 5 shapes give 1 + 12 + 5 = 18.
        // With a preview MaxProgress becomes 36, and CreateHTMLPreviewFiles uses the second half.
        idxofCurrentShape = 0;
        foreach (SlideWrapper slide in myPresentation.Slides)
          totalNumOfShapes += slide.Shapes.Count;

        if (includeMaster)
        {
          totalNumOfShapes += cont.Shapes.Count; // slidemaster
        }
        this.MaxProgress = totalNumOfShapes;

        // when we create a preview, we have to count with it,ed
        if (createPreview)
        {
          this.MaxProgress *= 2;
        }
      }
      else
      {
        // it's the original simple method
        base.OpenDocument(filePath, importTask);
      }

    }

    /// <summary>
    /// Queues a plain string followed by a segment break, with no formatting markers.
    /// </summary>
    private void StringToBuffer(string s)
    {
      for (int i = 0; i < s.Length; i++)
      {
        buffer.AddChar(s[i], false);
      }
      buffer.AddChar('\uE021', true);
    }

    /// <summary>
    /// Called for each finished segment part. It finds the part's characters in the buffer and
    /// removes them, then in the live presentation replaces the first occurrence of that text at or
    /// after lastProcessedtrPos with the part ID. Always returns null in Segment mode. The ID is
    /// one character followed by digits, as 'L12' gives 12; Convert.ToInt32 throws otherwise.
    /// </summary>
    protected override SegmentPartInfo ReplaceCurrentSegmentPartWithID(string segmentPartStringID, int length, int offset)
    {
      if (configuration.ImportType == MSPowerPointConverterConfiguration.MSPowerPointImportType.Segment)
      {
        // it's the segmenting method

        int aktid;
        aktid = Convert.ToInt32(segmentPartStringID.Substring(1));
        if (aktid > maxid)
        {
          maxid = aktid;
        }

        int fBuffer;
        LetterItem aktLetter;

        // Buffer index of the part's first character; a negative result means it is not there, and
        // nothing is changed.
        fBuffer = buffer.GetIndexOfChar(offset + length);

        if (fBuffer < 0)
        {
          return null;
        }
        aktLetter = buffer[fBuffer];

        // The 'L0' ID only discards the buffered characters; the presentation is not edited.
        if (segmentPartStringID == "L0")
        {
          buffer.ClearBufferUntil(fBuffer + length);
          return null;
        }

        string searchString = "";

        for (int i = 0; i < length; i++)
        {
          searchString = searchString + buffer[fBuffer + i].Char;
        }
        // Everything up to the end of the part is dropped from the buffer, whether or not the text
        // is found below.
        buffer.ClearBufferUntil(fBuffer + length);
        // process character codes

        if (aktLetter.TextBox == null)
        {
          return null;
        }

        // Text effects are not searched with Find, so the replacement is a plain string splice
        // from lastProcessedtrPos, after which the position moves just past the inserted ID.
        if (aktLetter.TextBox.Type == MsoShapeTypeWrapper.msoTextEffect)
        {
          TextEffectFormatWrapper tev = aktLetter.TextBox.TextEffect;

          if (lastProcessedtr != tev)
          {
            lastProcessedtrPos = 0;
          }

          string textToSearchIn = tev.Text;
          int iPos = textToSearchIn.IndexOf(searchString, lastProcessedtrPos);
          if (iPos > -1)
          {
            tev.Text = textToSearchIn.Substring(0, iPos) + segmentPartStringID + textToSearchIn.Substring(iPos + searchString.Length);
            lastProcessedtrPos = iPos + segmentPartStringID.Length;
          }
          else
          {
            // A miss starts the next search on the same text effect from the beginning.
            lastProcessedtrPos = 0;
          }
          lastProcessedtr = aktLetter.TextBox.TextEffect;
          return null;
        }

        TextRangeWrapper trFull = aktLetter.TextBox.TextFrame.TextRange;

        if (lastProcessedtr != trFull)
        {
          lastProcessedtrPos = 0;
        }

        TextRangeWrapper finding = trFull.Find(searchString, lastProcessedtrPos, MsoTriStateWrapper.msoTrue, MsoTriStateWrapper.msoFalse);
        if (finding != null)
        {
          ModifiedTextRange mtr;
          mtr.tr = finding;
          // Example: 'Hello world' (11 characters) replaced by 'L3' loses 9 characters, which the
          // preview later pads back.
          mtr.numOfRemovedChars = searchString.Length - segmentPartStringID.Length;
          // The list is kept only in interactive runs.
          ModifiedTextRangeList?.Add(mtr);
          string fontName = finding.Font.Name;
          // The font name is read before the text is overwritten and restored afterwards when it
          // was not empty.
          finding.Text = segmentPartStringID;
          if (fontName != "")
          {
            finding.Font.Name = fontName;
          }
          // Start is 1-based, so an ID 'L3' at Start 5 sets the position to 6, the ID's last
          // character, and the next Find searches after it.
          lastProcessedtrPos = finding.Start + segmentPartStringID.Length - 1;
        }
        else
        {
          lastProcessedtrPos = 0;
        }
        lastProcessedtr = trFull;

        return null;
      }
      else
      {
        // it's the original simple method
        return base.ReplaceCurrentSegmentPartWithID(segmentPartStringID, length, offset);
      }

    }

    /// <summary>
    /// Runs once until the next open. It drops the buffer and search state, closes and releases the
    /// presentation while ignoring errors, then hands the application back to the pool.
    /// </summary>
    public void ClosePowerPoint()
    {
      if (!closed)
      {
        buffer = null;
        lastProcessedtr = null;
        ModifiedTextRangeList = null;

        // First close our own presentation.
        if (myPresentation != null)
        {
          try
          {
            myPresentation.Close();
          }
          catch
          { }
          finally
          {
            // Release our own COM reference to the presentation.
            try
            {
              myPresentation.ReleaseComObject();
            }
            catch
            { }
            myPresentation = null;
          }
        }

        // Flush the runtime-callable wrappers so the COM references are actually released.
        GC.Collect();
        GC.WaitForPendingFinalizers();

        if (myApp != null)
        {
          // Return the instance to the pool under the app lock; if the lock cannot be
          // taken in time, only release our own COM reference.
          bool lockTaken = false;
          try
          {
            Monitor.TryEnter(PowerPointComAppHolder.AppLock, TimeSpan.FromSeconds(30), ref lockTaken);
            if (lockTaken)
            {
              PowerPointComAppHolder.ReleaseApp(myApp, myAppStartedByUs);
            }
            else
            {
              Log.WriteError("ClosePowerPoint: timed out acquiring AppLock; "
                            + "releasing the PowerPoint COM reference without quitting.");
              try { myApp.ReleaseComObject(); } catch { }
            }
            myApp = null;
          }
          finally
          {
            if (lockTaken)
            {
              Monitor.Exit(PowerPointComAppHolder.AppLock);
            }
          }
        }

        closed = true;
      }
    }

    /// <summary>
    /// In Segment mode, saves the labelled presentation back over the .mrd file for ExportDocument
    /// to reopen later, then either closes PowerPoint or builds the preview first.
    /// </summary>
    public override void ImportFinished()
    {
      if (configuration.ImportType == MSPowerPointConverterConfiguration.MSPowerPointImportType.Segment)
      {
        // it's the segmenting method

        if (myPresentation != null)
        {   // maybe there is nothing to import in the document and
          //   myPresentation is undef.
          myPresentation.SaveAs(mrdOutputFileName, PpSaveAsFileTypeWrapper.ppSaveAsDefault, MsoTriStateWrapper.msoTrue);
          if (!createPreview)
          {
            ClosePowerPoint();
          }
          else
          {
            try
            {
              // CreateHTMLPreviewFiles closes PowerPoint itself once the HTML is saved, so the
              // ClosePowerPoint in finally then does nothing because of the closed flag.
              CreateHTMLPreviewFiles();

            }
            catch (Exception ex)
            {
              string warning =
                RentaZoResourceManager.Instance.GetString("DocConverters.CreatePreviewFilesError") + ex.Message;
              AddMessageToProgressDlg(warning, true);
            }
            finally
            {
              // A preview that failed, timed out or was cancelled leaves PowerPoint open.
              ClosePowerPoint();
            }

          }
        }
        else
        {
          ClosePowerPoint();
        }
      }
      else
      {
        // it's the original simple method
        base.ImportFinished();
      }
    }

    private void CreateHTMLPreviewFiles()
    {
      // Creating preview:
      //    - save the original PPT/PPTX as html in to a new folder
      //    - open every slide one-by-one, set only their caption 
      //      texboxes visible and only untranslated textboxes are 
      //      visible (blue)
      //    - this (200%) progress is divided by the number of 
      //      slides overall

      this.AddMessageToProgressDlg(RentaZoResourceManager.Instance.GetString("Import.CreatePreview"), false);
      // MaxProgress was doubled in OpenDocument when a preview is requested, so 0.5 marks the end
      // of the import half.
      this.ProgressN = (int)(MaxProgress * 0.5);

      string prevFolderName = workingDirectory + Path.DirectorySeparatorChar + workingFileName + ".preview";

      if (!FileSystem.Directory.Exists(prevFolderName))
      {
        FileSystem.Directory.CreateDirectory(prevFolderName);
      }

      // Waits for the presentation to report Saved, polling every 10 ms, unless the import is
      // cancelled.
      while (myPresentation.Saved == MsoTriStateWrapper.msoFalse)
      {
        if (this.Cancelled)
        {
          break;
        }

        Thread.Sleep(10);
      }

      if (ModifiedTextRangeList != null && ModifiedTextRangeList.Count > 0)
      {
        // Walks the recorded ranges from last to first and appends filler characters to each,
        // numOfRemovedChars × 1.4 truncated, so 9 removed characters give 12 fillers.
        for (int i = ModifiedTextRangeList.Count - 1; i >= 0; i--)
        {
          ModifiedTextRange mtr = ModifiedTextRangeList[i];
          System.Text.StringBuilder sb = new System.Text.StringBuilder(mtr.tr.Text);
          for (int j = 0; j < (int)((float)mtr.numOfRemovedChars * 1.4); j++)
          {
            sb.Append('�');
          }
          mtr.tr.Text = sb.ToString();
        }
      }
      this.ProgressN = (int)(MaxProgress * 0.55);
      int slCount = myPresentation.Slides.Count;

      string htmlFileName = prevFolderName + Path.DirectorySeparatorChar + workingFileName;
      // The later steps expect this save to leave a folder named after the HTML file plus '_'
      // beside it. The loop below waits for Saved until the default preview timeout, throws when
      // it expires, and just returns on cancel.
      myPresentation.SaveAs(htmlFileName + ".html", PpSaveAsFileTypeWrapper.ppSaveAsHTML, MsoTriStateWrapper.msoTrue);
      DateTime overallProcessTimeout = DateTime.Now.Add(PreviewCreationTimoutHelper.DefaultTimeout);
      while (myPresentation.Saved == MsoTriStateWrapper.msoFalse)
      {
        if (this.Cancelled)
        {
          return;
        }

        if (DateTime.Now > overallProcessTimeout)
        {
          throw new Exception("Preview creation timed out.");
        }

        Thread.Sleep(300);
      }

      RemoveUnnecessaryPrevFiles(prevFolderName);

      // PowerPoint is closed before the file work below, and the main HTML file is deleted; only
      // the files from the side folder are kept.
      ClosePowerPoint();
      FileSystem.File.Delete(htmlFileName + ".html");

      this.ProgressN = (int)(MaxProgress * 0.6);
      // find L and change tags to segments, save them back to original place

      string[] contentDirs = FileSystem.Directory.GetDirectories(Path.GetDirectoryName(htmlFileName), Path.GetFileName(htmlFileName) + "_*");
      if (contentDirs.Length > 0)
      {
        // Only the first matching folder is used. RelUrlBase is its name from the working file
        // name onward plus '/', passed to Convert2Htmlp for the rewritten pages.
        int idx = contentDirs[0].LastIndexOf(Path.GetFileName(htmlFileName));
        string RelUrlBase = contentDirs[0].Substring(idx) + "/";
        string[] files = FileSystem.Directory.GetFiles(contentDirs[0]);
        // Each slide page gets an equal share of 40% of MaxProgress after the midpoint; with
        // MaxProgress 36 and 3 slides the share is 4.8, so the first page reports 18 to 22.8.
        float idx2 = (float)(MaxProgress * 0.4 / slCount);
        float kozos = 0;
        foreach (string file in files)
        {
          string newfile = prevFolderName + Path.DirectorySeparatorChar + Path.GetFileName(file);
          if (Path.GetExtension(file) == ".html")
          {
            // HTML files whose path contains 'slide' are converted to an .htmlp file in the
            // preview folder, and every HTML file is then deleted. Non-HTML files are moved up
            // into the preview folder, replacing any file of the same name.
            if (file.IndexOf("slide") >= 0)
            {
              Encoding enc = DetectEncoding(file);
              Convert2Htmlp(file, newfile + "p", enc, SourceType.HTML_Content_Dir, RelUrlBase, (float)(MaxProgress / 2 + idx2 * kozos), (float)(MaxProgress / 2 + idx2 * (kozos + 1)), null);
              kozos++;
            }
            FileSystem.File.Delete(file);
          }
          else
          {
            if (FileSystem.File.Exists(newfile))
            {
              FileSystem.File.Delete(newfile);
            }
            IOHelper.MoveFileRetry(file, newfile);
          }
        }
        FileSystem.Directory.Delete(contentDirs[0]);
      }
      this.ProgressN = MaxProgress;

    }

    /// <summary>
    /// Deletes every .mso file under the preview folder, including subfolders, and ignores files
    /// that cannot be deleted.
    /// </summary>
    private void RemoveUnnecessaryPrevFiles(string previewFolderName)
    {
      IDirectoryInfo directoryInfo = FileSystem.DirectoryInfo.New(previewFolderName);
      foreach (IFileInfo fileInfo in directoryInfo.GetFiles("*.mso", SearchOption.AllDirectories))
      {
        try
        {
          IOHelper.DeleteFileRetry(fileInfo.FullName);
        }
        catch
        { }
      }
    }

    /// <summary>
    /// Returns the next "L" followed by at least one digit, starting at intcuridx, and moves
    /// intcuridx just past it. An 'L' with no digits after it is passed over.
    /// </summary>
    private string FindNextLab(string src, ref int intcuridx)
    {
      // return "" if not found
      int fp = src.IndexOf('L', intcuridx);
      if (fp == -1)
      {
        return "";
      }
      // The returned label keeps its 'L', which ExportDocument strips. Example: in 'aL bL12 x'
      // from 0, the bare 'L' at 1 is passed over and 'L12' is returned with intcuridx set to 7.
      int fp2 = fp;
      do
      {
        fp++;
      }
      while ((fp < src.Length) && (src[fp] >= '0') && (src[fp] <= '9'));
      intcuridx = fp;
      if ((fp - fp2) < 2)
      {
        return FindNextLab(src, ref intcuridx);
      }
      return src.Substring(fp2, fp - fp2);
    }

    /// <summary>
    /// Decides whether the current segment part carries the label digits searchlab, moving
    /// currentsegment and currentsegpart forward past parts with lower numbers. Equal gives true.
    /// Lower moves to the next part, or to the first part of the next segment, and retries. Higher
    /// gives false without moving, so that label gets no part. Returns false once the segments run
    /// out.
    /// </summary>
    private bool SegPartCoversLabel(ExSegmentCollection segments, ref int currentsegment, ref int currentsegpart, string searchlab)
    {
      if (currentsegment >= segments.Count)
      {
        return false;
      }
      ExSegment aktseg = segments[currentsegment];
      if (aktseg.SegmentParts.Length <= currentsegpart)
      {
        currentsegment++;
        if (currentsegment >= segments.Count)
        {
          return false;
        }
        aktseg = segments[currentsegment];
        currentsegpart = 0;
      }
      ExSegmentPart aktsegpart = aktseg.SegmentParts[currentsegpart];
      int i = 0;
      while ((aktsegpart.PartID[i] >= '0') && (aktsegpart.PartID[i] <= '9'))
      {
        i++;
        if (i >= aktsegpart.PartID.Length)
        {
          break;
        }
      }
      // The part's number is the leading run of digits of its PartID.
      string fndsegpartlab = aktsegpart.PartID.Substring(0, i);
      if (fndsegpartlab == searchlab)
      {
        return true;
      }
      // Convert.ToInt32 throws on an empty string, so every PartID reached here must begin with a
      // digit.
      if (Convert.ToInt32(fndsegpartlab) < Convert.ToInt32(searchlab))
      {
        currentsegpart++;
        return SegPartCoversLabel(segments, ref currentsegment, ref currentsegpart, searchlab);
      }
      return false;
    }

    /// <summary>
    /// Puts one segment part's text into the shape in place of the label 'L' plus curlab. The text
    /// is the slice of s.Text from the previous part's pos (or 0) up to this part's pos, so
    /// previous pos 4 and this pos 10 give characters 4–9. If the label is not found, the slice is
    /// inserted at lastProcessedtrPos instead, and that position then advances by the slice length.
    /// </summary>
    private void AddSegmentPartToShape(ExSegment s, int currentsegpart, ShapeWrapper sh, string curlab)
    {
      curlab = "L" + curlab;
      int i = 0;
      if (currentsegpart > 0)
      {
        i = ((ExTag)s.SegmentParts[currentsegpart - 1]).pos;
      }

      ExTag psg = s.SegmentParts[currentsegpart];

      if (sh.Type == MsoShapeTypeWrapper.msoTextEffect)
      {
        if (lastProcessedtr != sh.TextEffect)
        {
          lastProcessedtrPos = 0;
        }

        string textToSearchIn = sh.TextEffect.Text;

        int iPos = textToSearchIn.IndexOf(curlab, lastProcessedtrPos);
        if (iPos > -1)
        {
          sh.TextEffect.Text = textToSearchIn.Substring(0, iPos) + s.Text.Substring(i, psg.pos - i) + textToSearchIn.Substring(iPos + curlab.Length);
        }
        else
        {
          sh.TextEffect.Text = textToSearchIn.Substring(0, lastProcessedtrPos) + s.Text.Substring(i, psg.pos - i) + textToSearchIn.Substring(lastProcessedtrPos);
        }

        lastProcessedtrPos = lastProcessedtrPos + psg.pos - i;
        lastProcessedtr = sh.TextEffect;

        // A text effect has only whole-text formatting, so any bold or italic format of positive
        // length in the segment turns bold or italic on for the whole effect.
        for (int k = 0; k < s.CharFormats.Length; k++)
        {
          ExCharFormat cf = s.CharFormats[k];
          if (cf.Length > 0)
          {
            if (cf.FormatType == ExCharFormatType.Bold)
            {
              sh.TextEffect.FontBold = MsoTriStateWrapper.msoTrue;
            }
            if (cf.FormatType == ExCharFormatType.Italic)
            {
              sh.TextEffect.FontItalic = MsoTriStateWrapper.msoTrue;
            }
          }
        }

        return;
      }


      TextRangeWrapper tr = sh.TextFrame.TextRange;
      // On a new text range the search restarts at 0, and the span from the first ‹ to the first ›
      // is cut out of the text.
      if (lastProcessedtr != tr)
      {
        lastProcessedtrPos = 0;
        // eltavolitjuk a korabbi search-eket a szovegbol
        string shapetext = tr.Text;
        int idx1 = shapetext.IndexOf('‹');
        if (idx1 >= 0)
        {
          int idx2 = shapetext.IndexOf('›');
          string checkedshape = shapetext.Substring(0, idx1);
          checkedshape += shapetext.Substring(idx2 + 1);
          tr.Text = checkedshape;
        }
      }
      int firstp = lastProcessedtrPos;

      TextRangeWrapper found = tr.Find(curlab, lastProcessedtrPos, MsoTriStateWrapper.msoTrue, MsoTriStateWrapper.msoFalse);
      if (found != null)
      {
        firstp = found.Start;
        string fonttype = found.Font.Name;
        found.Text = s.Text.Substring(i, psg.pos - i);
        found.Font.Name = fonttype;
        //delete underlined style of matched text - may it's not suitable...
        found.Font.Underline = MsoTriStateWrapper.msoFalse;
        found.Text = s.Text.Substring(i, psg.pos - i);
        // Applies when the segment's first part ID is 'L0' and the match is not at the end of the
        // text.
        if ((s.SegmentParts[0].PartID == "L0") && (found.Start < tr.Length - 1))
        {
          found = tr.Characters(found.Start, 1); //original L was in the middle of a line so after search there will be a space before the new string
          if (found.Text == " ")
          {
            found.Text = "";
          }
        }
      }
      else
      {
        // With no label found, the slice is inserted into the plain text at lastProcessedtrPos and
        // its underline is cleared.
        int incrpos = psg.pos - i;
        tr.Text = tr.Text.Insert(lastProcessedtrPos, s.Text.Substring(i, incrpos));
        tr.Characters(lastProcessedtrPos, incrpos).Font.Underline = MsoTriStateWrapper.msoFalse;
      }
      lastProcessedtrPos = lastProcessedtrPos + psg.pos - i;
      lastProcessedtr = tr;


      // Formats that overlap this part's range [i, psg.pos) are clipped to it, shifted to shape
      // positions by firstp - i, and queued in cellformatting. Example: i 4, pos 10, firstp 20 and
      // a format at 2 of length 5 is clipped to 4–7 and stored as start 20, length 3.
      for (int k = 0; k < s.CharFormats.Length; k++)
      {
        ExCharFormat cf = s.CharFormats[k];
        if ((cf.Start < psg.pos) && (cf.Start + cf.Length > i))
        {
          int ofstr = cf.Start;
          if (ofstr < i)
          {
            ofstr = i;
          }
          int oftr = cf.Start + cf.Length;
          if (oftr > psg.pos)
          {
            oftr = psg.pos;
          }
          ofstr = ofstr + firstp - i;
          oftr = oftr + firstp - i;
          if ((oftr - ofstr) > 0)
          {
            ExCharFormat ncf = new ExCharFormat(cf.FormatType);
            ncf.Start = ofstr;
            ncf.Length = oftr - ofstr;
            cellformatting.Add(ncf);
          }
        }
      }
    }

    /// <summary>
    /// Segment-mode export runs only in interactive environments; otherwise, and in other modes,
    /// the base export is used. It reopens the .mrd copy and restores the master name and footer.
    /// It then walks the shapes in the same order as the import, replacing each label with the
    /// matching segment parts and their formatting. Finally it saves to targetPath and closes
    /// PowerPoint.
    /// </summary>
    public override void ExportDocument(ExSegmentCollection segmentedText, ExTranslationStatusCollection status, string targetPath, DocumentExportInfo docExportInfo, List<TranslationRowImpl> rows = null)
    {
      if (configuration.ImportType == MSPowerPointConverterConfiguration.MSPowerPointImportType.Segment)
      {
        // it's the segmenting method

        if (!AppDefines.RunningInNonInteractiveEnvironment)
        {
          // store the mrd working/TMP file's full path
          mrdOutputFileName = workingDirectory + Path.DirectorySeparatorChar + workingFileName + ".mrd";
          Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
          if (myPresentation == null)
          {
            closed = false;
            if (!AppDefines.RunningInNonInteractiveEnvironment)
            {
              myApp = (ApplicationClassWrapper)((OfficeApplicationPool)PowerPointApplicationPool.Instance).GetOfficeApplicationClass(ref myAppStartedByUs);
            }
            else
            {
              myApp = (ApplicationClassWrapper)((OfficeApplicationPool)PowerPointApplicationPool.Instance).GetOfficeApplicationClass(ref myAppStartedByUs);
              myApp.FeatureInstall = MsoFeatureInstallWrapper.msoFeatureInstallOnDemand;
            }

            // open the MRD file, that will contain all tags as searchable strings
            myPresentation = myApp.Presentations.Open(mrdOutputFileName, MsoTriStateWrapper.msoTrue  // ReadOnly
              , MsoTriStateWrapper.msoFalse // Untitled
              , MsoTriStateWrapper.msoFalse); // WithWindow

          }

          buffer = null;

          currentSlide = 0;
          currentShape = 1;
          // Progress counts segments, and ProgressN is set to the segment index k.
          MaxProgress = segmentedText.Count;

          int k = 0;

          // find out footer and master usage
          MasterWrapper cont = myPresentation.SlideMaster;
          string s = cont.Name;
          // Reads and strips the two-letter prefix and ';' written by OpenDocument; when the
          // footer flag is set, the footer takes the first segment.
          cont.Name = s.Substring(3);
          includeMFooter = (s[0] == 'T');
          includeMaster = (s[1] == 'T');
          if (includeMFooter)
          {
            cont.HeadersFooters.Footer.Text = segmentedText[k++].Text;
          }
          if (!includeMaster)
          {
            currentSlide = 1;
          }
          inGroupIdx = -1;
          inTableIdx = -1;

          lastProcessedtr = null;
          int currentsegpart = 0;

          ShapeWrapper aktshape = null;
          // Written in place of a label that no segment part covers.
          ExSegment endpart = new ExSegment("L0");
          while (!(this.Cancelled))
          {
            do
            {
              // Uses the same traversal and filter as the import, so labels come up in the order
              // they were assigned.
              aktshape = getNextShape();
            } while (aktshape != null && !IsValid(aktshape));

            // now we are moving on the shape - it should have a TextFrame
            if (aktshape == null)
            {
              break;
            }

            this.ProgressN = k;

            // first get all tags from this shape
            // then replace label strings with real origin tags
            string aktText;
            if (aktshape.Type == MsoShapeTypeWrapper.msoTextEffect)
            {
              aktText = aktshape.TextEffect.Text;
              // Bold and italic are cleared over the whole text first; the formats gathered in
              // cellformatting are applied afterwards to the restored characters.
              aktshape.TextEffect.FontBold = MsoTriStateWrapper.msoFalse;
              aktshape.TextEffect.FontItalic = MsoTriStateWrapper.msoFalse;
            }
            else
            {
              aktText = aktshape.TextFrame.TextRange.Text;
              aktshape.TextFrame.TextRange.Font.Bold = MsoTriStateWrapper.msoFalse;
              aktshape.TextFrame.TextRange.Font.Italic = MsoTriStateWrapper.msoFalse;
            }

            cellformatting = new ArrayList();
            int i;
            for (i = 0; i < aktText.Length; i++)
              if (aktText[i] == 'L')
                break;

            string j;
            int curpos = 0;
            // For each label in the shape's text as read before any replacement, every consecutive
            // part with that number is written in order; a label with no part gets endpart
            // instead.
            while ((j = FindNextLab(aktText, ref curpos)) != "")
            {
              j = j.Substring(1);
              bool seglabelfnd = false;
              while (SegPartCoversLabel(segmentedText, ref k, ref currentsegpart, j))
              {
                AddSegmentPartToShape(segmentedText[k], currentsegpart, aktshape, j);
                currentsegpart = currentsegpart + 1;
                seglabelfnd = true;
              }
              if (!seglabelfnd)
              {
                AddSegmentPartToShape(endpart, 0, aktshape, j);
              }
              i = curpos + j.Length;
              for (; i < aktText.Length; i++)
                if (aktText[i] == 'L')
                  break;
            }
            // Runs only after all labels of the shape are replaced. Text effects add nothing to
            // cellformatting, so only text frames are touched here.
            foreach (ExCharFormat cf in cellformatting)
            {
              if (cf.FormatType == ExCharFormatType.Bold)
              {
                aktshape.TextFrame.TextRange.Characters(cf.Start, cf.Length).Font.Bold = MsoTriStateWrapper.msoTrue;
              }
              if (cf.FormatType == ExCharFormatType.Italic)
              {
                aktshape.TextFrame.TextRange.Characters(cf.Start, cf.Length).Font.Italic = MsoTriStateWrapper.msoTrue;
              }
              if (cf.FormatType == ExCharFormatType.Underline)
              {
                aktshape.TextFrame.TextRange.Characters(cf.Start, cf.Length).Font.Underline = MsoTriStateWrapper.msoTrue;
              }
            }
          }


          // save the file, so labels are converted back to real tags with formattings
          if (FileSystem.File.Exists(targetPath))
          {
            try
            {
              FileSystem.File.Delete(targetPath);
            }
            catch
            { }
          }
          // Any existing target was deleted first, with errors ignored; the presentation is then
          // saved in the default format, and the loop waits until PowerPoint reports it saved.
          myPresentation.SaveAs(targetPath, PpSaveAsFileTypeWrapper.ppSaveAsDefault, MsoTriStateWrapper.msoTrue);
          while (myPresentation.Saved == MsoTriStateWrapper.msoFalse)
          {
            Thread.Sleep(10);
          }

          ClosePowerPoint();
          return;
        }
        else
        {
          base.ExportDocument(segmentedText, status, targetPath, docExportInfo, rows);
        }
      }
      else
      {
        // it's the original simple method
        base.ExportDocument(segmentedText, status, targetPath, docExportInfo, rows);
      }
    }

    /// <summary>
    /// Closes PowerPoint and removes the .mrd working copy, ignoring a failed delete.
    /// </summary>
    public override void Cancel()
    {
      ClosePowerPoint();
      if (FileSystem.File.Exists(mrdOutputFileName))
      {
        try
        { FileSystem.File.Delete(mrdOutputFileName); }
        catch
        { }
      }
    }




  }
}
