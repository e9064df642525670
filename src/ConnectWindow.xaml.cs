using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace ClaudeWidget;

/// <summary>Looks for usage data and shows where it comes from before the widget opens.</summary>
public partial class ConnectWindow : Window
{
    /// <summary>
    /// True once a search found data; the button then opens the widget instead of searching again.
    /// </summary>
    private bool _found;

    public ConnectWindow()
    {
        InitializeComponent();
        LblTitle.Text = L.T("connect.title");
        LblAccount.Text = L.T("connect.account");
        LblSource.Text = L.T("connect.source");
        Loaded += async (_, _) => await SearchAsync();
    }

    private async Task SearchAsync()
    {
        LblStatus.Text = L.T("connect.searching");
        LblHint.Text = "";
        TxtAccount.Text = "—";
        TxtSource.Text = "—";
        BtnAction.Content = L.T("connect.retry");
        BtnAction.IsEnabled = false;

        UsageSnapshot snap;
        try
        {
            string key = AppSettings.Current.SessionKey;
            snap = await UsageService.LoadAsync(string.IsNullOrWhiteSpace(key) ? null : key, CancellationToken.None);
        }
        catch
        {
            // 网络失败或 claude.ai 拒绝：按"未找到"处理，可以再搜一次
            snap = new UsageSnapshot();
        }

        _found = snap.Source != UsageSource.None;
        LblStatus.Text = L.T(_found ? "connect.ok" : "connect.fail");
        LblHint.Text = L.T(_found ? "connect.okHint" : "connect.failHint");
        TxtAccount.Text = string.IsNullOrEmpty(snap.AccountEmail) ? "—" : snap.AccountEmail;
        TxtSource.Text = L.T(snap.Source switch
        {
            UsageSource.Api => "connect.sourceApi",
            UsageSource.Local => "connect.sourceLocal",
            _ => "connect.sourceNone",
        });
        BtnAction.Content = L.T(_found ? "connect.start" : "connect.retry");
        BtnAction.IsEnabled = true;
    }

    private async void Action_Click(object sender, RoutedEventArgs e)
    {
        if (_found) DialogResult = true;
        else await SearchAsync();
    }

    /// <summary>No title bar, so the body drags the window.</summary>
    private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        if (e.ChangedButton != MouseButton.Left) return;
        // DragMove throws if the button is already released.
        try { DragMove(); } catch { }
    }

    private void Close_Click(object sender, MouseButtonEventArgs e)
    {
        e.Handled = true;
        DialogResult = false;
    }
}
