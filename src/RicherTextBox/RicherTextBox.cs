using Microsoft.Win32;
using Rtf2Html;
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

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
