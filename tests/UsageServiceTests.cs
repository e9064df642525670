using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using ClaudeWidget.Stubs;
using Xunit;

namespace ClaudeWidget.Tests;

public class UsageServiceTests : IDisposable
{
    private readonly DateTime _now = DateTime.UtcNow;
    private readonly string _claude = Directory.CreateTempSubdirectory("cw-claude").FullName;
    private HttpListener? _stub;

    public UsageServiceTests() => Environment.SetEnvironmentVariable("CLAUDE_CONFIG_DIR", _claude);

    public void Dispose()
    {
        _stub?.Close();
        Environment.SetEnvironmentVariable("CLAUDE_CONFIG_DIR", null);
    }

    private static string Line(DateTime time, string id, string model, int input, int creation, int read, int output) =>
        new JsonObject
        {
            ["type"] = "assistant",
            ["timestamp"] = time.ToString("o"),
            ["message"] = new JsonObject
            {
                ["id"] = id, ["model"] = model,
                ["usage"] = new JsonObject
                {
                    ["input_tokens"] = input, ["cache_creation_input_tokens"] = creation,
                    ["cache_read_input_tokens"] = read, ["output_tokens"] = output,
                },
            },
        }.ToJsonString();

    /// <summary>
    /// Records in two 5-hour windows, spread over two projects: the second window opened two hours
    /// ago and holds c (written twice, as Claude Code does per content block) and d.
    /// </summary>
    private void WriteRecords(string accountJson)
    {
        var one = Directory.CreateDirectory(Path.Combine(_claude, "projects", "one")).FullName;
        var two = Directory.CreateDirectory(Path.Combine(_claude, "projects", "two")).FullName;
        string c = Line(_now.AddHours(-2), "msg_c", "claude-opus-4", 1000, 200, 300, 400);
        File.WriteAllLines(Path.Combine(one, "a.jsonl"),
        [
            Line(_now.AddHours(-10), "msg_a", "claude-opus-4", 100, 0, 0, 50),
            """{"type":"user","timestamp":"2026-01-01T00:00:00Z","message":{"role":"user"}}""",
            c,
            c,
        ]);
        File.WriteAllLines(Path.Combine(two, "b.jsonl"),
        [
            Line(_now.AddHours(-1), "msg_d", "claude-sonnet-4", 10, 20, 30000, 5),
            Line(_now.AddHours(-9), "msg_b", "claude-opus-4", 7000, 0, 0, 700),
            """{"type":"assistant","timestamp":"2026-""",
        ]);
        File.WriteAllText(Path.Combine(_claude, ".credentials.json"),
            """{"claudeAiOauth":{"accessToken":"secret","subscriptionType":"max"}}""");
        File.WriteAllText(Path.Combine(_claude, ".claude.json"), accountJson);
    }

    [Fact]
    public async Task ClaudeCodeRecordsGiveTheLocalFigures()
    {
        WriteRecords("""{"oauthAccount":{"emailAddress":"ana@example.com","organizationName":"Ana's Org"}}""");

        var snap = await UsageService.LoadAsync(null, CancellationToken.None);

        Assert.Equal(UsageSource.Local, snap.Source);
        Assert.False(snap.HasLimits);
        Assert.Equal("claude-sonnet-4", snap.ModelName);
        Assert.Equal(30030, snap.ContextTokens);
        Assert.Equal(_now.AddHours(-1).ToLocalTime(), snap.SampledAt);
        Assert.Equal(_now.AddHours(3).ToLocalTime(), snap.SessionReset);
        Assert.Equal(1900 + 30035, snap.TokensUsed);
        Assert.Equal("Max", snap.PlanName);
        Assert.Equal(("ana@example.com", "Ana's Org"), (snap.AccountEmail, snap.OrganizationName));
        Assert.Null(snap.TokensTotalEstimate);
    }

