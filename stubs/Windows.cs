// Stand-in for the Windows API the add-ins call (user32 and its hooks), which does not exist here:
// window state is kept in memory, installing a hook succeeds and no message ever arrives.
namespace SpotlightCommon.Hooks
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    public enum HookType
    {
        WH_CBT = 5,
        WH_MOUSE = 7
    }

    public class HookEventArgs : EventArgs
    {
        public int HookCode;
        public IntPtr wParam;
        public IntPtr lParam;
    }

    public class CbtEventArgs : EventArgs
    {
        public IntPtr Handle;
        public string ClassName;
    }

    public class LocalWindowsHook : IDisposable
    {
        public delegate void HookEventHandler(object sender, HookEventArgs e);
        public event HookEventHandler HookInvoked;

        public LocalWindowsHook(HookType eHookType)
        {
            HookTypeInstalled = eHookType;
        }

        public HookType HookTypeInstalled { get; }
        public bool IsInstalled { get; private set; }

        public void Install()
        {
            IsInstalled = true;
        }

        public void Dispose()
        {
            IsInstalled = false;
        }
    }

    public static class HooksImpl
    {
        // No native windows exist here, so no handle has a class name.
        public static string GetWindowClassName(IntPtr hWnd)
        {
            return "";
        }
    }

    public static class NativeMethods
    {
        public enum WindowsMessagesEnum
        {
            WM_COMMAND = 0x0111,
            WM_MOUSEMOVE = 0x0200,
            WM_LBUTTONDOWN = 0x0201,
            WM_LBUTTONUP = 0x0202,
            WM_LBUTTONDBLCLK = 0x0203,
            WM_RBUTTONDOWN = 0x0204,
            WM_RBUTTONUP = 0x0205
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int x;
            public int y;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct MouseHookStruct
        {
            public POINT pt;
            public IntPtr hwnd;
            public uint wHitTestCode;
            public IntPtr dwExtraInfo;
        }

        // The windows disabled through EnableWindow, the foreground window, the window whose
        // drawing is locked and the posted messages.
        public static readonly HashSet<IntPtr> DisabledWindows = new HashSet<IntPtr>();
        public static IntPtr ForegroundWindow = IntPtr.Zero;
        public static IntPtr LockedWindow = IntPtr.Zero;
        public static readonly List<KeyValuePair<IntPtr, WindowsMessagesEnum>> PostedMessages = new List<KeyValuePair<IntPtr, WindowsMessagesEnum>>();
        // One byte per virtual key; the high bit marks a key that is down.
        public static readonly byte[] KeyStates = new byte[256];

        public static bool EnableWindow(IntPtr hWnd, bool bEnable)
        {
            bool bWasDisabled = DisabledWindows.Contains(hWnd);
            if (bEnable)
                DisabledWindows.Remove(hWnd);
            else
                DisabledWindows.Add(hWnd);
            return bWasDisabled;
        }

        public static bool SetForegroundWindow(IntPtr hWnd)
        {
            ForegroundWindow = hWnd;
            return hWnd != IntPtr.Zero;
        }

        public static bool PostMessage(IntPtr hWnd, WindowsMessagesEnum eMsg, IntPtr wParam, IntPtr lParam)
        {
            PostedMessages.Add(new KeyValuePair<IntPtr, WindowsMessagesEnum>(hWnd, eMsg));
            return true;
        }

        public static bool GetKeyboardState(byte[] arKeyStates)
        {
            Array.Copy(KeyStates, arKeyStates, Math.Min(KeyStates.Length, arKeyStates.Length));
            return true;
        }

        // One window at a time can be locked; IntPtr.Zero unlocks.
        public static bool LockWindowUpdate(IntPtr hWndLock)
        {
            if (hWndLock != IntPtr.Zero && LockedWindow != IntPtr.Zero)
                return false;
            LockedWindow = hWndLock;
            return true;
        }
    }
}
