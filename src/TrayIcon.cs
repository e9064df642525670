/*
 * Wraps a WinForms NotifyIcon for the WPF MainWindow. The menu's show item and a double-click call
 * RestoreFromTray, and the exit item calls ExitApp. ApplyLanguage reads the menu labels from L.T
 * and can be called again after a language change. UpdateTooltip and ShowBalloon change what the
 * icon displays, and Dispose hides and releases it.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using DrawingIcon = System.Drawing.Icon;

namespace ClaudeWidget;

// 系统托盘图标
public sealed class TrayIcon : IDisposable
{
    private readonly MainWindow _window;
    private readonly NotifyIcon _icon;
    private readonly ToolStripMenuItem _itemShow;
    private readonly ToolStripMenuItem _itemExit;

    // 创建失败（环境不支持/权限受限）时返回 null：托盘是附加功能，不能因它挂掉整个程序
    public static TrayIcon? TryCreate(MainWindow window)
    {
        try
        {
            return new TrayIcon(window);
        }
        catch
        {
            // The bare catch turns any construction failure into null, so callers must null-check
            // before using the tray.
            return null;
        }
    }

    private TrayIcon(MainWindow window)
    {
        _window = window;

        _itemShow = new ToolStripMenuItem();
        _itemShow.Click += (_, _) => _window.RestoreFromTray();
        _itemExit = new ToolStripMenuItem();
        _itemExit.Click += (_, _) => _window.ExitApp();

        var menu = new ContextMenuStrip();
        menu.Items.Add(_itemShow);
        menu.Items.Add(new ToolStripSeparator());
        menu.Items.Add(_itemExit);
        // Visible is set at creation, so the icon appears in the notification area as soon as the
        // constructor runs.
        _icon = new NotifyIcon { Icon = LoadIcon(), Visible = true, Text = "Claude Widget", ContextMenuStrip = menu };
        _icon.DoubleClick += (_, _) => _window.RestoreFromTray();

        // Runs last because the menu items above were created without text.
        ApplyLanguage();
    }

    // 复用 exe 自带图标
    private static DrawingIcon LoadIcon()
    {
        try
        {
            var path = Environment.ProcessPath;
            // Uses the icon embedded in the running executable; an empty process path or a null
            // result falls through to the stock application icon.
            if (!string.IsNullOrEmpty(path) && DrawingIcon.ExtractAssociatedIcon(path) is { } icon) return icon;
        }
        catch
        {
            // 提取失败就用系统默认图标
        }
        return System.Drawing.SystemIcons.Application;
    }

    public void ApplyLanguage()
    {
        _itemShow.Text = L.T("tray.show");
        _itemExit.Text = L.T("tray.exit");
    }

    // 悬停托盘：显示 5 小时额度用量
    public void UpdateTooltip(UsageSnapshot snapshot)
    {
        // The "0" format rounds the percentage to a whole number, e.g. 37.6 shows as 38.
        var tip = $"Claude · {snapshot.SessionPct:0}% / {L.T("stats.5h")}";
        // Caps the tooltip at 62 characters because NotifyIcon limits tooltip text length; a
        // 70-character string keeps only its first 62.
        _icon.Text = tip.Length > 62 ? tip[..62] : tip;
    }

    public void ShowBalloon(string title, string message)
    {
        try
        {
            _icon.BalloonTipTitle = title;
            _icon.BalloonTipText = message;
            _icon.ShowBalloonTip(2000);
        }
        catch
        {
            // 托盘通知失败不影响主流程
        }
    }

    public void Dispose()
    {
        try
        {
            // Hiding before Dispose removes the icon from the notification area.
            _icon.Visible = false;
            _icon.Dispose();
        }
        catch
        {
            // 释放失败无后续动作
        }
    }
}
