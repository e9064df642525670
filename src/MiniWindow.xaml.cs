/*
 * Shows a small, draggable usage panel whose rows are chosen by the Mini* flags in the settings.
 * Rebuild adds each row's controls to Rows and, for each row, stores a closure in _updaters that
 * writes one snapshot's values into those controls. Render then runs the closures in row order and
 * sets the next-update line. Rebuild runs in the constructor and again in ApplyLanguage, because
 * the row titles are fixed when the rows are built. The position is restored from the settings at
 * startup, pulled back inside the monitor's work area on every resize, and saved after a drag. A
 * double-click and the close glyph are passed to the owner as events.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;

namespace ClaudeWidget;

public partial class MiniWindow : Window
{
    /// <summary>
    /// Shared settings object. The row flags and the saved position are read from it, and
    /// SavePosition writes the position back.
    /// </summary>
    private readonly AppSettings _settings = AppSettings.Current;
    /// <summary>
    /// Holds one closure per row, in display order. It is cleared together with Rows so no closure
    /// writes into controls that were removed.
    /// </summary>
    private readonly List<Action<UsageSnapshot>> _updaters = new();

    /// <summary>
    /// Each brush is fetched through Theme.Get on every access rather than being kept in a field.
    /// </summary>
    private static Brush Accent => Theme.Get("Accent");
    private static Brush Warning => Theme.Get("Warning");
    private static Brush Danger => Theme.Get("Danger");
    private static Brush Success => Theme.Get("Success");
    private static Brush Muted => Theme.Get("TextMuted");
    private static Brush Secondary => Theme.Get("TextSecondary");
    private static Brush Primary => Theme.Get("TextPrimary");

    /// <summary>
    /// Raised on a double-click. The window itself neither expands nor closes; the subscriber
    /// decides what happens.
    /// </summary>
    public event Action? ExpandRequested;
    public event Action? ExitRequested;

    public MiniWindow()
    {
        InitializeComponent();
        Rebuild();
        RestorePosition();
        // Rebuild can add rows and make the window taller, so the position is clamped again after
        // every size change.
        SizeChanged += (_, _) => EnsureOnScreen();
        MiniBorder.ToolTip = L.T("mini.tooltip");
    }

    /// <summary>If the mini window grew past the work area → pull it back inside,
    /// otherwise its footer would go beyond the bottom edge.</summary>
    private void EnsureOnScreen()
    {
        // The work area of the monitor the window is on, not the primary one's, so a window on
        // another monitor is not pulled over. Screen gives device pixels, turned into WPF units.
        var wa = SystemParameters.WorkArea;
        if (PresentationSource.FromVisual(this)?.CompositionTarget is { } target)
        {
            var area = System.Windows.Forms.Screen.FromHandle(new WindowInteropHelper(this).Handle).WorkingArea;
            wa = new Rect(target.TransformFromDevice.Transform(new Point(area.Left, area.Top)),
                target.TransformFromDevice.Transform(new Point(area.Right, area.Bottom)));
        }
        // Before the first layout pass the actual size is zero, and the checks below would be
        // meaningless.
        if (ActualHeight <= 0 || ActualWidth <= 0) return;
        // Example: work area bottom 1040, height 200, Top 900. Since 1100 > 1040, Top becomes 1040
        // − 200 − 8 = 832. The top and left checks run last, so if the window is bigger than the
        // area, its top-left corner stays visible.
        if (Top + ActualHeight > wa.Bottom)
            Top = wa.Bottom - ActualHeight - 8;
        if (Left + ActualWidth > wa.Right)
            Left = wa.Right - ActualWidth - 8;
        if (Top < wa.Top) Top = wa.Top + 8;
        if (Left < wa.Left) Left = wa.Left + 8;
    }

    public void ApplyLanguage()
    {
        Rebuild();
        MiniBorder.ToolTip = L.T("mini.tooltip");
    }

    public void Rebuild()
    {
        Rows.Children.Clear();
        _updaters.Clear();
        // If every row flag is off, one 5-hour row is still built, so the panel is never empty.
        bool anyRow = _settings.MiniSession || _settings.MiniWeekly
                    || _settings.MiniScoped || _settings.MiniContext || _settings.MiniTokens;
        if (!anyRow)
            AddLimit(L.T("stats.5h"), s => (s.SessionPct, s.SessionExpired));
        if (_settings.MiniSession)
            AddLimit(L.T("stats.5h"), s => (s.SessionPct, s.SessionExpired));
        // The session reset caption appears only under the session row, and only when that row is
        // shown.
        if (_settings.MiniSession && _settings.MiniSessionReset)
            AddCaption(s => FormatReset(s.SessionReset));
        if (_settings.MiniWeekly)
        {
            AddLimit(L.T("stats.week"), s => (s.WeeklyPct, false));
            // The weekly reset caption is controlled by the same MiniSessionReset flag.
            if (_settings.MiniSessionReset)
                AddCaption(s => FormatReset(s.WeeklyReset));
        }
        // The title starts with a dash placeholder. On each render the updater replaces it with
        // the snapshot's label, or a dash when the label is empty.
        if (_settings.MiniScoped)
            AddLimit(L.T("stats.weekScoped", "—"), s => (s.ScopedPct, false),
                     titleText: s => L.T("stats.weekScoped", string.IsNullOrEmpty(s.ScopedLabel) ? "—" : s.ScopedLabel));
        if (_settings.MiniContext)
            AddLimit(L.T("stats.context"), s => (s.ContextPct, false),
                     valueText: s => s.ContextTokens > 0
                         ? $"{L.FormatTokens(s.ContextTokens)} / {L.FormatTokens(s.ContextMax)}" : "0");
        if (_settings.MiniTokens)
            AddValueRow(L.T("stats.tokensLeft"), s =>
                s.TokensLeftEstimate is long left ? "≈" + L.FormatTokens(left) : "—");
        // Runs layout on the new rows right away instead of waiting for the next pass.
        Rows.UpdateLayout();
    }

    /// <summary>
    /// Adds a title/value line with a bar under it. The updater mutes all three when the snapshot
    /// reports the limit as expired. Example: pct 80 gives a Warning bar and "80%". pct 120 fills
    /// the bar to 100 (clamped), shows "120%" and uses Danger.
    /// </summary>
    private void AddLimit(string title, Func<UsageSnapshot, (double pct, bool expired)> read,
                          Func<UsageSnapshot, string>? titleText = null,
                          Func<UsageSnapshot, string>? valueText = null)
    {
        var titleBlock = new TextBlock
        {
            Text = title, Foreground = Secondary, FontSize = 10.5,
            VerticalAlignment = VerticalAlignment.Center, TextTrimming = TextTrimming.CharacterEllipsis,
        };
        var valueBlock = new TextBlock
        {
            Text = "0%", Foreground = Primary, FontSize = 12, FontWeight = FontWeights.Bold,
            HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Center,
        };
        var grid = new Grid { Margin = new Thickness(0, 0, 0, 5) };
        grid.Children.Add(titleBlock);
        grid.Children.Add(valueBlock);
        var bar = new ProgressBar { Style = (Style)FindResource("FlatBar"), Margin = new Thickness(0, 0, 0, 7) };
        Rows.Children.Add(grid);
        Rows.Children.Add(bar);
        _updaters.Add(snap =>
        {
            var (pct, expired) = read(snap);
            if (titleText != null) titleBlock.Text = titleText(snap);
            titleBlock.Foreground = expired ? Muted : Secondary;
            valueBlock.Text = valueText != null ? valueText(snap) : $"{pct:0}%";
            valueBlock.Foreground = expired ? Muted : Primary;
            bar.Value = Math.Clamp(pct, 0, 100);
            bar.Foreground = expired ? Muted : pct >= 95 ? Danger : pct >= 75 ? Warning : Accent;
        });
    }

    /// <summary>
    /// The −3 top margin tucks the caption up under the bar of the row above it.
    /// </summary>
    private void AddCaption(Func<UsageSnapshot, string> read)
    {
        var block = new TextBlock
        {
            Foreground = Secondary, FontSize = 10.5, Margin = new Thickness(0, -3, 0, 7),
            TextTrimming = TextTrimming.CharacterEllipsis,
        };
        Rows.Children.Add(block);
        _updaters.Add(snap => block.Text = read(snap));
    }

    /// <summary>
    /// Adds a title/value line with no bar. The value colour is always Success and is not changed
    /// by the updater.
    /// </summary>
    private void AddValueRow(string title, Func<UsageSnapshot, string> read)
    {
        var titleBlock = new TextBlock
        {
            Text = title, Foreground = Secondary, FontSize = 10.5,
            VerticalAlignment = VerticalAlignment.Center,
        };
        var valueBlock = new TextBlock
        {
            Foreground = Success, FontSize = 12, FontWeight = FontWeights.Bold,
            HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Center,
        };
        var grid = new Grid { Margin = new Thickness(0, 0, 0, 7) };
        grid.Children.Add(titleBlock);
        grid.Children.Add(valueBlock);
        Rows.Children.Add(grid);
        _updaters.Add(snap => valueBlock.Text = read(snap));
    }

    /// <summary>
    /// Fills every row from one snapshot. Rows exist only after Rebuild, which the constructor
    /// already calls.
    /// </summary>
    public void Render(UsageSnapshot s, string nextUpdate)
    {
        foreach (var u in _updaters) u(s);
        TxtNextUpdate.Text = nextUpdate;
    }

    /// <summary>
    /// Compares against the local clock. Example: a reset 30 s ago gives "reset.now", 2 min ago
    /// gives "reset.done", 5 h ahead gives "reset.in", and 20 h ahead gives "reset.at" with the
    /// reset time.
    /// </summary>
    private static string FormatReset(DateTime? reset)
    {
        if (reset == null) return "—";
        var span = reset.Value - DateTime.Now;
        if (span.TotalSeconds <= -60) return L.T("reset.done");
        if (span.TotalSeconds <= 0) return L.T("reset.now");
        if (span.TotalHours < 12) return L.T("reset.in", L.Humanize(span));
        return L.T("reset.at", L.FormatResetPoint(reset.Value));
    }

    private void RestorePosition()
    {
        // A saved spot is kept only if some of the window stays reachable. Up to 200 px left and
        // 100 px above the virtual screen's top-left corner are allowed (it is negative when a
        // monitor sits left of or above the primary one), and it must stay at least 60/40 px
        // short of the virtual screen's far edges.
        double virtualLeft = SystemParameters.VirtualScreenLeft, virtualTop = SystemParameters.VirtualScreenTop;
        if (_settings.MiniLeft is double left && _settings.MiniTop is double top
            && left > virtualLeft - 200 && top > virtualTop - 100
            && left < virtualLeft + SystemParameters.VirtualScreenWidth - 60
            && top < virtualTop + SystemParameters.VirtualScreenHeight - 40)
        {
            WindowStartupLocation = WindowStartupLocation.Manual;
            Left = left;
            Top = top;
            return;
        }
        // No usable saved spot: place the window near the bottom-right of the primary work area,
        // using the declared Width rather than the measured size.
        WindowStartupLocation = WindowStartupLocation.Manual;
        Left = SystemParameters.WorkArea.Right - Width - 16;
        Top = SystemParameters.WorkArea.Bottom - 120;
    }

    private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        if (e.ChangedButton != MouseButton.Left) return;
        // A double-click asks the owner to expand and skips the drag.
        if (e.ClickCount >= 2)
        {
            e.Handled = true;
            ExpandRequested?.Invoke();
            return;
        }
        // Remembered so a plain click, which moves nothing, does not trigger a settings write.
        var before = (Left, Top);
        try
        {
            DragMove();
        }
        catch
        {
            /* mouse button already released */
        }
        // A move of more than 3 px on either axis counts as a real drag and is saved.
        if (Math.Abs(Left - before.Left) > 3 || Math.Abs(Top - before.Top) > 3)
            SavePosition();
    }

    private void Close_Click(object sender, MouseButtonEventArgs e)
    {
        e.Handled = true;
        ExitRequested?.Invoke();
    }

    public void SavePosition()
    {
        // Left and Top are NaN while the window has no set position. Saving then would store
        // unusable values.
        if (double.IsNaN(Left) || double.IsNaN(Top)) return;
        _settings.MiniLeft = Left;
        _settings.MiniTop = Top;
        _settings.Save();
    }
}
