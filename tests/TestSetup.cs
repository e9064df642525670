using System.Runtime.CompilerServices;
using Xunit;

// L.Current, the culture and CLAUDE_CONFIG_DIR are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ClaudeWidget.Tests;

internal static class TestSetup
{
    /// <summary>
    /// Points the application-data folder at a temporary one before AppSettings.Current loads,
    /// so no test reads or writes the real settings.json.
    /// </summary>
    [ModuleInitializer]
    internal static void IsolateSettings() =>
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateTempSubdirectory("cw-config").FullName);
}
