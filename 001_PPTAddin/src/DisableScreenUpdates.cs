using System;
using SpotlightCommon.Hooks;

namespace PPTAddIn
{
    /// <summary>
    /// PowerPoint cannot switch screen updating off, so the main window's drawing is locked while
    /// the scope lasts.
    /// </summary>
    public class DisableScreenUpdates : IDisposable
    {
        private readonly bool m_bLocked;

        public DisableScreenUpdates(bool bLockWindow = true)
        {
            m_bLocked = bLockWindow && NativeMethods.LockWindowUpdate(new IntPtr(ThisAddIn.m_oApplication.HWND));
        }

        public void Dispose()
        {
            if (m_bLocked)
                NativeMethods.LockWindowUpdate(IntPtr.Zero);
        }
    }
}
