/*
 * Shared pickers and messages. DropdownList is a borderless, non-modal form that reports the
 * chosen indices through a callback; MemberSelectorTreeDlg and ReportSharing fill it with lists
 * from ReportingServer and map the indices back to names. UserNotification logs a message and
 * shows it in a small window that does not block.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SpotlightCommon.Server;

namespace SpotlightCommon
{
    /// <summary>
    /// A borderless list that opens below a rectangle; OK or a double-click chooses the selected
    /// items, Escape closes it.
    /// </summary>
    public class DropdownList : Form
    {
        private readonly ListBox m_oList = new ListBox { Dock = DockStyle.Fill };

        public DropdownList(Rectangle rcAnchor, IEnumerable<string> listItems, bool bMultiSelect, Action<List<int>> fnChosen)
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            // Opens at the anchor's bottom-left corner, so the anchor must be given in screen
            // coordinates.
            Location = new Point(rcAnchor.Left, rcAnchor.Bottom);
            Size = new Size(240, 180);
            ShowInTaskbar = false;
            // Lets the form see Escape before the focused list or button does.
            KeyPreview = true;
            m_oList.SelectionMode = bMultiSelect ? SelectionMode.MultiExtended : SelectionMode.One;
            // Items keep the order of listItems, so a chosen index is a position in that sequence;
            // callers use it to index their own list.
            m_oList.Items.AddRange(listItems.Cast<object>().ToArray());

            var oOk = new Button { Text = "OK", Dock = DockStyle.Bottom };
            oOk.Click += (oSender, oArgs) =>
            {
                // With nothing selected, the callback is skipped but the form still closes, and
                // Chosen stays false.
                Chosen = m_oList.SelectedIndices.Count > 0;
                if (Chosen)
                    fnChosen(m_oList.SelectedIndices.Cast<int>().ToList());
                Close();
            };
            // A double-click goes through the OK handler, so it follows the same rule for an empty
            // selection.
            m_oList.DoubleClick += (oSender, oArgs) => oOk.PerformClick();
            // Escape closes the form without calling the callback, and Chosen stays false.
            KeyDown += (oSender, oArgs) => { if (oArgs.KeyCode == Keys.Escape) Close(); };
            Controls.Add(m_oList);
            Controls.Add(oOk);
        }

        public bool Chosen { get; private set; }

        public void Mark(string sItem)
        {
            // A missing item gives -1 and is skipped. In single-select mode each mark replaces the
            // previous one, so only the last match stays selected.
            int iIndex = m_oList.Items.IndexOf(sItem);
            if (iIndex >= 0)
                m_oList.SetSelected(iIndex, true);
        }
    }

    public static class UserNotification
    {
        public static void ShowMessage(Exception oException, IWin32Window oOwner, bool bWarning)
        {
            // Logged as WARN when bWarning is set, otherwise as Error; the message is shown the
            // same way in both cases.
            Logger.Log(oException, bWarning ? LogLevel.WARN : LogLevel.Error);
            Show(oException.Message, oOwner);
        }

        public static void ShowMessage(string sMessage, IWin32Window oOwner, bool bWarning)
        {
            Logger.Log(sMessage, bWarning ? LogLevel.WARN : LogLevel.Error);
            Show(sMessage, oOwner);
        }

        /// <summary>
        /// A small window titled with the product's name; it does not block the caller.
        /// </summary>
        private static void Show(string sMessage, IWin32Window oOwner)
        {
            // Needs SpotlightCommonCF.Get to be set for the title. Show returns at once, and a
            // null owner gives an unowned window.
            var oForm = new Form { Text = SpotlightCommonCF.Get.ProductName, Size = new Size(360, 140), ShowInTaskbar = false };
            oForm.Controls.Add(new Label { Text = sMessage, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
            oForm.Show(oOwner);
        }
    }

    public static class MemberSelectorTreeDlg
    {
        public enum SubVarDisplay
        {
            RibbonToolbarCustom
        }

        public class SelectedMember
        {
            public string name;
        }

        /// <summary>
        /// Lists the dimension's members below the rectangle, the current ones marked. Choosing calls
        /// the multi-select callback when multi-selecting, else the single one; closing calls the
        /// closed callback with whether anything was chosen.
        /// </summary>
        public static void DisplayDropdown(string sModel, string sDimension, string sCurrentMember, string sTargetDisplay, Rectangle rcDropdown,
            SubVarDisplay eSubVarDisplay, Action<string> fnMemberSelected, Action<bool> fnClosed, string sSearchFilter, bool bMultiSelect,
            bool bMarkCurrent, List<SelectedMember> listSelected, Action<List<SelectedMember>> fnMembersSelected, IWin32Window oOwner,
            object oUserState, bool bModal)
        {
            // Fetched synchronously before the list opens; the callback below indexes this same
            // list.
            List<string> listMembers = ReportingServer.GetMembers(sModel, sDimension);
            var oDropdown = new DropdownList(rcDropdown, listMembers, bMultiSelect, listChosen =>
            {
                // A multi-selection with no list callback falls back to the single callback with
                // the first chosen index. For example, with chosen [2, 5] and fnMembersSelected
                // null, fnMemberSelected receives listMembers[2].
                if (bMultiSelect && fnMembersSelected.NotNull())
                    fnMembersSelected(listChosen.Select(iIndex => new SelectedMember { name = listMembers[iIndex] }).ToList());
                else
                    fnMemberSelected?.Invoke(listMembers[listChosen[0]]);
            });
            // The current member and each entry of listSelected are marked only when bMarkCurrent
            // is set.
            if (bMarkCurrent)
            {
                oDropdown.Mark(sCurrentMember);
                listSelected?.ForEach(oMember => oDropdown.Mark(oMember.name));
            }
            // Receives false after Escape, or after OK with nothing selected.
            oDropdown.FormClosed += (oSender, oArgs) => fnClosed?.Invoke(oDropdown.Chosen);
            // Always shown non-modal, so the method returns before anything is chosen.
            oDropdown.Show(oOwner);
        }
    }
}

namespace SpotlightCommon.Helpers
{
    public static class EmbeddedDocHelper
    {
        /// <summary>
        /// The alternative text that marks a shape as an embedded document.
        /// </summary>
        public const string EmbeddedDocShapeId = "SpotlightEmbeddedDocument";
    }

    public static class ReportSharing
    {
        /// <summary>
        /// Lists the server's documents below the rectangle; the one chosen is downloaded to the
        /// temp folder and opened.
        /// </summary>
        public static void ShowDocumentDownloadDropdown(string sDropdownID, Rectangle rcDropdown)
        {
            // On failure the user gets a warning and no documents are listed.
            if (!ServerConnectivity.ForceReconnect())
            {
                UserNotification.ShowMessage("Listing documents failed - not connected", null, true);
                return;
            }
            List<string> listDocuments = ReportingServer.GetDocuments();
            // The chosen document is downloaded to the temp folder, and the running add-in opens
            // it from the path DownloadDocument returns.
            new DropdownList(rcDropdown, listDocuments, false, listChosen =>
                SpotlightCommonCF.Get.OpenDocument(ReportingServer.DownloadDocument(listDocuments[listChosen[0]], Path.GetTempPath()))).Show();
        }
    }
}
