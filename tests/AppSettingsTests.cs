using Xunit;

namespace ClaudeWidget.Tests;

public class AppSettingsTests
{
    private readonly string _file = Path.Combine(Directory.CreateTempSubdirectory("cw-settings").FullName,
        "ClaudeWidget", "settings.json");

    [Fact]
    public void SavedSettingsComeBackAtTheNextStart()
    {
        var settings = AppSettings.Load(_file);
        settings.Language = "de";
        settings.Theme = (int)ThemeId.Code44;
        settings.Background = 2;
        settings.RefreshSeconds = 300;
        settings.Opacity = 0.6;
        settings.Topmost = false;
        settings.HideInsteadOfClose = true;
        settings.MiniLeft = -40.5;
        settings.MiniTokens = true;
        settings.MiniWeekly = false;
        settings.SessionKey = "sk-test";
        settings.Save();

        var loaded = AppSettings.Load(_file);
        Assert.Equal(("de", 1, 2, 300, 0.6), (loaded.Language, loaded.Theme, loaded.Background, loaded.RefreshSeconds, loaded.Opacity));
        Assert.Equal((false, true, true, false), (loaded.Topmost, loaded.HideInsteadOfClose, loaded.MiniTokens, loaded.MiniWeekly));
        Assert.Equal(-40.5, loaded.MiniLeft);
        Assert.Null(loaded.Left);
        Assert.Equal(3, loaded.RefreshIndex);
        Assert.Equal("sk-test", loaded.SessionKey);

        loaded.ResetConnection();
        Assert.Equal("", AppSettings.Load(_file).SessionKey);
    }

    [Fact]
    public void UnreadableFileGivesTheDefaults()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(_file)!);
        File.WriteAllText(_file, "{ \"Language\": \"de\", broken");

        var settings = AppSettings.Load(_file);
        Assert.Equal("", settings.Language);
        Assert.Equal(60, settings.RefreshSeconds);
        Assert.True(settings.Topmost);
        Assert.Equal("https://claude.ai", settings.ApiBaseUrl);
    }

    [Fact]
    public void RefreshIndexFollowsRefreshSeconds()
    {
        var settings = AppSettings.Load(_file);
        Assert.Equal(1, settings.RefreshIndex);
        settings.RefreshSeconds = AppSettings.RefreshOptions[4];
        Assert.Equal(4, settings.RefreshIndex);
        // A hand-edited value that the combo does not list selects its first entry.
        settings.RefreshSeconds = 45;
        Assert.Equal(0, settings.RefreshIndex);
    }
}
