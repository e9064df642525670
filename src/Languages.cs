using System;
using System.Globalization;
using System.Linq;

namespace ClaudeWidget;

public sealed record LanguageInfo(string Code, string NativeName, string Culture);

// 支持的界面语言，顺序与 L.cs 的字符串表一致
public static class Languages
{
    public static readonly LanguageInfo[] All =
    [
        new("en", "English", "en-US"),
        new("ru", "Русский", "ru-RU"),
        new("es", "Español", "es-ES"),
        new("de", "Deutsch", "de-DE"),
        new("fr", "Français", "fr-FR"),
        new("pt", "Português", "pt-PT"),
        new("uk", "Українська", "uk-UA"),
        new("zh", "中文", "zh-CN"),
    ];

    public static bool IsSupported(string? code) => code != null && All.Any(l => l.Code == code);

    /// <summary>
    /// Throws for an unsupported code; L.Culture catches that.
    /// </summary>
    public static LanguageInfo Get(string code) => All.First(l => l.Code == code);

    public static string DetectSystem()
    {
        string code = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
        return IsSupported(code) ? code : L.En;
    }
}
