using System.Text.Json;
using Xunit;

namespace ClaudeWidget.Tests;

public class PrivacyPolicyTests
{
    [Fact]
    public void ShippedPolicyHasWhatThePrivacyWindowReads()
    {
        using var doc = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "privacy.json")));
        var page = doc.RootElement.GetProperty("en");
        Assert.False(string.IsNullOrWhiteSpace(page.GetProperty("title").GetString()));
        Assert.False(string.IsNullOrWhiteSpace(page.GetProperty("date").GetString()));

        var blocks = page.GetProperty("blocks").EnumerateArray().ToList();
        Assert.Equal(["h2", "li", "p"], blocks.Select(b => b.GetProperty("tag").GetString()).Distinct().Order());
        Assert.All(blocks, b => Assert.False(string.IsNullOrWhiteSpace(b.GetProperty("text").GetString())));
        Assert.StartsWith("&copy;", blocks[^1].GetProperty("text").GetString());
    }
}
