/*
 * Shows the privacy policy in a draggable window, built from a packaged JSON resource. LoadPolicy
 * picks the entry for the current language, or "en", fills the title and date, and turns each
 * block into WPF elements through CreateBlock. CreateBlock relies on ParseInlines, StripTags and
 * Decode to handle a small HTML subset. Any error while reading or parsing leads to ShowFallback's
 * localized message. Links and the site button open through OpenUrl, which hands the address to
 * the shell.
 */
using System.Diagnostics;
using System.IO;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace ClaudeWidget;

public partial class PrivacyWindow : Window
{
    /// <summary>
    /// Address opened by the site button.
    /// </summary>
    public const string SiteUrl = "https://privacy-site.example/privacy";

    /// <summary>
    /// Static brushes shared by every instance. Freezing makes them read-only, so WPF can share
    /// them without tracking changes.
    /// </summary>
    private static readonly Brush TextPrimary = Freeze("#F4F4F8");
    private static readonly Brush TextBody = Freeze("#A0A0B6");
    private static readonly Brush TextStrong = Freeze("#E4E4EE");
    private static readonly Brush TextSecondary = Freeze("#8A8A9E");
    private static readonly Brush Accent = Freeze("#FF2E4C");
    private static readonly Brush Divider = Freeze("#14FFFFFF");

    public PrivacyWindow()
    {
        InitializeComponent();
        BtnSite.Content = L.T("privacy.site");
        BtnClose.Content = L.T("privacy.close");
        LoadPolicy();
    }

    /// <summary>
    /// Accepts #RRGGBB or #AARRGGBB. Divider uses the second form, with a low alpha.
    /// </summary>
    private static Brush Freeze(string hex)
    {
        var b = new SolidColorBrush((Color)ColorConverter.ConvertFromString(hex));
        b.Freeze();
        return b;
    }

    /// <summary>Policy text in every supported language (Assets/privacy.json). Falls back to
    /// English, then to the localized "unavailable" line — never a stale language.</summary>
    private void LoadPolicy()
    {
        try
        {
            using var stream = Application.GetResourceStream(
                new Uri("Assets/privacy.json", UriKind.Relative))?.Stream;
            if (stream == null)
            {
                ShowFallback();
                return;
            }
            using var doc = JsonDocument.Parse(stream);
            var root = doc.RootElement;
            // If neither the current language nor "en" exists, GetProperty throws and the catch
            // below shows the fallback.
            string lang = root.TryGetProperty(L.Current, out _) ? L.Current : "en";
            var page = root.GetProperty(lang);

            LblTitle.Text = page.GetProperty("title").GetString() ?? L.T("privacy.title");
            // A missing "date" property throws, but a JSON null date just leaves the label empty.
            LblDate.Text = page.GetProperty("date").GetString() ?? "";

            foreach (var block in page.GetProperty("blocks").EnumerateArray())
            {
                string tag = block.GetProperty("tag").GetString() ?? "p";
                string html = block.GetProperty("text").GetString() ?? "";
                // h1 blocks are skipped, since the heading is already shown from "title".
                if (tag == "h1") continue;
                foreach (var element in CreateBlock(tag, html))
                    Body.Children.Add(element);
            }
        }
        catch
        {
            ShowFallback();
        }
    }

    private void ShowFallback()
    {
        LblTitle.Text = L.T("privacy.title");
        Body.Children.Add(new TextBlock
        {
            Text = L.T("privacy.unavailable"),
            Foreground = TextBody, FontSize = 12, TextWrapping = TextWrapping.Wrap,
        });
    }

    private IEnumerable<UIElement> CreateBlock(string tag, string html)
    {
        // Checked on the raw text, before decoding. A block that starts with "&copy;" is drawn
        // smaller and centred, with a divider above it.
        bool signature = html.TrimStart().StartsWith("&copy;");
        // Headings are shown as plain text with their tags removed, followed by a divider line.
        if (tag == "h2")
        {
            yield return new TextBlock
            {
                Text = Decode(StripTags(html)), Foreground = TextPrimary,
                FontSize = 14, FontWeight = FontWeights.Bold, TextWrapping = TextWrapping.Wrap,
                Margin = new Thickness(0, 20, 0, 7),
            };
            yield return new Border { Height = 1, Background = Divider, Margin = new Thickness(0, 0, 0, 12) };
            yield break;
        }
        if (signature)
        {
            yield return new Border { Height = 1, Background = Divider, Margin = new Thickness(0, 16, 0, 14) };
        }
        var block = new TextBlock
        {
            TextWrapping = TextWrapping.Wrap,
            Foreground = signature ? TextSecondary : TextBody,
            FontSize = signature ? 11.0 : 12.0,
            LineHeight = 20,
            TextAlignment = signature ? TextAlignment.Center : TextAlignment.Left,
            Margin = tag == "li" ? new Thickness(4, 0, 0, 9) : new Thickness(0, 0, 0, 12),
        };
        // List items get an accent-coloured bullet run before their text and a small left indent.
        if (tag == "li") block.Inlines.Add(new Run("•  ")
            { Foreground = Accent, FontWeight = FontWeights.Bold });
        foreach (var inline in ParseInlines(html))
            block.Inlines.Add(inline);
        yield return block;
    }

