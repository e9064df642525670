/*
 * Keeps the app's palette as brushes in the Application resource dictionary under the string keys
 * declared here. Apply records the chosen theme and picks a background from that theme's list,
 * with the index clamped. It then writes every key through ApplyDefault or ApplyCode44, and
 * finally raises Changed so code-side consumers can re-read colours through Get. Each stored brush
 * is frozen before it is written. When no Application exists, only Current changes: no brush is
 * written and Changed is not raised.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace ClaudeWidget;

// 主题色板切换。所有颜色通过 DynamicResource 引用这里定义的 key，
// 切换主题只需替换 Application 级别的资源画刷，界面实时变色
public static class Theme
{
    /// <summary>
    /// Both palette methods assign each of these fifteen keys, so a new key must be set in both or
    /// switching theme leaves the previous theme's brush in place.
    /// </summary>
    public const string Surface = "Surface";
    public const string SurfaceRaised = "SurfaceRaised";
    public const string Chip = "Chip";
    public const string Stroke = "Stroke";
    public const string TextPrimary = "TextPrimary";
    public const string TextBody = "TextBody";
    public const string TextSecondary = "TextSecondary";
    public const string TextMuted = "TextMuted";
    public const string Accent = "Accent";
    public const string AccentSolid = "AccentSolid";
    public const string BarTrack = "BarTrack";
    public const string Danger = "Danger";
    public const string Warning = "Warning";
    public const string Success = "Success";
    public const string DangerSurface = "DangerSurface";

    /// <summary>
    /// Updated before the resource check in Apply, so it reflects the requested theme even when no
    /// brushes could be written.
    /// </summary>
    public static ThemeId Current { get; private set; } = ThemeId.Default;

    // 主题变化事件：托盘等组件订阅它来同步配色
    public static event Action? Changed;

    // 默认主题的背景色板（主题本身不带背景色，背景走这组预设）
    private static readonly string[] DefaultBackgrounds = ["#1C1C1E", "#2C2C2E", "#000000"];
    private static readonly string[] Code44Backgrounds = ["#07070C", "#0E0E16", "#000000"];

    // 各主题支持的背景色板：Code44 用紫调深色，其余用中性灰黑
    public static string[] BackgroundsFor(ThemeId theme) =>
        theme == ThemeId.Code44 ? Code44Backgrounds : DefaultBackgrounds;

    public static void Apply(ThemeId theme, int backgroundIndex)
    {
        Current = theme;
        var resources = Application.Current?.Resources;
        // Returning here also skips the Changed event, so subscribers are not notified when there
        // is nothing to recolour.
        if (resources == null) return;

        var backgrounds = BackgroundsFor(theme);
        // Out-of-range indices are clamped rather than rejected: with three entries, 5 selects
        // index 2 and -1 selects index 0.
        var bg = backgrounds[Math.Clamp(backgroundIndex, 0, backgrounds.Length - 1)];

        // Any theme other than Code44 falls through to the default palette.
        if (theme == ThemeId.Code44) ApplyCode44(resources, bg);
        else ApplyDefault(resources, bg);

        Changed?.Invoke();
    }

    // 默认主题：暗色 + 蓝色强调（当前配色）
    private static void ApplyDefault(ResourceDictionary r, string surface)
    {
        Set(r, Surface, Solid(surface));
        Set(r, SurfaceRaised, Solid("#2C2C2E"));
        Set(r, Chip, Solid("#3A3A3C"));
        Set(r, Stroke, Solid("#3A3A3C"));
        Set(r, TextPrimary, Solid("#FFFFFF"));
        Set(r, TextBody, Solid("#D1D1D6"));
        Set(r, TextSecondary, Solid("#98989E"));
        Set(r, TextMuted, Solid("#636366"));
        Set(r, Accent, Solid("#3082F6"));
        Set(r, AccentSolid, Solid("#3082F6"));
        Set(r, BarTrack, Solid("#2C2C2E"));
        Set(r, Danger, Solid("#FF3B30"));
        Set(r, Warning, Solid("#FF9F0A"));
        Set(r, Success, Solid("#32D74B"));
        Set(r, DangerSurface, Solid("#3A2020"));
    }

    // Code44：深色霓虹（红→粉渐变强调、琥珀警示、绿色进度）
    private static void ApplyCode44(ResourceDictionary r, string surface)
    {
        Set(r, Surface, Solid(surface));
        Set(r, SurfaceRaised, Solid("#14141F"));
        Set(r, Chip, Solid("#1E1E2C"));
        Set(r, Stroke, Solid("#2A2A38"));
        Set(r, TextPrimary, Solid("#F4F4F8"));
        Set(r, TextBody, Solid("#C4C4D4"));
        Set(r, TextSecondary, Solid("#A0A0B6"));
        Set(r, TextMuted, Solid("#71718A"));
        // Here Accent is a LinearGradientBrush, so code reading it through Get must not assume a
        // SolidColorBrush; AccentSolid carries the first stop colour as a plain brush.
        Set(r, Accent, Gradient("#FF2E4C", "#FF2D8E"));
        Set(r, AccentSolid, Solid("#FF2E4C"));
        Set(r, BarTrack, Solid("#242433"));
        Set(r, Danger, Solid("#FF1F3D"));
        Set(r, Warning, Solid("#FFB020"));
        Set(r, Success, Solid("#3DDC84"));
        Set(r, DangerSurface, Solid("#2A1520"));
    }

    /// <summary>
    /// The indexer adds or replaces the entry; replacing the whole brush object is what lets
    /// dynamic references pick up the new colour.
    /// </summary>
    private static void Set(ResourceDictionary resources, string key, Brush brush) => resources[key] = brush;

    internal static SolidColorBrush Solid(string hex)
    {
        // ColorConverter throws on a string it cannot parse, and freezing makes the brush
        // read-only so it can be shared across elements and threads.
        var brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(hex));
        brush.Freeze();
        return brush;
    }

    private static LinearGradientBrush Gradient(string from, string to)
    {
        // Relative coordinates run the gradient diagonally from the top-left corner to the
        // bottom-right corner of whatever it paints.
        var brush = new LinearGradientBrush
        {
            StartPoint = new Point(0, 0),
            EndPoint = new Point(1, 1),
        };
        brush.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString(from), 0));
        brush.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString(to), 1));
        brush.Freeze();
        return brush;
    }

    // 托盘图标等非 XAML 代码取当前主题色用
    public static Brush Get(string key) => Application.Current?.Resources[key] as Brush ?? Brushes.Gray;
}
