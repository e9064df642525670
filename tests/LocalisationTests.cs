using System.Globalization;
using Xunit;

namespace ClaudeWidget.Tests;

public class LocalisationTests : IDisposable
{
    public void Dispose() => L.SetSilent(L.En);

    [Fact]
    public void UnsupportedLanguageGivesEnglish()
    {
        L.SetSilent("ru");
        L.SetSilent("xx");
        Assert.Equal("en", L.Current);
        Assert.Equal("Plan", L.T("stats.plan"));
    }

    [Fact]
    public void TextFallsBackToEnglishThenToTheKey()
    {
        L.SetSilent("ru");
        Assert.Equal("Тариф", L.T("stats.plan"));
        Assert.Equal("Claude Widget by Jalleren", L.T("app.title"));
        Assert.Equal("no.such.key", L.T("no.such.key"));
        Assert.Equal("Недельный · Opus", L.T("stats.weekScoped", "Opus"));
    }

    [Fact]
    public void HumanizeUsesMinutesHoursAndDays()
    {
        Assert.Equal("Resetting now", L.Humanize(TimeSpan.Zero));
        Assert.Equal("1 min", L.Humanize(TimeSpan.FromSeconds(20)));
        Assert.Equal("3 h", L.Humanize(TimeSpan.FromHours(3)));
        Assert.Equal("2 h 59 min", L.Humanize(new TimeSpan(2, 59, 50)));
        Assert.Equal("2 d", L.Humanize(TimeSpan.FromHours(36)));
    }

    [Fact]
    public void FormatTokensFollowsTheCulture()
    {
        Assert.Equal("999", L.FormatTokens(999));
        Assert.Equal("1.5K", L.FormatTokens(1540));
        Assert.Equal("1.23M", L.FormatTokens(1_234_567));
        L.SetSilent("de");
        Assert.Equal("1,23M", L.FormatTokens(1_234_567));
    }

    [Fact]
    public void ResetPointIsTwelveHourInEnglishOnly()
    {
        var thursday = new DateTime(2026, 12, 17, 14, 5, 0);
        Assert.Equal("Thu 2:05 PM", L.FormatResetPoint(thursday));
        L.SetSilent("fr");
        Assert.EndsWith(" 14:05", L.FormatResetPoint(thursday));
        Assert.StartsWith("jeu", L.FormatResetPoint(thursday));
    }

    [Fact]
    public void LanguagesKnowsTheEightTables()
    {
        Assert.Equal(["en", "ru", "es", "de", "fr", "pt", "uk", "zh"], Languages.All.Select(l => l.Code));
        Assert.True(Languages.IsSupported("uk"));
        Assert.False(Languages.IsSupported("UK"));
        Assert.False(Languages.IsSupported(null));
    }

    [Fact]
    public void DetectSystemFallsBackToEnglish()
    {
        var before = CultureInfo.CurrentUICulture;
        try
        {
            CultureInfo.CurrentUICulture = new CultureInfo("pt-BR");
            Assert.Equal("pt", Languages.DetectSystem());
            CultureInfo.CurrentUICulture = new CultureInfo("ja-JP");
            Assert.Equal("en", Languages.DetectSystem());
        }
        finally { CultureInfo.CurrentUICulture = before; }
    }
}