    /// <summary>
    /// Removes every tag with no knowledge of tag names; the text between tags is kept.
    /// </summary>
    private static string StripTags(string html) =>
        Regex.Replace(html, "<[^>]+>", "");

    /// <summary>Bold, links and breaks → Inlines. Unknown markup
    /// renders as literal text — the packaged policy only uses these tags.</summary>
    private IEnumerable<Inline> ParseInlines(string html)
    {
        var result = new List<Inline>();
        // Matches an opening strong, b, a or br tag and, optionally, lazily everything up to its
        // matching close tag. A br has no close tag, so its inner group is empty. Example: "Read
        // <b>this</b> now" gives Run "Read ", a bold Run "this" and Run " now".
        var matches = Regex.Matches(html,
            @"<(?<tag>strong|b|a|br)\b(?<attrs>[^>]*)>(?:(?<inner>.*?)</\k<tag>>)?",
            RegexOptions.IgnoreCase | RegexOptions.Singleline);
        int pos = 0;
        foreach (Match m in matches)
        {
            // Plain text between the previous match and this one.
            if (m.Index > pos)
                result.Add(new Run(Decode(html[pos..m.Index])));
            var tag = m.Groups["tag"].Value.ToLowerInvariant();
            string inner = Decode(m.Groups["inner"].Value);
            switch (tag)
            {
                case "br":
                    result.Add(new LineBreak());
                    break;
                case "a":
                    // Only a double-quoted href is recognised. Without one, the link is shown but
                    // does nothing.
                    var href = Regex.Match(m.Groups["attrs"].Value, @"href\s*=\s*""([^""]+)""");
                    var link = new Hyperlink(new Run(inner))
                    {
                        Foreground = Accent, FontWeight = FontWeights.SemiBold, TextDecorations = null,
                        Cursor = Cursors.Hand,
                    };
                    if (href.Success)
                    {
                        var url = href.Groups[1].Value;
                        link.RequestNavigate += (_, _) => OpenUrl(url);
                        // When the address does not parse, SafeUri returns null and NavigateUri
                        // stays unset.
                        link.NavigateUri = SafeUri(url);
                    }
                    result.Add(link);
                    break;
                default:
                    result.Add(new Run(inner) { FontWeight = FontWeights.Bold, Foreground = TextStrong });
                    break;
            }
            // Moves past the whole match, close tag included, so the inner text is not added a
            // second time.
            pos = m.Index + m.Length;
        }
        if (pos < html.Length)
            result.Add(new Run(Decode(html[pos..])));
        return result;
    }

    /// <summary>
    /// Returns null rather than throwing for relative or malformed addresses.
    /// </summary>
    private static Uri? SafeUri(string url)
    {
        try { return new Uri(url); } catch { return null; }
    }

    /// <summary>
    /// "&amp;amp;" is replaced last, so "&amp;amp;lt;" becomes the literal "&amp;lt;" and not
    /// "&lt;".
    /// </summary>
    private static string Decode(string text) => text
        .Replace("&copy;", "©").Replace("&laquo;", "«").Replace("&raquo;", "»")
        .Replace("&nbsp;", " ").Replace("&quot;", "\"").Replace("&#39;", "'")
        .Replace("&mdash;", "—").Replace("&ndash;", "–")
        .Replace("&lt;", "<").Replace("&gt;", ">").Replace("&amp;", "&");


    private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // Drag from anywhere except text runs and links.
        if (e.ChangedButton != MouseButton.Left) return;
        // Runs and links are left alone so that clicking a link opens it instead of starting a
        // drag.
        if (e.OriginalSource is Hyperlink or Run) return;
        try
        {
            DragMove();
        }
        catch
        {
            /* mouse button already released */
        }
    }

    private void OpenSite_Click(object sender, RoutedEventArgs e) => OpenUrl(SiteUrl);

    private void CloseButton_Click(object sender, RoutedEventArgs e) => Close();

    private void Close_Click(object sender, MouseButtonEventArgs e)
    {
        e.Handled = true;
        Close();
    }

    private static void OpenUrl(string url)
    {
        try
        {
            // UseShellExecute is needed for a URL to open in the default handler. Any failure is
            // swallowed.
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }
        catch
        {
            /* no default browser */
        }
    }
}
