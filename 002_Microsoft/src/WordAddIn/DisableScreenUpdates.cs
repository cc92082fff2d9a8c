using System;

namespace WordAddIn
{
    /// <summary>
    /// Switches Word's screen updating off while the scope lasts, then back to what it was.
    /// </summary>
    public class DisableScreenUpdates : IDisposable
    {
        private readonly bool m_bScreenUpdating;

        public DisableScreenUpdates()
        {
            m_bScreenUpdating = ThisAddIn.m_oApplication.ScreenUpdating;
            ThisAddIn.m_oApplication.ScreenUpdating = false;
        }

        public void Dispose()
        {
            ThisAddIn.m_oApplication.ScreenUpdating = m_bScreenUpdating;
        }
    }
}