    [Fact]
    public async Task ClosedWindowLeavesNoResetAndNoTokens()
    {
        var dir = Directory.CreateDirectory(Path.Combine(_claude, "projects", "old")).FullName;
        File.WriteAllLines(Path.Combine(dir, "s.jsonl"), [Line(_now.AddHours(-6), "msg_x", "claude-opus-4", 5, 0, 0, 5)]);

        var snap = await UsageService.LoadAsync(null, CancellationToken.None);

        Assert.Equal(UsageSource.Local, snap.Source);
        Assert.Null(snap.SessionReset);
        Assert.Equal(0, snap.TokensUsed);
        Assert.Equal(5, snap.ContextTokens);
    }

    [Fact]
    public async Task NoRecordsAndNoKeyGiveNoSource()
    {
        var snap = await UsageService.LoadAsync(null, CancellationToken.None);

        Assert.Equal(UsageSource.None, snap.Source);
        Assert.Equal("", snap.PlanName);
    }

    private string StartStub(JsonObject usage)
    {
        var account = Path.Combine(_claude, "account.json");
        WriteAccount(account, usage);
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        _stub = ClaudeAiStub.Start(port, account);
        AppSettings.Current.ApiBaseUrl = $"http://127.0.0.1:{port}/";
        return account;
    }

    private static void WriteAccount(string file, JsonObject usage) => File.WriteAllText(file, new JsonObject
    {
        ["sessionKey"] = "sk-good",
        ["organizations"] = new JsonArray(new JsonObject { ["uuid"] = "org-1", ["name"] = "Stub Org", ["usage"] = usage }),
    }.ToJsonString());

    private static JsonObject Limit(double pct, DateTime? reset) =>
        new() { ["utilization"] = pct, ["resets_at"] = reset?.ToString("o") };

    [Fact]
    public async Task SessionKeyBringsTheOfficialLimitsAndEstimates()
    {
        WriteRecords("""{"oauthAccount":{"emailAddress":"ana@example.com"}}""");
        var fiveHour = _now.AddMinutes(90);
        var week = _now.AddDays(3);
        var account = StartStub(new JsonObject
        {
            ["five_hour"] = Limit(25, fiveHour),
            ["seven_day"] = Limit(40, week),
            ["seven_day_opus"] = null,
            ["seven_day_sonnet"] = Limit(10, null),
        });

        var snap = await UsageService.LoadAsync("sk-good", CancellationToken.None);

        Assert.Equal(UsageSource.Api, snap.Source);
        Assert.True(snap.HasLimits);
        Assert.Equal((25.0, fiveHour.ToLocalTime()), (snap.SessionPct, snap.SessionReset));
        Assert.Equal((40.0, week.ToLocalTime()), (snap.WeeklyPct, snap.WeeklyReset));
        Assert.Equal(("Sonnet", 10.0, (DateTime?)null), (snap.ScopedLabel, snap.ScopedPct, snap.ScopedReset));
        Assert.Equal("Stub Org", snap.OrganizationName);
        Assert.Equal(("claude-sonnet-4", "Max", 31935L), (snap.ModelName, snap.PlanName, snap.TokensUsed));
        Assert.Equal(127740, snap.TokensTotalEstimate);
        Assert.Equal(127740 - 31935, snap.TokensLeftEstimate);

        // Opus comes first when both are given; past 100 % nothing is left.
        WriteAccount(account, new JsonObject
        {
            ["five_hour"] = Limit(200, fiveHour),
            ["seven_day"] = Limit(40, week),
            ["seven_day_opus"] = Limit(70, week),
            ["seven_day_sonnet"] = Limit(10, week),
        });
        snap = await UsageService.LoadAsync("sk-good", CancellationToken.None);
        Assert.Equal(("Opus", 70.0), (snap.ScopedLabel, snap.ScopedPct));
        Assert.Equal(31935 / 2, snap.TokensTotalEstimate);
        Assert.Equal(0, snap.TokensLeftEstimate);
    }

    [Fact]
    public async Task RefusedKeyThrows()
    {
        StartStub(new JsonObject { ["five_hour"] = Limit(25, null), ["seven_day"] = Limit(40, null) });

        await Assert.ThrowsAsync<HttpRequestException>(() => UsageService.LoadAsync("sk-wrong", CancellationToken.None));
    }
}
