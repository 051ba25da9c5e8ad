/*
 * Exercises a RicherTextBox through its IRicherTextBox interface: selection, clipboard and undo,
 * RTF files, HTML import and export, spell-check keys, and the toolbar. Several results are packed
 * into one array so one assertion checks a whole sequence of return codes, where 0 means success
 * and -1 failure.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace RicherTextBox.Tests
{
    public class RicherTextBoxTests
    {
        private const string Bold = @"{\rtf1\ansi {\b bold}}";
        private readonly IRicherTextBox document = new RicherTextBox();

        [Fact]
        public void TextLinesAndSelection()
        {
            ((Control)document).CreateControl();
            document.SetText(new string('a', 99) + "\nbc");
            // The text is 102 characters on two lines: SelectText(100, 2) covers "bc" and returns
            // 0, while 101 plus 9 runs past the end and returns -1 and leaves "bc" selected, so
            // the current line is 2 with length 2.
            Assert.Equal(new[] { 0, -1, 2, 2, 2 }, new[] { document.SelectText(100, 2), document.SelectText(101, 9), document.LineCount(), document.CurrentLine(), document.LineLength() });
            Assert.Equal("bc", document.SelectedText());
            document.SelectTextAll();
            Assert.EndsWith("a\nbc", document.SelectedText());
        }

        [Fact]
        public void ClipboardAndUndo()
        {
            document.SetTextRtf(Bold);
            Clipboard.Clear();
            // With nothing selected and an empty clipboard every edit call returns -1; after
            // selecting the four characters of "bold", copy, cut and undoing that cut return 0.
            Assert.Equal(new[] { -1, -1, -1, -1, -1, 0, 0, 0, 0 }, new[] { document.Undo(), document.Copy(), document.Cut(), document.Paste(), document.PasteRtf(), document.SelectText(0, 4), document.Copy(), document.Cut(), document.Undo() });
            document.SetText("");
            document.Paste();
            document.PasteRtf();
            // Plain paste and RTF paste each insert the clipboard once, and the pattern expects
            // only the second copy to carry the \b bold tag.
            Assert.StartsWith("boldbold", document.GetTextAll());
            Assert.Matches(@" bold[^ ]*\\b bold", document.GetRtfAll());
        }

        [Fact]
        public void RtfFiles()
        {
            string file = Path.GetTempFileName();
            document.SetText("saved");
            // Both calls return an empty string on success, so the sum is empty only if both
            // succeeded; importing with false appends, giving "savedsaved", while true replaces.
            Assert.Equal("", document.SaveAsRtf(file) + document.ImportRtf(file, false));
            Assert.All(new[] { document.ImportRtf("/missing", true), document.SaveAsRtf("/missing/file") }, Assert.NotEmpty);
            Assert.StartsWith("savedsaved", document.GetTextAll());
            document.ImportRtf(file, true);
            Assert.Equal("saved", document.GetTextAll().TrimEnd());
        }

        [Fact]
        public void HtmlBothWays()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "<head><title>T</title></head><p> a&amp;b \n <b>bold</b></p>line<br>two");
            Assert.Equal("", document.ImportHtml(file));
            Assert.NotEmpty(document.ImportHtml("/missing"));
            // The head is dropped, whitespace runs collapse, paragraph and br tags become newlines
            // and &amp; is decoded.
            Assert.Equal("a&b bold\nline\ntwo", document.GetTextAll());
            string folder = Directory.CreateDirectory(file + "s").FullName;
            document.SetTextRtf(Bold);
            Assert.Contains("<strong>bold</strong>", document.ExportRtf2Html(folder));
            // Without a folder the export returns the same HTML it writes to document.html in a
            // given folder.
            Assert.Equal(document.ExportRtf2Html(), File.ReadAllText(folder + "/document.html"));
        }

        [Fact]
        public void SpellCheckKeySelectsTheNextMisspelledWord()
        {
            document.SetText("Thiss text has a tesst");
            document.SetSpellCheckKey("f8");
            // F7 is not the set key and selects nothing; each F8 moves to the next misspelled word
            // and stays on the last.
            foreach (var (key, selected) in new[] { (Keys.F7, ""), (Keys.F8, "Thiss"), (Keys.F8, "tesst"), (Keys.F8, "tesst") })
            {
                // OnKeyUp is protected, so reflection raises it on the inner control.
                typeof(Control).GetMethod("OnKeyUp", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(((Control)document).Controls[0], new object[] { new KeyEventArgs(key) });
                Assert.Equal(selected, document.SelectedText());
            }
            Assert.Throws<ArgumentException>(() => document.SetSpellCheckKey("NoKey"));
        }

        [Fact]
        public void ToolbarAndContextMenu()
        {
            var control = (RicherTextBox)document;
            var toolStrip = (ToolStrip)control.Controls[1];
            var items = toolStrip.Items.Cast<ToolStripItem>();
            document.SetText("plain");
            document.SelectText(0, 5);
            items.First(item => item.Text == "Bold").PerformClick();
            var comboBoxes = items.OfType<ToolStripComboBox>().ToArray();
            comboBoxes[0].SelectedItem = "DejaVu Serif";
            comboBoxes[1].SelectedItem = 24;
            // RTF sizes are half-points, so 24 points appears as \fs48.
            Assert.Matches(@"(?s)DejaVu Serif;.*\\fs48\\b plain", document.GetRtfAll());
            control.HideToolstripItemsByGroup(RicherTextBoxToolStripGroups.Zoom, false);
            Assert.All(items, item => Assert.Equal(!Equals(item.Tag, RicherTextBoxToolStripGroups.Zoom), item.Available));
            document.ShowToolbar(false);
            document.ShowContextualMenu(false);
            Assert.False(toolStrip.Visible || control.Controls[0].ContextMenuStrip != null);
        }
    }
}
