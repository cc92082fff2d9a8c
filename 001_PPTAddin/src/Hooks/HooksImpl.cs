/*
 * Installs a mouse hook for PowerPoint's thread and reacts to left double-clicks on the slide
 * editing panes. A double-click must land on an mdiClass or paneClassDC window, with exactly one
 * shape selected that holds exactly one formula. When it does, a dropdown opens just below that
 * shape: a member selector tree for multiple-member dynamic store formulas, or otherwise the
 * formula manager dropdown. The shape is kept in a field so the selector callbacks can write the
 * chosen members back into it. Construct, then call Install; Dispose or Uninstall disposes the
 * hook.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.PowerPoint;
using SpotlightCommon.Hooks;
using System.Drawing;
using SpotlightCommon;
using System.Windows.Threading;


namespace PPTAddIn.Hooks
{
    public class HooksImpl : IDisposable
    {
        private SpotlightCommon.Hooks.LocalWindowsHook m_hookMouse = null;
        private bool m_bDisposed;
        /// <summary>
        /// Static, so the re-entry guard is shared by every instance. It stops one double-click
        /// from opening more than one dropdown.
        /// </summary>
        private static bool m_bProcessing = false;
        private bool m_bRightButtonDown = false;
        /// <summary>
        /// Set on each qualifying double-click and read later by the selector callbacks; it is
        /// never cleared, so callbacks act on the last shape that was double-clicked.
        /// </summary>
        private Microsoft.Office.Interop.PowerPoint.Shape m_oSelectedShape = null;

        public HooksImpl()
        {
            m_hookMouse = new LocalWindowsHook(HookType.WH_MOUSE);
            m_hookMouse.HookInvoked += new SpotlightCommon.Hooks.LocalWindowsHook.HookEventHandler(OnMouseMessage);
        }

        ~HooksImpl()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Uninstalls whether called from the finalizer or from Dispose; m_bDisposed keeps the hook
        /// from being disposed twice.
        /// </summary>
        private void Dispose(bool bDisposing)
        {
            if (!m_bDisposed)
            {
                Uninstall();
                m_bDisposed = true;
            }
        }

        public void Install()
        {
            m_hookMouse.Install();
        }

        public void Uninstall()
        {
            m_hookMouse.Dispose();
        }

        private void OnMouseMessage(object sender, SpotlightCommon.Hooks.HookEventArgs e)
        {
            try
            {
                // lParam points to the native mouse hook structure, which gives the target window
                // handle; wParam carries the mouse message id.
                SpotlightCommon.Hooks.NativeMethods.MouseHookStruct oMsgDetails = (SpotlightCommon.Hooks.NativeMethods.MouseHookStruct)Marshal.PtrToStructure(e.lParam, typeof(SpotlightCommon.Hooks.NativeMethods.MouseHookStruct));
                SpotlightCommon.Hooks.NativeMethods.WindowsMessagesEnum oAction = (SpotlightCommon.Hooks.NativeMethods.WindowsMessagesEnum)((IntPtr)e.wParam).ToInt32();

                // Only left double-clicks are handled; every other mouse message passes through
                // untouched.
                if (oAction == SpotlightCommon.Hooks.NativeMethods.WindowsMessagesEnum.WM_LBUTTONDBLCLK)
                {
                    // The paneClassDC class name will occur when you make a selection as well as the mdiClass
                    //
                    String sWindowClassName = SpotlightCommon.Hooks.HooksImpl.GetWindowClassName(oMsgDetails.hwnd);
                    if (String.Compare(sWindowClassName, "mdiClass", true) == 0 ||
                        String.Compare(sWindowClassName, "paneClassDC", true) == 0)
                    {
                        if (!m_bProcessing)
                        {
                            m_bProcessing = true;

                            // The reset is queued on the current thread's dispatcher rather than
                            // run now, so the flag stays set for the rest of this handler and
                            // clears only once the dispatcher reaches the queued item.
                            Dispatcher.CurrentDispatcher.InvokeAsync(() => { m_bProcessing = false; });

                            Microsoft.Office.Interop.PowerPoint.Application oApp = (Microsoft.Office.Interop.PowerPoint.Application)ThisAddIn.m_oApplication;
                            Microsoft.Office.Interop.PowerPoint.DocumentWindow oActiveWindow = oApp.ActiveWindow;
                            Microsoft.Office.Interop.PowerPoint.Selection oSelection = oActiveWindow.Selection;

                            // Acts only when exactly one shape is selected; multiple or empty
                            // selections do nothing.
                            if (oSelection.NotNull() && oSelection.ShapeRange.Count == 1)
                            {
                                Boolean bNeonSelection;
                                List<NeonFormulaInfo> listNeonFormulas = SpotlightCommon.SpotlightCommonCF.Get.ListNeonFormulas(oSelection, SpotlightCommon.UiApi.UiDataPoint.Type.ALL, out bNeonSelection);
                                // A shape with zero or several formulas is ignored, since there is
                                // no single formula to edit.
                                if (listNeonFormulas.Count == 1)
                                {
                                        NeonFormulaInfo oFormulaInfo = listNeonFormulas[0];

                                        // Anchors a 1x1 rectangle at the shape's bottom-left
                                        // corner converted from points to screen pixels; for Left
                                        // 100, Top 50, Height 20 the anchor is the screen pixel
                                        // for point (100, 70).
                                        System.Drawing.Rectangle oRect = new System.Drawing.Rectangle(oActiveWindow.PointsToScreenPixelsX(oFormulaInfo.Range.Left), oActiveWindow.PointsToScreenPixelsY(oFormulaInfo.Range.Top + oFormulaInfo.Range.Height), 1, 1);
                                        m_oSelectedShape = oFormulaInfo.Range;

                                        if (oFormulaInfo.NeonFormula.GetFormulaType() == SpotlightCommon.UiApi.UiDataPoint.Type.DYNAMIC_STORE_MULTIPLE_MEMBER)
                                        {
                                            // Seeds the selector with the formula's model, its
                                            // first member key, the current value and its existing
                                            // selection; the three callbacks below receive the
                                            // result.
                                            MemberSelectorTreeDlg.DisplayDropdown(oFormulaInfo.NeonFormula.model, oFormulaInfo.NeonFormula.members.First().Key, oFormulaInfo.Value, oFormulaInfo.NeonFormula.targetDisplay, oRect, MemberSelectorTreeDlg.SubVarDisplay.RibbonToolbarCustom, OnMemberSelected, OnMemberSelectorClosed, "", true, true, oFormulaInfo.NeonFormula.selection, OnMembersSelected, null, null, false);
                                        }
                                        else
                                        {
                                            NeonFormulaManager.ShowFormulaManagerDropdown(oRect);
                                        }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Multi-select result: reparses the stored shape's formula and proceeds only if it is
        /// still a multiple-member dynamic store formula. It then blanks the first member's value,
        /// stores the whole list as the selection, and rewrites the shape.
        /// </summary>
        private void OnMembersSelected(List<MemberSelectorTreeDlg.SelectedMember> listSelectedMembers)
        {
            if (m_oSelectedShape.NotNull())
            {
                SpotlightCommon.UiApi.UiDataPoint oUiDataPoint;
                if (ThisAddIn.m_oCommonImpl.IsFormulaCell(m_oSelectedShape, out oUiDataPoint))
                {
                    if (oUiDataPoint.GetFormulaType() == SpotlightCommon.UiApi.UiDataPoint.Type.DYNAMIC_STORE_MULTIPLE_MEMBER)
                    {
                        oUiDataPoint.members[oUiDataPoint.members.First().Key] = "";
                        oUiDataPoint.selection = listSelectedMembers;
                        NeonFormulaManager.UpdateCell(m_oSelectedShape, oUiDataPoint, "");
                    }
                }
            }
        }

        /// <summary>
        /// Single-select result: same checks as the multi-select path, but the one chosen member
        /// replaces the selection through SetSelection.
        /// </summary>
        private void OnMemberSelected(String sSelectedMember)
        {
            if (m_oSelectedShape.NotNull())
            {
                SpotlightCommon.UiApi.UiDataPoint oUiDataPoint;
                if (ThisAddIn.m_oCommonImpl.IsFormulaCell(m_oSelectedShape, out oUiDataPoint))
                {
                    if (oUiDataPoint.GetFormulaType() == SpotlightCommon.UiApi.UiDataPoint.Type.DYNAMIC_STORE_MULTIPLE_MEMBER)
                    {
                        oUiDataPoint.SetSelection(sSelectedMember);
                        NeonFormulaManager.UpdateCell(m_oSelectedShape, oUiDataPoint, "");
                    }
                }
            }
        }

        private void OnMemberSelectorClosed(Boolean bMemberSelected)
        {
        }

        /// <summary>
        /// The native call fills one byte per virtual key, so the buffer must be exactly 256 bytes.
        /// </summary>
        private static bool GetKeyboardState(byte[] keyStates)
        {
            if (keyStates == null)
                throw new ArgumentNullException("keyState");
            if (keyStates.Length != 256)
                throw new ArgumentException("The buffer must be 256 bytes long.", "keyState");

            return SpotlightCommon.Hooks.NativeMethods.GetKeyboardState(keyStates);
        }

        private static byte[] GetKeyboardState()
        {
            byte[] keyboardStates = new byte[256];
            // The success flag is discarded; the caller gets the buffer either way.
            GetKeyboardState(keyboardStates);
            return keyboardStates;
        }

        /// <summary>
        /// A key is down when the high bit (0x80) of its state byte is set; a state of 0x81 counts
        /// as down, 0x01 does not.
        /// </summary>
        public static bool IsAnyKeyDown()
        {
            // virtual keys 0-7 are undefinied, skip them
            return GetKeyboardState().Skip(8).Any(state => (state & 0x80) != 0);  
        }

        private void OnWindowActivated(object sender, CbtEventArgs e)
        {
            try
            {
                // Does nothing until an auth token is present.
                if (NeonGlobals.authToken.Length == 0)
                {
                    return;
                }

                switch (e.ClassName)
                {
                    case "OArt BlinkCaretTask Window Class":
                        // Posts a WM_COMMAND with zero parameters to the caret window without
                        // waiting for it to be handled.
                        NativeMethods.PostMessage(e.Handle, NativeMethods.WindowsMessagesEnum.WM_COMMAND, IntPtr.Zero, IntPtr.Zero);
                        break;
                }
            }
            catch (Exception oExc)
            {
                UserNotification.ShowMessage(oExc, null, true);
            }
        }

        private void OnWindowCreated(object sender, CbtEventArgs e)
        {
            try
            {
                switch (e.ClassName)
                {
                    default:
                        break;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Unpacks a packed coordinate: the low 16 bits are x and the high 16 bits are y. The short
        /// casts sign-extend each half, so 0xFFFF0010 gives x = 16, y = -1.
        /// </summary>
        private System.Drawing.Point GetPoint(IntPtr _xy)
        {
            // In a 64-bit process only the low 32 bits of the pointer value are kept.
            int xy = (Environment.Is64BitProcess) ? (int)_xy.ToInt64() : _xy.ToInt32();
            int x = (short)(xy);
            int y = (short)(xy >> 16);
            return new Point(x, y);
        }
    }
}
