/*
 * Runs the main gadget window. The constructor applies the saved theme, window and language
 * settings, then a one-second timer updates the countdowns and starts a data load whenever the
 * scheduled refresh time has passed. Each successful load replaces the shared usage snapshot, and
 * Render copies it into the stats panel, the tray tooltip and, through RenderCountdowns, the mini
 * window. Settings controls write straight into the shared settings object and save it. The _ready
 * flag keeps controls filled by code from being saved as user changes. Closing either collapses to
 * the mini window or, through ExitApp, saves state and shuts the application down.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;

namespace ClaudeWidget;

/// <summary>
/// Главное окно: маленькое всплывающее gadget-окно с актуальными данными об использовании.
/// </summary>
public partial class MainWindow : Window
{
    /// <summary>
    /// Brushes are looked up on every access, so after Theme.Apply swaps the palette, the next
    /// Render uses the new colours.
    /// </summary>
    private static Brush Accent => Theme.Get("Accent");
    private static Brush Warning => Theme.Get("Warning");
    private static Brush Danger => Theme.Get("Danger");
    private static Brush Success => Theme.Get("Success");
    private static Brush Muted => Theme.Get("TextMuted");
    private static Brush Primary => Theme.Get("TextPrimary");

    /// <summary>
    /// Fires every second and drives both the countdown text and the check for a due refresh.
    /// </summary>
    private readonly DispatcherTimer _tick;
    private readonly AppSettings _settings = AppSettings.Current;
    /// <summary>
    /// Debounce for opacity: each slider move restarts it, so the value is saved only after 600 ms
    /// without further changes.
    /// </summary>
    private readonly DispatcherTimer _saveOpacity;

    /// <summary>
    /// Starts at construction time, so the first tick finds a refresh already due unless Loaded has
    /// scheduled one first.
    /// </summary>
    private DateTime _nextRefresh = DateTime.Now;
    /// <summary>
    /// Token source of the latest load. A new load cancels the previous one, and closing cancels it
    /// too.
    /// </summary>
    private CancellationTokenSource? _inFlight;
    /// <summary>
    /// Starts empty with Source None, which Render shows as the empty panel until a load succeeds.
    /// </summary>
    private UsageSnapshot _snapshot = new();
    private TrayIcon? _tray;
    private MiniWindow? _mini;
    /// <summary>
    /// False while controls are filled in code. Selection and slider handlers return early then, so
    /// programmatic SelectedIndex or Value changes are not saved as user choices.
    /// </summary>
    private bool _ready;

    /// <summary>
    /// Non-positive stored values fall back to 60 seconds, so RefreshSeconds 0 gives a one-minute
    /// interval.
    /// </summary>
    private TimeSpan RefreshInterval => TimeSpan.FromSeconds(_settings.RefreshSeconds > 0
        ? _settings.RefreshSeconds : 60);

    public MainWindow()
    {
        InitializeComponent();

        L.SetSilent(_settings.Language);
        // The theme is applied before any control is filled or rendered, because Render reads the
        // themed brushes.
        Theme.Apply((ThemeId)_settings.Theme, _settings.Background);
        RestoreSettings();
        ApplyLanguage();
        // Control events count as user input only from here on. Everything above fills controls
        // without saving.
        _ready = true;

        // Nullable: every later tray call uses ?., so the window works without a tray icon.
        _tray = TrayIcon.TryCreate(this);

        _tick = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
        // The async handler awaits the load without blocking the dispatcher. Ticks that arrive
        // while a load is pending are absorbed by the _refreshing guard.
        _tick.Tick += async (_, _) => await OnTickAsync();
        _tick.Start();

        _saveOpacity = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(600) };
        _saveOpacity.Tick += (_, _) =>
        {
            // Stopped first so each debounce window ends in exactly one save.
            _saveOpacity.Stop();
            _settings.Opacity = Opacity;
            _settings.Save();
        };

        // The first load starts as soon as the window has loaded, rather than on the first due
        // tick.
        Loaded += async (_, _) => await RefreshAsync();
    }

    private void RestoreSettings()
    {
        Topmost = _settings.Topmost;
        // Saved opacity is accepted only above 0.2 and up to 1. For example, 0.15 or 0 falls back
        // to fully opaque.
        Opacity = _settings.Opacity > 0.2 && _settings.Opacity <= 1 ? _settings.Opacity : 1;

        // Position is restored only when both coordinates were saved and IsOnScreen accepts them.
        // Otherwise the default startup location stays in effect.
        if (_settings.Left is double left && _settings.Top is double top && IsOnScreen(left, top))
        {
            WindowStartupLocation = WindowStartupLocation.Manual;
            Left = left;
            Top = top;
        }

        ChkTopmost.IsChecked = _settings.Topmost;
        ChkTray.IsChecked = _settings.HideInsteadOfClose;
        // Setting the slider raises ValueChanged, which reapplies opacity. Because _ready is still
        // false, no debounce save starts.
        SliderOpacity.Value = Opacity;
        TxtOpacity.Text = $"{Opacity * 100:0}%";
    }

    /// <summary>
    /// The saved top-left corner is used only if it lies at most 200 px left of and 100 px above
    /// the virtual screen's top-left corner, and at least 100 px inside its right and bottom
    /// edges. Otherwise the default startup location applies.
    /// </summary>
    private static bool IsOnScreen(double left, double top) =>
        left > SystemParameters.VirtualScreenLeft - 200 && top > SystemParameters.VirtualScreenTop - 100 &&
        left < SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth - 100 &&
        top < SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight - 100;

    // ------------- Локализация -------------
    private void ApplyLanguage()
    {
        // Saves and restores _ready because this runs both during construction (false) and after a
        // language change (true). The combo refills below must not act as user selections in
        // either case.
        bool wasReady = _ready;
        _ready = false;

        LblAppTitle.Text = L.T("app.title");
        LblVersion.Text = "v" + AppVersion.Display;
        LblFooter.Text = L.T("footer");
        LblPlanCaption.Text = L.T("stats.plan");
        LblContext.Text = L.T("stats.context");
        Lbl5h.Text = L.T("stats.5h");
        LblWeek.Text = L.T("stats.week");
        LblTokens.Text = L.T("stats.tokens");
        TxtTokensNote.Text = L.T("stats.estimate");
        LblTokensUsed.Text = L.T("stats.tokensUsed");
        LblTokensTotal.Text = L.T("stats.tokensTotal");
        LblTokensLeft.Text = L.T("stats.tokensLeft");

        LblEmpty.Text = L.T("stats.noData");
        LblEmptyHint.Text = L.T("connect.failHint");
        BtnEmptyRetry.Content = L.T("connect.retry");

        LblSettings.Text = L.T("settings.title");
        LblSetLang.Text = L.T("settings.lang");
        LblSetBg.Text = L.T("settings.bg");
        LblSetOpacity.Text = L.T("settings.opacity");
        ChkTopmost.Content = L.T("settings.topmost");
        ChkTray.Content = L.T("settings.tray");
        BtnLogout.Content = L.T("settings.logout");
        BtnRefresh.ToolTip = L.T("settings.refresh");
        LnkPrivacy.Text = L.T("settings.privacy");
        LblSetMini.Text = L.T("settings.mini");
        ChkMiniSession.Content = L.T("stats.5h");
        ChkMiniReset.Content = L.T("settings.miniReset");
        ChkMiniWeekly.Content = L.T("stats.week");
        // Uses the snapshot's scoped label when there is one, otherwise the fixed fallback name.
        ChkMiniScoped.Content = L.T("stats.weekScoped",
            string.IsNullOrEmpty(_snapshot.ScopedLabel) ? "Fable" : _snapshot.ScopedLabel);
        ChkMiniContext.Content = L.T("stats.context");
        ChkMiniTokens.Content = L.T("stats.tokensLeft");
        // Setting IsChecked in code does not raise Click, so these assignments do not reach
        // MiniOption_Click.
        ChkMiniSession.IsChecked = _settings.MiniSession;
        ChkMiniReset.IsChecked = _settings.MiniSessionReset;
        ChkMiniWeekly.IsChecked = _settings.MiniWeekly;
        ChkMiniScoped.IsChecked = _settings.MiniScoped;
        ChkMiniContext.IsChecked = _settings.MiniContext;
        ChkMiniTokens.IsChecked = _settings.MiniTokens;
        LblSetTheme.Text = L.T("settings.theme");
        LblSetRefresh.Text = L.T("settings.refreshEvery");

        // Each Fill method clears and rebuilds its items, which raises SelectionChanged. The
        // handlers return early because _ready is false here.
        FillLanguageCombo();
        FillThemeCombo();
        FillBackgroundCombo();
        FillRefreshCombo();

        // The tray and mini window relabel themselves, and either may be null.
        _tray?.ApplyLanguage();
        _mini?.ApplyLanguage();
        // Restored before Render, which only writes display controls and does not depend on the
        // flag.
        _ready = wasReady;
        Render();
    }

    private void FillLanguageCombo()
    {
        ComboLang.Items.Clear();
        // Stays at the first entry if no language code matches the current one.
        int select = 0;
        for (int i = 0; i < Languages.All.Length; i++)
        {
            var info = Languages.All[i];
            var flag = FlagFactory.Create(info.Code);
            flag.Margin = new Thickness(0, 0, 7, 0);
            flag.VerticalAlignment = VerticalAlignment.Center;
            var content = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal };
            content.Children.Add(flag);
            content.Children.Add(new TextBlock { Text = info.NativeName, VerticalAlignment = VerticalAlignment.Center });
            // Tag carries the language code that ComboLang_SelectionChanged reads back.
            ComboLang.Items.Add(new ComboBoxItem { Content = content, Tag = info.Code });
            if (info.Code == L.Current) select = i;
        }
        ComboLang.SelectedIndex = select;
    }

    /// <summary>Простой двухпозиционный выбор темы: Стандартная / Jalleren.</summary>
    private void FillThemeCombo()
    {
        var selected = _settings.Theme;
        ComboTheme.Items.Clear();
        ComboTheme.Items.Add(new ComboBoxItem { Content = L.T("theme.default") });
        ComboTheme.Items.Add(new ComboBoxItem { Content = L.T("theme.jalleren") });
        // Stored values outside the range are clamped: 5 selects the second item and -1 the first.
        ComboTheme.SelectedIndex = Math.Clamp(selected, 0, 1);
    }

    private void FillBackgroundCombo()
    {
        // Has its own guard because ComboTheme_SelectionChanged calls it while _ready is true.
        // Without it, the refill would save the background again and rerun ApplyTheme.
        bool wasReady = _ready;
        _ready = false;
        int selected = _settings.Background;
        // The first two labels depend on whether the selected theme is one specific ThemeId value.
        // The indexes stay fixed, so the saved Background keeps its meaning across themes.
        bool c44 = _settings.Theme == (int)ThemeId.Code44;
        ComboBgColor.Items.Clear();
        ComboBgColor.Items.Add(new ComboBoxItem { Content = L.T(c44 ? "bg.night" : "bg.dark") });      // 0
        ComboBgColor.Items.Add(new ComboBoxItem { Content = L.T(c44 ? "bg.deep" : "bg.graphite") });   // 1
        ComboBgColor.Items.Add(new ComboBoxItem { Content = L.T("bg.black") });                         // 2
        // Clamped to the three items: 7 selects index 2, and a negative value selects index 0.
        ComboBgColor.SelectedIndex = Math.Clamp(selected, 0, 2);
        _ready = wasReady;
    }

    private void FillRefreshCombo()
    {
        int selected = _settings.RefreshIndex;
        ComboRefresh.Items.Clear();
        foreach (int s in AppSettings.RefreshOptions)
        {
            // Options under 60 seconds are shown in seconds and the rest in whole minutes, so 30
            // shows as seconds and 300 as 5 minutes.
            string text = s < 60 ? L.T("time.sec", s) : L.T("time.min", s / 60);
            ComboRefresh.Items.Add(new ComboBoxItem { Content = text });
        }
        ComboRefresh.SelectedIndex = selected;
    }

    // ------------- Данные -------------
    private async Task OnTickAsync()
    {
        // Countdowns update every second, even when no load is due.
        RenderCountdowns();
        if (DateTime.Now >= _nextRefresh)
            await RefreshAsync();
    }

    private bool _refreshing;

    private async Task RefreshAsync()
    {
        // Re-entrancy guard: a tick, button or Logout call during a pending load returns at once
        // without rescheduling.
        if (_refreshing) return;
        _refreshing = true;
        // The next refresh is scheduled from the start of this load. With a 60-second interval and
        // a 5-second load, 55 seconds remain after it finishes.
        _nextRefresh = DateTime.Now + RefreshInterval;
        _inFlight?.Cancel();
        _inFlight = new CancellationTokenSource();
        var token = _inFlight.Token;

        try
        {
            // A blank or whitespace session key is passed as null.
            var snap = await UsageService.LoadAsync(
                string.IsNullOrWhiteSpace(_settings.SessionKey) ? null : _settings.SessionKey,
                token);
            // Drops a result that arrives after its token was cancelled, for example by OnClosing,
            // so the snapshot is not replaced.
            if (token.IsCancellationRequested) return;
            // Replaced only on success. Any failure below keeps the previous snapshot on screen.
            _snapshot = snap;
            Render();
        }
        catch (OperationCanceledException) { }
        catch { /* сеть недоступна — оставляем прежние данные */ }
        finally { _refreshing = false; }
    }

    private void Render()
    {
        var snap = _snapshot;
        // With Source None, the stats panel is hidden, the empty panel with its retry button is
        // shown, and nothing else is updated.
        bool has = snap.Source != UsageSource.None;

        PanelStats.Visibility = has ? Visibility.Visible : Visibility.Collapsed;
        PanelEmpty.Visibility = has ? Visibility.Collapsed : Visibility.Visible;
        if (!has) return;

        // A missing plan name shows the no-data text, and the limits header gets the plan appended
        // only when one is known.
        TxtPlan.Text = string.IsNullOrEmpty(snap.PlanName) ? L.T("stats.noData") : snap.PlanName;
        TxtModel.Text = string.IsNullOrEmpty(snap.ModelName) ? "—" : snap.ModelName;
        LblLimits.Text = string.IsNullOrEmpty(snap.PlanName)
            ? L.T("stats.limits")
            : L.T("stats.limits") + " · " + snap.PlanName;

        // The context line needs a positive token count. Otherwise it shows 0 and an empty bar.
        if (snap.ContextTokens > 0)
        {
            TxtContext.Text = L.FormatTokens(snap.ContextTokens) + " / " + L.FormatTokens(snap.ContextMax);
            SetBar(BarContext, snap.ContextPct);
        }
        else
        {
            TxtContext.Text = "0";
            SetBar(BarContext, 0);
        }

        Txt5hPct.Text = $"{snap.SessionPct:0}%";
        // An expired session dims the bar, percentage and label, so the old figure stays visible
        // but muted.
        SetBar(Bar5h, snap.SessionPct, snap.SessionExpired);
        Txt5hPct.Foreground = snap.SessionExpired ? Muted : Primary;
        Lbl5h.Foreground = snap.SessionExpired ? Muted : Primary;

        TxtWeekPct.Text = $"{snap.WeeklyPct:0}%";
        SetBar(BarWeek, snap.WeeklyPct);

        // The scoped weekly row appears only when the snapshot has a label. Otherwise the row is
        // collapsed and its texts are left as they were.
        bool hasScoped = !string.IsNullOrEmpty(snap.ScopedLabel);
        PanelScoped.Visibility = hasScoped ? Visibility.Visible : Visibility.Collapsed;
        if (hasScoped)
        {
            LblScoped.Text = L.T("stats.weekScoped", snap.ScopedLabel);
            TxtScopedPct.Text = $"{snap.ScopedPct:0}%";
            SetBar(BarScoped, snap.ScopedPct);
        }

        TxtTokensUsed.Text = snap.TokensUsed > 0 ? L.FormatTokens(snap.TokensUsed) : "—";
        // A total is shown only for a positive estimate. Null or 0 shows a dash.
        TxtTokensTotal.Text = (snap.TokensTotalEstimate is > 0) ? "≈" + L.FormatTokens(snap.TokensTotalEstimate.Value) : "—";
        // A left estimate of 0 turns red and any other value green. Null shows a dash in the muted
        // colour.
        if (snap.TokensLeftEstimate is long left)
        {
            TxtTokensLeft.Text = "≈" + L.FormatTokens(left);
            TxtTokensLeft.Foreground = left == 0 ? Danger : Success;
        }
        else
        {
            TxtTokensLeft.Text = "—";
            TxtTokensLeft.Foreground = Muted;
        }

        // Ends with the countdowns and the tray tooltip, so every view reflects the same snapshot.
        RenderFreshness(snap);
        RenderCountdowns();
        _tray?.UpdateTooltip(snap);
    }

    private void RenderCountdowns()
    {
        // Seconds until the next refresh, rounded up and floored at zero. For example, 4.2 s shows
        // 5 and an overdue time shows 0.
        int sec = Math.Max(0, (int)Math.Ceiling((_nextRefresh - DateTime.Now).TotalSeconds));
        string nextText = L.T("stats.nextUpdate", sec);
        TxtNextUpdate.Text = nextText;

        // Reset texts depend on the clock, so they are recomputed every tick, but only while data
        // exists.
        if (_snapshot.Source != UsageSource.None)
        {
            Txt5hReset.Text = FormatReset(_snapshot.SessionReset);
            TxtWeekReset.Text = FormatReset(_snapshot.WeeklyReset);
        }

        // The mini window, once created, gets the same snapshot and countdown text every second.
        _mini?.Render(_snapshot, nextText);
    }

    private void RenderFreshness(UsageSnapshot snap)
    {
        // Without a sample time, the text is cleared and the colour is left unchanged.
        if (snap.SampledAt is not { } sampled) { TxtFreshness.Text = ""; return; }
        // Data older than 20 minutes gets the stale suffix and the warning brush.
        bool stale = DateTime.Now - sampled > TimeSpan.FromMinutes(20);
        string text = L.T("stats.sampled", sampled.ToString("HH:mm", L.Culture));
        if (stale) text += " · " + L.T("stats.stale");
        TxtFreshness.Text = text;
        TxtFreshness.Foreground = stale ? Warning : Muted;
    }

    private static string FormatReset(DateTime? reset)
    {
        // Null shows a dash. A reset 60 s or more in the past counts as done, one within the last
        // minute counts as now, one under 12 hours ahead shows a relative duration, and later ones
        // show the reset point. For example, 30 s ago gives now and 5 hours ahead gives the
        // relative form.
        if (reset is not { } r) return "—";
        var delta = r - DateTime.Now;
        if (delta.TotalSeconds <= -60) return L.T("reset.done");
        if (delta.TotalSeconds <= 0) return L.T("reset.now");
        if (delta.TotalHours < 12) return L.T("reset.in", L.Humanize(delta));
        return L.T("reset.at", L.FormatResetPoint(r));
    }

    private static void SetBar(ProgressBar bar, double percent, bool dimmed = false)
    {
        // The value is clamped to 0–100, but the colour uses the raw percent: 95 or more is
        // danger, 75 up to 95 is warning, and below that is accent. Dimmed overrides all of them,
        // so 80 gives warning unless dimmed.
        bar.Value = Math.Clamp(percent, 0, 100);
        bar.Foreground = dimmed ? Muted : percent >= 95 ? Danger : percent >= 75 ? Warning : Accent;
    }

    // ------------- Перетаскивание и клики -------------
    private void Window_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        if (e.ChangedButton != System.Windows.Input.MouseButton.Left) return;
        // Clicks on controls are not turned into a window drag, so sliders, combos and buttons
        // keep working.
        if (IsInteractive(e.OriginalSource as DependencyObject)) return;
        // DragMove throws when the left button is no longer pressed, and that exception is
        // swallowed here.
        try { DragMove(); } catch { }
    }

    private static bool IsInteractive(DependencyObject? source)
    {
        // Walks up the visual tree from the clicked element until it reaches an interactive
        // control or the root.
        for (var o = source; o != null; o = VisualTreeHelper.GetParent(o))
            if (o is Slider or ComboBox or TextBox or ButtonBase or Thumb or Track)
                return true;
        return false;
    }

    private async void Refresh_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        // Marked handled so the click is not processed further along its route.
        e.Handled = true;
        await RefreshAsync();
    }

    private async void Refresh_Button_Click(object sender, RoutedEventArgs e) => await RefreshAsync();

    private void OpenSettings_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        e.Handled = true;
        // Toggles the settings panel between shown and collapsed.
        PanelSettings.Visibility = PanelSettings.Visibility == Visibility.Visible
            ? Visibility.Collapsed : Visibility.Visible;
    }

    private void CloseSettings_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        e.Handled = true;
        PanelSettings.Visibility = Visibility.Collapsed;
    }

    private void OpenUsagePage_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        e.Handled = true;
        OpenUrl("https://claude.ai/settings/usage");
    }

    private void Footer_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        e.Handled = true;
        OpenUrl("https://code-44.com/");
    }

    private void CloseApp_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        e.Handled = true;
        // The close button hides to the mini window when the tray option is on, and exits
        // otherwise.
        if (_settings.HideInsteadOfClose) Collapse(); else ExitApp();
    }

    // ------------- Настройки -------------
    private void ComboLang_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Only items built by FillLanguageCombo carry a string Tag. Reselecting the current
        // language does nothing.
        if (!_ready || ComboLang.SelectedItem is not ComboBoxItem { Tag: string code }) return;
        if (code == L.Current) return;
        L.Set(code);
        _settings.Language = code;
        _settings.Save();
        // Relabels everything, including a refill of this combo, which is harmless because
        // ApplyLanguage clears _ready first.
        ApplyLanguage();
    }

    private void ComboBgColor_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (!_ready || ComboBgColor.SelectedIndex < 0) return;
        _settings.Background = ComboBgColor.SelectedIndex;
        _settings.Save();
        ApplyTheme();
    }

    private void ComboTheme_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (!_ready || ComboTheme.SelectedIndex < 0) return;
        // The theme index is stored before ApplyTheme. The background combo is refilled afterwards
        // because its labels depend on the theme.
        _settings.Theme = ComboTheme.SelectedIndex;
        _settings.Save();
        ApplyTheme();
        FillBackgroundCombo();
        Render();
    }

    private void ApplyTheme()
    {
        Theme.Apply((ThemeId)_settings.Theme, _settings.Background);
        ApplyAppearanceToMini();
        // The mini window is rebuilt to pick up the new brushes, then filled again with current
        // values.
        if (_mini != null) { _mini.Rebuild(); RenderCountdowns(); }
        Render();
    }

    private void ComboRefresh_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (!_ready || ComboRefresh.SelectedIndex < 0) return;
        // The index maps straight into RefreshOptions. The countdown restarts from now with the
        // new interval instead of finishing the old one.
        _settings.RefreshSeconds = AppSettings.RefreshOptions[ComboRefresh.SelectedIndex];
        _settings.Save();
        _nextRefresh = DateTime.Now + RefreshInterval;
        RenderCountdowns();
    }

    /// <summary>Повторяем общие настройки (прозрачность, поверх всех) на мини-окне.</summary>
    private void ApplyAppearanceToMini()
    {
        if (_mini == null) return;
        _mini.Opacity = Opacity;
        _mini.Topmost = Topmost;
    }

    private void SliderOpacity_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        // Opacity applies at once, even while the constructor fills the slider. Only the save
        // waits until _ready.
        Opacity = e.NewValue;
        TxtOpacity.Text = $"{e.NewValue * 100:0}%";
        ApplyAppearanceToMini();
        if (!_ready) return;
        _saveOpacity.Stop();
        _saveOpacity.Start();
    }

    private void ChkTopmost_Click(object sender, RoutedEventArgs e)
    {
        // Only false turns this off, so an indeterminate state counts as checked.
        _settings.Topmost = ChkTopmost.IsChecked != false;
        Topmost = _settings.Topmost;
        ApplyAppearanceToMini();
        _settings.Save();
    }

    private void ChkTray_Click(object sender, RoutedEventArgs e)
    {
        // Only true enables hiding, unlike the topmost box.
        _settings.HideInsteadOfClose = ChkTray.IsChecked == true;
        _settings.Save();
    }

    private void MiniOption_Click(object sender, RoutedEventArgs e)
    {
        if (!_ready) return;
        _settings.MiniSession = ChkMiniSession.IsChecked == true;
        _settings.MiniSessionReset = ChkMiniReset.IsChecked == true;
        _settings.MiniWeekly = ChkMiniWeekly.IsChecked == true;
        _settings.MiniScoped = ChkMiniScoped.IsChecked == true;
        _settings.MiniContext = ChkMiniContext.IsChecked == true;
        _settings.MiniTokens = ChkMiniTokens.IsChecked == true;
        _settings.Save();
        // The reset option stays enabled only while the session or weekly value is shown in the
        // mini window.
        ChkMiniReset.IsEnabled = _settings.MiniSession || _settings.MiniWeekly;
        if (_mini != null) { _mini.Rebuild(); RenderCountdowns(); }
    }

    private void Privacy_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        e.Handled = true;
        // Modal, with this window as owner.
        new PrivacyWindow { Owner = this }.ShowDialog();
    }

    private void Logout_Click(object sender, RoutedEventArgs e)
    {
        // The connection is cleared first, and the main window hides while the connect dialog is
        // modal. It reappears either way and reloads only if the dialog returned true.
        _settings.ResetConnection();
        PanelSettings.Visibility = Visibility.Collapsed;
        Hide();
        bool ok = new ConnectWindow().ShowDialog() == true;
        Show();
        Activate();
        // Not awaited. Load errors are caught inside RefreshAsync.
        if (ok) _ = RefreshAsync();
    }

    /// <summary>Свернуть в мини-виджет.</summary>
    public void Collapse()
    {
        // The position is saved before hiding, so a restart restores it.
        SavePosition();
        PanelSettings.Visibility = Visibility.Collapsed;
        // The mini window is created once and reused. Its events are subscribed only at creation,
        // so repeated collapses add no duplicate handlers.
        if (_mini == null)
        {
            _mini = new MiniWindow();
            _mini.ExpandRequested += Expand;
            _mini.ExitRequested += ExitApp;
        }
        // Opacity, topmost and current values are pushed before Show, so it never appears with old
        // content.
        ApplyAppearanceToMini();
        RenderCountdowns();
        _mini.Show();
        Hide();
    }

    /// <summary>Развернуть мини-окно обратно в полный виджет.</summary>
    public void Expand()
    {
        _mini?.Hide();
        Show();
        // Also leaves the minimized state if the window was minimized.
        WindowState = WindowState.Normal;
        Activate();
        // Redraws with the latest snapshot on reappearing.
        Render();
    }

    /// <summary>Восстановление из трея.</summary>
    public void RestoreFromTray() => Expand();

    private bool _exiting;

    /// <summary>Настоящее закрытие, мимо ветки «скрыть в трей».</summary>
    public void ExitApp()
    {
        // Lets OnClosing skip the hide-to-mini branch.
        _exiting = true;
        Close();
    }

    protected override void OnClosing(CancelEventArgs e)
    {
        // Any close that does not come through ExitApp becomes a collapse while hiding is enabled.
        if (!_exiting && _settings.HideInsteadOfClose)
        {
            e.Cancel = true;
            Collapse();
            return;
        }
        // Saves the position, stops both timers so no tick or debounce save runs, cancels any load
        // and saves the final opacity. Then the mini window is closed and the tray icon disposed.
        SavePosition();
        _tick.Stop();
        _saveOpacity.Stop();
        _inFlight?.Cancel();
        _settings.Opacity = Opacity;
        _settings.Save();
        if (_mini != null)
        {
            _mini.SavePosition();
            _mini.Close();
            _mini = null;
        }
        _tray?.Dispose();
        _tray = null;
        base.OnClosing(e);
        // Explicit shutdown ends the application even if other windows are still open.
        System.Windows.Application.Current.Shutdown();
    }

    private void SavePosition()
    {
        // Left or Top is NaN when no position has been set, and then nothing is saved.
        if (double.IsNaN(Left) || double.IsNaN(Top)) return;
        _settings.Left = Left;
        _settings.Top = Top;
        _settings.Save();
    }

    private static void OpenUrl(string url)
    {
        // UseShellExecute makes the system open the address with its default handler.
        try { Process.Start(new ProcessStartInfo(url) { UseShellExecute = true }); }
        catch { /* ссылка не должна валить окно */ }
    }
}
