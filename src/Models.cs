/*
 * Declares a display version string and enums for usage source and theme.
 */
namespace ClaudeWidget;

public static class AppVersion
{
    public const string Display = "1.026.12";
}

public enum UsageSource { None, Local, Api }

public enum ThemeId
{
    Default,
    Code44
}
