/*
 * A COM-visible WinForms control wraps a RichTextBox and adds a toolbar, a context menu, RTF and
 * HTML file import and export, and spell checking triggered by a key. The constructor builds the
 * toolbar through AddGroup, which tags each item with its group value so HideToolstripItemsByGroup
 * can later show or hide that group. Most commands go through Run, which returns 0 when the action
 * was possible and ran, or -1 otherwise. File operations go through Try, which returns an empty
 * string on success or the exception message on failure.
 */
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
        /// <summary>
        /// The dictionary is loaded once, on first use, and shared by every instance. It stays null
        /// when en_US.dic is absent, and rtbDocument_KeyUp then skips spell checking.
        /// </summary>
        private static readonly Lazy<WordList> Dictionary = new Lazy<WordList>(() =>
        {
            // CodeBase is a URI string, so it goes through Uri.LocalPath to become a file system
            // path before the folder is taken.
            string file = Path.Combine(Path.GetDirectoryName(new Uri(typeof(RicherTextBox).Assembly.CodeBase).LocalPath), "en_US.dic");
            return File.Exists(file) ? WordList.CreateFromFiles(file) : null;
        });
        private readonly RichTextBox rtbDocument = new RichTextBox { Dock = DockStyle.Fill };
        private readonly ToolStrip toolStrip = new ToolStrip();
        private readonly ContextMenuStrip contextMenu = new ContextMenuStrip();
        /// <summary>
        /// Starts as F7 and is replaced only by SetSpellCheckKey.
        /// </summary>
        private Keys spellCheckKey = Keys.F7;

        public RicherTextBox()
        {
            rtbDocument.KeyUp += rtbDocument_KeyUp;
            Controls.Add(rtbDocument);
            var families = new ToolStripComboBox();
            families.Items.AddRange(FontFamily.Families.Select(family => family.Name).ToArray());
            families.SelectedIndexChanged += (sender, e) => SetFontFamily((string)families.SelectedItem);
            var sizes = new ToolStripComboBox { Items = { 8, 10, 12, 14, 18, 24, 36 } };
            // The size items are boxed ints, so the cast must be (int). The value then widens to
            // the float that SetFontSize takes.
            sizes.SelectedIndexChanged += (sender, e) => SetFontSize((int)sizes.SelectedItem);
            AddGroup(RicherTextBoxToolStripGroups.SaveAndLoad, Button("Open", () => RunDialog(new OpenFileDialog { Filter = "RTF|*.rtf" }, dialog => ShowError(ImportRtf(dialog.FileName, true)))), Button("Save", () => RunDialog(new SaveFileDialog { Filter = "RTF|*.rtf" }, dialog => ShowError(SaveAsRtf(dialog.FileName)))));
            AddGroup(RicherTextBoxToolStripGroups.FontNameAndSize, families, sizes);
            // XOR flips just the clicked style bit, so Bold|Italic ^ Bold gives Italic. The
            // SelectionFont property stands in when a mixed selection has no single font.
            AddGroup(RicherTextBoxToolStripGroups.BoldUnderlineItalic, Buttons(style => rtbDocument.SelectionFont = new Font(SelectionFont, SelectionFont.Style ^ style), FontStyle.Bold, FontStyle.Italic, FontStyle.Underline));
            AddGroup(RicherTextBoxToolStripGroups.Alignment, Buttons(alignment => rtbDocument.SelectionAlignment = alignment, HorizontalAlignment.Left, HorizontalAlignment.Center, HorizontalAlignment.Right));
            AddGroup(RicherTextBoxToolStripGroups.FontColor, Button("Color", () => RunDialog(new ColorDialog(), dialog => rtbDocument.SelectionColor = dialog.Color)));
            AddGroup(RicherTextBoxToolStripGroups.IndentationAndBullets, Button("Indent", () => Indent(20)), Button("Outdent", () => Indent(-20)), Button("Bullets", () => rtbDocument.SelectionBullet = !rtbDocument.SelectionBullet));
            AddGroup(RicherTextBoxToolStripGroups.Insert, Button("Picture", () => RunDialog(new OpenFileDialog { Filter = "Images|*.bmp;*.gif;*.jpg;*.png" }, dialog =>
            {
                // The picture reaches the document through the clipboard, which replaces whatever
                // the clipboard held before.
                Clipboard.SetImage(Image.FromFile(dialog.FileName));
                rtbDocument.Paste();
            })));
            // 1.25 and 0.8 are reciprocals, so zooming in and then out returns about to the
            // starting factor. Zoom rejects results outside the open range from 1/64 to 64.
            AddGroup(RicherTextBoxToolStripGroups.Zoom, Button("Zoom in", () => Zoom(rtbDocument.ZoomFactor * 1.25f)), Button("Zoom out", () => Zoom(rtbDocument.ZoomFactor * 0.8f)));
            Controls.Add(toolStrip);
            // The context menu reuses the public commands and discards their 0 or -1 results.
            foreach (var (text, action) in new (string, Func<int>)[] { ("Cut", Cut), ("Copy", Copy), ("Paste", Paste), ("Undo", Undo) })
            {
                contextMenu.Items.Add(text, null, (sender, e) => action());
            }
            rtbDocument.ContextMenuStrip = contextMenu;
        }

        private Font SelectionFont => rtbDocument.SelectionFont ?? rtbDocument.Font;

        /// <summary>
        /// Parsing ignores case, so "f8" becomes Keys.F8. An unknown name throws from Enum.Parse.
        /// </summary>
        public void SetSpellCheckKey(string keyCode) => spellCheckKey = (Keys)Enum.Parse(typeof(Keys), keyCode, true);

        public void ShowToolbar(bool show) => toolStrip.Visible = show;

        public void ShowContextualMenu(bool show) => rtbDocument.ContextMenuStrip = show ? contextMenu : null;

        /// <summary>
        /// visible sets visibility either way. The match covers the group's separator too, because
        /// AddGroup tags it with the same value.
        /// </summary>
        public void HideToolstripItemsByGroup(RicherTextBoxToolStripGroups group, bool visible)
        {
            foreach (var item in toolStrip.Items.Cast<ToolStripItem>().Where(candidate => Equals(candidate.Tag, group)))
            {
                item.Visible = visible;
            }
        }

        public bool CanUndo() => rtbDocument.CanUndo;

        public int Copy() => Run(rtbDocument.SelectionLength > 0, rtbDocument.Copy);

        /// <summary>
        /// Only plain text is inserted, replacing the selection, so clipboard formatting is
        /// dropped.
        /// </summary>
        public int Paste() => Run(Clipboard.ContainsText(), () => rtbDocument.SelectedText = Clipboard.GetText());

        public int PasteRtf() => Run(Clipboard.ContainsText(TextDataFormat.Rtf), () => rtbDocument.SelectedRtf = Clipboard.GetText(TextDataFormat.Rtf));

        public void SetText(string text) => rtbDocument.Text = text;

        public void SetTextRtf(string text) => rtbDocument.Rtf = text;

        public int Cut() => Run(rtbDocument.SelectionLength > 0, rtbDocument.Cut);

        public int Undo() => Run(rtbDocument.CanUndo, rtbDocument.Undo);

        public string GetTextAll() => rtbDocument.Text;

        public string GetRtfAll() => rtbDocument.Rtf;

        public int LineCount() => rtbDocument.Lines.Length;

        public int CurrentLine() => rtbDocument.Text.Remove(rtbDocument.SelectionStart).Split('\n').Length;

        /// <summary>
        /// If the computed line has no matching entry in Lines, ElementAtOrDefault yields null and
        /// the length is 0.
        /// </summary>
        public int LineLength() => rtbDocument.Lines.ElementAtOrDefault(CurrentLine() - 1)?.Length ?? 0;

        public string SelectedText() => rtbDocument.SelectedText;

        /// <summary>
        /// With TextLength 10, start 8 and length 3, the end of 11 exceeds 10, so the call returns
        /// -1 and the selection is unchanged.
        /// </summary>
        public int SelectText(int startPos, int selLength) => Run(startPos >= 0 && selLength >= 0 && startPos + selLength <= rtbDocument.TextLength, () => rtbDocument.Select(startPos, selLength));

        public int SelectTextAll() => Run(true, rtbDocument.SelectAll);

        public string ExportRtf2Html(string exportFolder = "")
        {
            // The conversion always runs. A file is written only when a folder is given, always
            // named document.html, and an existing one is overwritten.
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
            // The file is read before the selection changes, so a failed read leaves the document
            // untouched.
            string rtf = File.ReadAllText(importFile);
            if (clear)
            {
                // With clear, the inserted RTF replaces everything; otherwise it replaces the
                // current selection or goes in at the caret.
                rtbDocument.SelectAll();
            }
            rtbDocument.SelectedRtf = rtf;
        });

        /// <summary>
        /// HTML is reduced to plain text that replaces the whole document, so all formatting is
        /// lost.
        /// </summary>
        public string ImportHtml(string importFile) => Try(() => rtbDocument.Text = RtfHtmlConverter.HtmlToText(File.ReadAllText(importFile)));

        public void rtbDocument_KeyUp(object sender, KeyEventArgs e)
        {
            // The search begins after the current selection. A word selected by a previous press
            // is therefore passed over, and repeated presses step through the misspelled words.
            int start = rtbDocument.SelectionStart + rtbDocument.SelectionLength;
            // A word is a run of letters that may contain inner apostrophes, so "don't" counts as
            // one word. A word straddling start is skipped. If no misspelled word follows, word
            // stays null and the selection does not move.
            Match word = e.KeyData != spellCheckKey || Dictionary.Value == null ? null : Regex.Matches(rtbDocument.Text, @"\p{L}+('\p{L}+)*").Cast<Match>().FirstOrDefault(match => match.Index >= start && !Dictionary.Value.Check(match.Value));
            if (word != null)
            {
                rtbDocument.Select(word.Index, word.Length);
            }
        }

        /// <summary>
        /// The new font keeps the family and style from SelectionFont and changes only the size.
        /// </summary>
        public void SetFontSize(float newSize) => rtbDocument.SelectionFont = new Font(SelectionFont.FontFamily, newSize, SelectionFont.Style);

        public void SetFontFamily(string fFam) => rtbDocument.SelectionFont = new Font(fFam, SelectionFont.Size, SelectionFont.Style);

        private static ToolStripItem Button(string text, Action action) => new ToolStripButton(text, null, (sender, e) => action());

        /// <summary>
        /// Each button's label is the value's ToString, such as "Bold" or "Center".
        /// </summary>
        private static ToolStripItem[] Buttons<T>(Action<T> action, params T[] values) => values.Select(value => Button(value.ToString(), () => action(value))).ToArray();

        /// <summary>
        /// The action runs only when the dialog closes with OK; Cancel yields -1.
        /// </summary>
        private static int RunDialog<T>(T dialog, Action<T> action) where T : CommonDialog => Run(dialog.ShowDialog() == DialogResult.OK, () => action(dialog));

        /// <summary>
        /// An empty string means the operation succeeded, so no message box appears.
        /// </summary>
        private static void ShowError(string error) => Run(error != "", () => MessageBox.Show(error));

        private void AddGroup(RicherTextBoxToolStripGroups group, params ToolStripItem[] items)
        {
            // A separator goes before each group and carries the same tag, so it hides along with
            // its group.
            foreach (var item in items.Prepend(new ToolStripSeparator()))
            {
                item.Tag = group;
                toolStrip.Items.Add(item);
            }
        }

        /// <summary>
        /// Outdenting clamps at 0, so an indent of 10 minus 20 becomes 0, not -10.
        /// </summary>
        private void Indent(int step) => rtbDocument.SelectionIndent = Math.Max(0, rtbDocument.SelectionIndent + step);

        private void Zoom(float zoom) => Run(zoom > 1 / 64f && zoom < 64, () => rtbDocument.ZoomFactor = zoom);

        /// <summary>
        /// The 0 or -1 result is the status code returned by the public COM commands.
        /// </summary>
        private static int Run(bool possible, Action action)
        {
            if (possible)
            {
                action();
            }
            return possible ? 0 : -1;
        }

        /// <summary>
        /// Any exception from the action is caught and turned into its message instead of
        /// propagating to the caller.
        /// </summary>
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

    /// <summary>
    /// Each toolbar item's Tag holds exactly one of these values. HideToolstripItemsByGroup
    /// compares by equality, so a combined value such as 3 matches no item.
    /// </summary>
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
