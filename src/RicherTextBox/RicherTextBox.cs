using Microsoft.Win32;
using Rtf2Html;
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using WeCantSpell.Hunspell;

namespace RicherTextBox
{
    [Guid("3658F666-8F5B-41F6-B8EB-1393BE4CF27C"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRicherTextBox
    {
        void SetSpellCheckKey(string keyCode);
        void ShowToolbar(bool show);
        void ShowContextualMenu(bool show);

        bool CanUndo();
        int Copy();
        int Paste();
        int PasteRtf();
        void SetText(string text);
        void SetTextRtf(string text);
        int Cut();
        int Undo();
        string GetTextAll();
        string GetRtfAll();
        int LineCount();
        int CurrentLine();
        int LineLength();
        string SelectedText();
        int SelectText(int startPos, int selLength);
        int SelectTextAll();
        string ExportRtf2Html(string exportFolder = "");
        string SaveAsRtf(string exportFile);
        string ImportRtf(string importFile, bool clear);
        string ImportHtml(string importFile);
        void rtbDocument_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e);
        void SetFontSize(float newSize);
        void SetFontFamily(string fFam);
    }

    [Guid("21A84025-63E5-432B-84D7-B10D14A40439"), ComVisible(true), ClassInterface(ClassInterfaceType.None)]
    public class RicherTextBox : UserControl, IRicherTextBox
    {
        private static readonly Lazy<WordList> Dictionary = new Lazy<WordList>(() =>
        {
            string file = Path.Combine(Path.GetDirectoryName(new Uri(typeof(RicherTextBox).Assembly.CodeBase).LocalPath), "en_US.dic");
            return File.Exists(file) ? WordList.CreateFromFiles(file) : null;
        });
        private readonly RichTextBox rtbDocument = new RichTextBox { Dock = DockStyle.Fill };
        private Keys spellCheckKey = Keys.F7;

        public RicherTextBox()
        {
            rtbDocument.KeyUp += rtbDocument_KeyUp;
            Controls.Add(rtbDocument);
        }

        private Font SelectionFont => rtbDocument.SelectionFont ?? rtbDocument.Font;

        public void SetSpellCheckKey(string keyCode) => spellCheckKey = (Keys)Enum.Parse(typeof(Keys), keyCode, true);

        public void ShowToolbar(bool show)
        {
        }

        public void ShowContextualMenu(bool show)
        {
        }

        public bool CanUndo() => rtbDocument.CanUndo;

        public int Copy() => Run(rtbDocument.SelectionLength > 0, rtbDocument.Copy);

        public int Paste() => Run(Clipboard.ContainsText(), () => rtbDocument.SelectedText = Clipboard.GetText());

        public int PasteRtf() => Run(Clipboard.ContainsText(TextDataFormat.Rtf), () => rtbDocument.SelectedRtf = Clipboard.GetText(TextDataFormat.Rtf));

        public void SetText(string text) => rtbDocument.Text = text;

        public void SetTextRtf(string text) => rtbDocument.Rtf = text;

        public int Cut() => Run(rtbDocument.SelectionLength > 0, rtbDocument.Cut);

        public int Undo() => Run(rtbDocument.CanUndo, rtbDocument.Undo);

        public string GetTextAll() => rtbDocument.Text;

        public string GetRtfAll() => rtbDocument.Rtf;

        public int LineCount() => rtbDocument.Lines.Length;

        public int CurrentLine() => rtbDocument.GetLineFromCharIndex(rtbDocument.SelectionStart) + 1;

        public int LineLength() => rtbDocument.Lines.ElementAtOrDefault(CurrentLine() - 1)?.Length ?? 0;

        public string SelectedText() => rtbDocument.SelectedText;

        public int SelectText(int startPos, int selLength) => Run(startPos >= 0 && selLength >= 0 && startPos + selLength <= rtbDocument.TextLength, () => rtbDocument.Select(startPos, selLength));

        public int SelectTextAll() => Run(true, rtbDocument.SelectAll);

        public string ExportRtf2Html(string exportFolder = "")
        {
            string html = RtfHtmlConverter.RtfToHtml(rtbDocument.Rtf);
            if (exportFolder != "")
            {
                File.WriteAllText(Path.Combine(exportFolder, "document.html"), html);
            }
            return html;
        }

        public string SaveAsRtf(string exportFile) => Try(() => rtbDocument.SaveFile(exportFile));

        public string ImportRtf(string importFile, bool clear) => Try(() =>
        {
            string rtf = File.ReadAllText(importFile);
            if (clear)
            {
                rtbDocument.SelectAll();
            }
            rtbDocument.SelectedRtf = rtf;
        });

        public string ImportHtml(string importFile) => Try(() => rtbDocument.Rtf = RtfHtmlConverter.HtmlToRtf(File.ReadAllText(importFile)));

        public void rtbDocument_KeyUp(object sender, KeyEventArgs e)
        {
            int start = rtbDocument.SelectionStart + rtbDocument.SelectionLength;
            Match word = e.KeyData != spellCheckKey || Dictionary.Value == null ? null : Regex.Matches(rtbDocument.Text, @"\p{L}+('\p{L}+)*").Cast<Match>().FirstOrDefault(match => match.Index >= start && !Dictionary.Value.Check(match.Value));
            if (word != null)
            {
                rtbDocument.Select(word.Index, word.Length);
            }
        }

        public void SetFontSize(float newSize) => rtbDocument.SelectionFont = new Font(SelectionFont.FontFamily, newSize, SelectionFont.Style);

        public void SetFontFamily(string fFam) => rtbDocument.SelectionFont = new Font(fFam, SelectionFont.Size, SelectionFont.Style);

        private static int Run(bool possible, Action action)
        {
            if (possible)
            {
                action();
            }
            return possible ? 0 : -1;
        }

        private static string Try(Action action)
        {
            try
            {
                action();
                return "";
            }
            catch (Exception exception)
            {
                return exception.Message;
            }
        }
    }

    public enum RicherTextBoxToolStripGroups //Denotes the group of options for RTF
    {
        SaveAndLoad =1,
        FontNameAndSize = 2,
        BoldUnderlineItalic = 4,
        Alignment = 8,
        FontColor = 16,
        IndentationAndBullets = 32,
        Insert = 64,
        Zoom = 128
    }
}
