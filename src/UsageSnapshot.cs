/*
 * Plain mutable holder for one usage sample; every stored field is set by whoever builds it. Two
 * computed properties, ContextPct and SessionExpired, derive their values from the stored fields
 * each time they are read.
 */
using System;

namespace ClaudeWidget;

// 一次额度采样的统一结果：不管来自本地日志还是官方 API，都归一到这个结构
public sealed class UsageSnapshot
{
    public UsageSource Source { get; set; }

    // 带限额的字段是否可信：日志源没有官方限额数据，仅作参考
    public bool HasLimits { get; set; }

    public double SessionPct { get; set; }
    public DateTime? SessionReset { get; set; }

    public double WeeklyPct { get; set; }
    public DateTime? WeeklyReset { get; set; }

    // 当前套餐周限额标签："" 无周限额 / Sonnet / Opus / Design —— 随账号动态变化
    public string ScopedLabel { get; set; } = "";
    public double ScopedPct { get; set; }
    public DateTime? ScopedReset { get; set; }

    public string PlanName { get; set; } = "";

    public string AccountEmail { get; set; } = "";
    public string OrganizationName { get; set; } = "";

    // 上下文当前占用的 token 数（最近一条消息的输入侧）
    public long ContextTokens { get; set; }
    public long ContextMax { get; set; } = 200_000;
    /// <summary>
    /// Example: 150,000 of 200,000 tokens gives 75; 250,000 is capped at 100; a ContextMax of zero
    /// or less yields 0 instead of dividing by it.
    /// </summary>
    public double ContextPct => ContextMax <= 0 ? 0 : Math.Min(100, ContextTokens * 100.0 / ContextMax);

    // 历史累计 token（用于"已用 / 总量估算"）
    public long TokensUsed { get; set; }
    public long? TokensTotalEstimate { get; set; }
    public long? TokensLeftEstimate { get; set; }

    public string ModelName { get; set; } = "";
    /// <summary>
    /// Defaults to the local time at which the object was created.
    /// </summary>
    public DateTime UpdatedAt { get; set; } = DateTime.Now;
    public DateTime? SampledAt { get; set; }

    /// <summary>
    /// Re-evaluated against the local clock on every read, and false when no reset time is known.
    /// </summary>
    public bool SessionExpired => SessionReset.HasValue && SessionReset.Value <= DateTime.Now;
}
