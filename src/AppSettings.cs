/*
 * Holds the widget's user settings as one JSON-serialized object, with a single shared instance
 * loaded when the type is first used. Load falls back to defaults when the file is missing or
 * unreadable, and it remembers the path so later Save calls rewrite that same file. Callers change
 * properties and then call Save themselves.
 */
using System;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ClaudeWidget;

// 用户设置：整份存成 %AppData%\ClaudeWidget\settings.json，启动时读一次
public sealed class AppSettings
{
    private static readonly string DefaultPath = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ClaudeWidget", "settings.json");

    /// <summary>
    /// Static initializers run in declaration order, so DefaultPath is already set when this Load
    /// runs; moving it below would pass null.
    /// </summary>
    public static AppSettings Current { get; } = Load(DefaultPath);

    /// <summary>
    /// The refresh combo lists these in order and its handler indexes this array.
    /// </summary>
    public static int[] RefreshOptions { get; } = [30, 60, 120, 300, 600];

    /// <summary>
    /// System.Text.Json does not serialize private fields, so the path never appears in
    /// settings.json and Load must set it again.
    /// </summary>
    private string _path = DefaultPath;

    public string Language { get; set; } = "";
    public int Theme { get; set; }
    public int Background { get; set; }
    public int RefreshSeconds { get; set; } = 60;
    public double Opacity { get; set; } = 1;
    public bool Topmost { get; set; } = true;
    public bool HideInsteadOfClose { get; set; }
    public double? Left { get; set; }
    public double? Top { get; set; }
    public double? MiniLeft { get; set; }
    public double? MiniTop { get; set; }
    public bool MiniSession { get; set; } = true;
    public bool MiniSessionReset { get; set; } = true;
    public bool MiniWeekly { get; set; } = true;
    public bool MiniScoped { get; set; }
    public bool MiniContext { get; set; }
    public bool MiniTokens { get; set; }
    public string SessionKey { get; set; } = "";
    public string ApiBaseUrl { get; set; } = "https://claude.ai";

    /// <summary>
    /// RefreshSeconds seen as a position in RefreshOptions; a value not listed there gives the
    /// first entry.
    /// </summary>
    [JsonIgnore]
    public int RefreshIndex => Math.Max(0, Array.IndexOf(RefreshOptions, RefreshSeconds));

    public static AppSettings Load(string path)
    {
        AppSettings? settings = null;
        try
        {
            if (File.Exists(path))
                settings = JsonSerializer.Deserialize<AppSettings>(File.ReadAllText(path));
        }
        catch
        {
            // 文件损坏就用默认值，下次保存时覆盖
        }
        // A missing file, a failed read, or a file holding only the JSON null all leave settings
        // null here.
        settings ??= new AppSettings();
        settings._path = path;
        return settings;
    }

    public void Save()
    {
        try
        {
            // The folder does not exist on a first run, and WriteAllText would fail without it.
            Directory.CreateDirectory(Path.GetDirectoryName(_path)!);
            File.WriteAllText(_path, JsonSerializer.Serialize(this, new JsonSerializerOptions { WriteIndented = true }));
        }
        catch
        {
            // 写入失败（磁盘满/无权限）不能让小部件崩溃
        }
    }

    /// <summary>
    /// Forgets the claude.ai session key; Claude Code's records are still read.
    /// </summary>
    public void ResetConnection()
    {
        SessionKey = "";
        Save();
    }
}
