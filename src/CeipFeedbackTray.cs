/*
 * Keeps a tray icon visible while the CEIP opt-in decision is still pending. The constructor
 * checks the exit conditions once and shows a balloon if they pass. A 100 ms timer then re-checks
 * them through Update, which hides the icon and calls Application.ExitThread once the service is
 * not started, the host is running or a decision exists. Clicking the icon or its balloon opens
 * the feedback options UI and then ends the thread.
 */
using Talrono.Evsatia.NET.Ceip;
using Talrono.Evsatia.NET.Resources.Properties;
using System;
using System.Windows.Forms;

/// <summary>
/// Shows a little icon in Windows tray area to annoy of the user that he needs to take a decision.
/// </summary>
sealed class CeipFeedbackTray : IDisposable
{
    /// <summary>
    /// Initializes a new instance of <see cref="CeipFeedbackTray"/>.
    /// </summary>
    public CeipFeedbackTray()
    {
        m_NotifyIcon = new NotifyIcon
        {
            Icon = Resources.CEIP_Icon,
            Text = StringTable.Get(-1647016378),
        };
        m_NotifyIcon.Click += AbortCeipAndOpenTargetUI;
        m_NotifyIcon.BalloonTipClicked += AbortCeipAndOpenTargetUI;

        // The icon and balloon appear only when the first check passes. The balloon timeout is
        // given in milliseconds, so 120000 means two minutes.
        if (Update())
        {
            m_NotifyIcon.Visible = true;
            m_NotifyIcon.ShowBalloonTip(
                120000,
                StringTable.Get(-1647016444),
                StringTable.Get(-1647016386),
                ToolTipIcon.Info);
        }

        // Every tick calls Update, so the icon goes away within about 100 ms of any exit condition
        // becoming true.
        m_ActivityCheckTimer = new System.Windows.Forms.Timer
        {
            Interval = 100,
        };
        m_ActivityCheckTimer.Tick += Update;
        m_ActivityCheckTimer.Start();
    }

    readonly NotifyIcon m_NotifyIcon;

    bool Update()
    {
        // Any one of the three conditions ends the tray. While m_OutAndBackIsHappening is set, a
        // running ApplicationHost is ignored, so a tick during the options UI does not exit the
        // thread.
        if (!CeipService.Started ||
            (ApplicationHost.IsRunning() && !m_OutAndBackIsHappening) ||
            CeipService.GetSettings().OptInDecisionMade)
        {
            m_NotifyIcon.Visible = false;
            Application.ExitThread();
            return false;
        }

        return true;
    }

    void Update(object? sender, EventArgs e) => Update();

    /// <summary>
    /// True only for the duration of the ShowCustomerFeedbackOptionsUI call in the click handler.
    /// </summary>
    bool m_OutAndBackIsHappening;

    void AbortCeipAndOpenTargetUI(object? sender, EventArgs e)
    {
        m_NotifyIcon.Visible = false;

        CeipService.RaiseUIStarted();

        // Out & back.
        m_OutAndBackIsHappening = true;
        // The started and stopped events wrap the options call, and the thread exits afterwards
        // whatever the user chose.
        CeipService.ShowCustomerFeedbackOptionsUI(true, true);
        m_OutAndBackIsHappening = false;

        CeipService.RaiseUIStopped();

        Application.ExitThread();
    }

    readonly System.Windows.Forms.Timer m_ActivityCheckTimer;

    /// <summary>
    /// Disposes the object.
    /// </summary>
    public void Dispose()
    {
        m_ActivityCheckTimer.Dispose();
        m_NotifyIcon.Dispose();
    }
}
