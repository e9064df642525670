/*
 * Shows a language picker with one clickable card per entry in Languages.All, each holding a flag,
 * the native name and a hidden check mark. The constructor builds the cards before calling Apply,
 * because Apply restyles them through the _cards and _marks maps, keyed by language code. Clicking
 * a card passes its Tag code to Apply, which highlights the matching card and previews two labels
 * in that language. The caller reads SelectedLanguage once the dialog closes, with DialogResult
 * true from Continue or false from Close.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace ClaudeWidget
{
    /// <summary>Window that asks the user for their display language.</summary>
    public partial class LanguageWindow : Window
    {
        /// <summary>
        /// These brushes are looked up through Theme.Get on every access rather than stored.
        /// </summary>
        private static System.Windows.Media.Brush Accent => Theme.Get("AccentSolid");
        private static System.Windows.Media.Brush Stroke => Theme.Get("Stroke");
        private static System.Windows.Media.Brush Raised => Theme.Get("SurfaceRaised");
        private static System.Windows.Media.Brush Selected => Theme.Get("Chip");

        /// <summary>The language code the user picked.</summary>
        public string SelectedLanguage { get; private set; } = "en";

        public LanguageWindow()
        {
            InitializeComponent();

            LblVersion.Text = "v" + AppVersion.Display;
            BuildCards();
            // Starts from the saved language if it is supported, otherwise from the detected
            // system language; Apply still turns an unsupported result into "en".
            string start = Languages.IsSupported(AppSettings.Current.Language)
                ? AppSettings.Current.Language
                : Languages.DetectSystem();
            Apply(start);
        }

        /// <summary>
        /// Both maps are filled together in BuildCards with the same keys, so Apply can index
        /// _marks with every key of _cards.
        /// </summary>
        private readonly Dictionary<string, Border> _cards = new Dictionary<string, Border>();
        private readonly Dictionary<string, TextBlock> _marks = new Dictionary<string, TextBlock>();

        private void BuildCards()
        {
            foreach (LanguageInfo info in Languages.All)
            {
                var check = new TextBlock
                {
                    Text = "✓", Foreground = Accent, FontSize = 12,
                    FontWeight = FontWeights.Bold,
                    VerticalAlignment = VerticalAlignment.Center,
                    Visibility = Visibility.Hidden,
                };
                // The check is added first and docked right. DockPanel's default LastChildFill
                // lets the label, added last, take the remaining width and trim with an ellipsis.
                DockPanel.SetDock(check, Dock.Right);
                FrameworkElement flag = FlagFactory.Create(info.Code);
                flag.Margin = new Thickness(0, 0, 9, 0);
                flag.VerticalAlignment = VerticalAlignment.Center;
                var label = new TextBlock
                {
                    Text = info.NativeName, Foreground = Theme.Get("TextPrimary"),
                    FontSize = 12.5, FontWeight = FontWeights.SemiBold,
                    VerticalAlignment = VerticalAlignment.Center,
                    TextTrimming = TextTrimming.CharacterEllipsis,
                };
                var row = new DockPanel();
                row.Children.Add(check);   // right — hidden unless selected
                row.Children.Add(flag);    // left
                row.Children.Add(label);   // fills the rest

                var card = new Border
                {
                    Background = Raised, BorderBrush = Stroke, BorderThickness = new Thickness(1.5),
                    CornerRadius = new CornerRadius(9), Padding = new Thickness(10, 9, 10, 9),
                    Margin = new Thickness(0, 0, 7, 7),
                    Cursor = Cursors.Hand,
                    Tag = info.Code,
                    Child = row,
                };
                // The code in Tag is what Language_Click reads back from the sender.
                card.MouseLeftButtonDown += Language_Click;
                _cards[info.Code] = card;
                _marks[info.Code] = check;
                LangList.Items.Add(card);
            }
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        { if (e.ChangedButton == MouseButton.Left) DragMove(); }

        private void Language_Click(object sender, MouseButtonEventArgs e)
        {
            if (sender is Border card && card.Tag is string code) Apply(code);
            // Marking the event handled keeps the click from bubbling on to a window-level drag
            // handler.
            e.Handled = true;
        }

        /// <summary>Selects a card: highlight it and preview the UI in that language.</summary>
        private void Apply(string code)
        {
            // Any code that Languages.IsSupported rejects selects English instead.
            SelectedLanguage = Languages.IsSupported(code) ? code : "en";
            foreach (var pair in _cards)
            {
                bool isSel = pair.Key == SelectedLanguage;
                pair.Value.BorderBrush = isSel ? Accent : Stroke;
                pair.Value.Background = isSel ? Selected : Raised;
                _marks[pair.Key].Visibility = isSel ? Visibility.Visible : Visibility.Hidden;
            }
            // Preview the UI in the picked language — but never override the user's own
            // language, so switch silently and put it back.
            string previous = L.Current;
            // For example, with L.Current at "de" and "fr" picked, strings are read under "fr" and
            // then "de" is restored. Only the subtitle and button show the preview.
            L.SetSilent(SelectedLanguage);
            LblSubtitle.Text = L.T("lang.title");
            BtnContinue.Content = L.T("lang.continue");
            L.SetSilent(previous);
        }

        /// <summary>
        /// Setting DialogResult to true tells the caller to keep SelectedLanguage; Close_Click sets
        /// it to false instead.
        /// </summary>
        private void Continue_Click(object sender, RoutedEventArgs e)
        { DialogResult = true; Close(); }

        private void Close_Click(object sender, MouseButtonEventArgs e)
        { DialogResult = false; Close(); }
    }
}
