using System.Windows;

namespace ClaudeWidget;

public partial class App : Application
{
    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);
        var settings = AppSettings.Current;
        // The dialogs below read theme brushes, so the theme comes first.
        Theme.Apply((ThemeId)settings.Theme, settings.Background);

        // No supported language saved means this is the first run.
        bool firstRun = !Languages.IsSupported(settings.Language);
        if (firstRun)
        {
            var picker = new LanguageWindow();
            if (picker.ShowDialog() != true)
            {
                Shutdown();
                return;
            }
            settings.Language = picker.SelectedLanguage;
            settings.Save();
        }
        L.SetSilent(settings.Language);
        // The widget opens whatever the search found, as it does after "Reset connection".
        if (firstRun) new ConnectWindow().ShowDialog();
        new MainWindow().Show();
    }
}
