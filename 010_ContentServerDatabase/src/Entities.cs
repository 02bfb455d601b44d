using System.Collections.Immutable;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json;

namespace Content.Server.Database
{
// THIS FILE CONTAINS SERVER-SIDE-OR-ENTITY-ONLY STUFF (I.E. EVERYTHING THAT ISN'T A 'MODEL' CLASS)

#pragma warning disable CA1707
#pragma warning disable CS1591 // disables warning that tells you to document things.
#region Models

public class BiStat
{
    /// <summary>
    /// Id follows the EF Core key convention, so it is the primary key and PostgreSQL generates it
    /// on insert.
    /// </summary>
    public int Id { get; set; }

    /// <summary>
    /// The 128 limit comes from MaxLength and becomes the column length under EF Core, so longer
    /// mode names fail on save rather than being cut short.
    /// </summary>
    [MaxLength(128)]
    public string GameMode { get; set; } = null!;
    /// <summary>
    /// The enum is stored as its underlying integer unless configured otherwise, so renumbering its
    /// members changes the meaning of rows already saved.
    /// </summary>
    public BiStatWinner Winner { get; set; }
    /// <summary>
    /// Npgsql maps DateTime to timestamp with time zone by default, which accepts only values of
    /// Kind Utc when saving.
    /// </summary>
    public DateTime Date { get; set; }
}

/// <summary>
/// 自动投票地图配置表
/// </summary>
[Table("auto_map_vote_config")]
public sealed class AutoMapVoteConfig
{
    /// <summary>
    /// 服务器唯一标识（主键）
    /// </summary>
    [Key]
    [MaxLength(128)]
    public string ServerId { get; set; } = null!;

    /// <summary>
    /// 是否启用自动地图投票
    /// </summary>
    public bool Enabled { get; set; }

    /// <summary>
    /// 小型地图最大人数
    /// </summary>
    public int SmallMaxPlayers { get; set; }

    /// <summary>
    /// 中型地图最大人数
    /// </summary>
    public int MediumMaxPlayers { get; set; }

    /// <summary>
    /// 大型地图最大人数
    /// </summary>
    public int LargeMaxPlayers { get; set; }

    /// <summary>
    /// 小型地图池（逗号分隔）
    /// </summary>
    public string SmallMaps { get; set; } = string.Empty;

    /// <summary>
    /// 中型地图池（逗号分隔）
    /// </summary>
    public string MediumMaps { get; set; } = string.Empty;

    /// <summary>
    /// 大型地图池（逗号分隔）
    /// </summary>
    public string LargeMaps { get; set; } = string.Empty;

    /// <summary>
    /// 黑名单地图（逗号分隔）
    /// </summary>
    public string BlacklistMaps { get; set; } = string.Empty;

    /// <summary>
    /// 小型已玩过地图记录（逗号分隔）
    /// </summary>
    public string SmallPlayedMaps { get; set; } = string.Empty;

    /// <summary>
    /// 中型已玩过地图记录（逗号分隔）
    /// </summary>
    public string MediumPlayedMaps { get; set; } = string.Empty;

    /// <summary>
    /// 大型已玩过地图记录（逗号分隔）
    /// </summary>
    public string LargePlayedMaps { get; set; } = string.Empty;

    /// <summary>
    /// 小型地图待结算投票队列（逗号分隔）
    /// </summary>
    public string SmallPoolQueueMaps { get; set; } = string.Empty;

    /// <summary>
    /// 中型地图待结算投票队列（逗号分隔）
    /// </summary>
    public string MediumPoolQueueMaps { get; set; } = string.Empty;

    /// <summary>
    /// 大型地图待结算投票队列（逗号分隔）
    /// </summary>
    public string LargePoolQueueMaps { get; set; } = string.Empty;

    /// <summary>
    /// 投票持续时间（秒）
    /// </summary>
    public int VoteDurationSeconds { get; set; }
}

/// <summary>
/// 游戏预设模式投票配置表
/// </summary>
[Table("game_preset_config")]
public sealed class GamePresetConfigEntity
{
    /// <summary>
    /// 服务器唯一标识（主键）
    /// </summary>
    [Key]
    [MaxLength(128)]
    public string ServerId { get; set; } = null!;

    /// <summary>
    /// 是否启用游戏模式投票系统
    /// </summary>
    public bool Enabled { get; set; }

    /// <summary>
    /// 单次投票最大规则数量
    /// </summary>
    public int MaxRdmRow { get; set; }

    /// <summary>
    /// 投票时长（秒）
    /// </summary>
    public int VoteDurationSeconds { get; set; }

    /// <summary>
    /// 当前轮转预设索引
    /// </summary>
    public int CurrentPresetIndex { get; set; }

    /// <summary>
    /// 投票期间是否屏蔽全局OOC聊天
    /// </summary>
    public bool DisableOocDuringVote { get; set; }

    /// <summary>
    /// 禁止连续两次投票相同当前模式
    /// </summary>
    public bool PreventRepeatMode { get; set; }

    /// <summary>
    /// 按玩家数量校验自动开局能力
    /// </summary>
    public bool CheckPlayerLimit { get; set; }

    /// <summary>
    /// 是否开启低人数预设专属池功能
    /// </summary>
    public bool EnableLowPlayerPreset { get; set; }

    /// <summary>
    /// 低人数最大人数阈值
    /// </summary>
    public int LowPlayerThreshold { get; set; }

    /// <summary>
    /// 指定低人数预设ID
    /// </summary>
    public string? LowPlayerPresetId { get; set; }

    /// <summary>
    /// 当前启用的预设ID列表（JSON序列化）
    /// </summary>
    public string ActivePresetIdsJson { get; set; } = string.Empty;

    /// <summary>
    /// 完整自定义预设列表（JSON序列化）
    /// </summary>
    public string CustomPresetsJson { get; set; } = string.Empty;

    /// <summary>
    /// 投票白名单游戏模式ID列表（JSON序列化）
    /// </summary>
    public string WhitelistModesJson { get; set; } = string.Empty;
}

/// <summary>
/// Tracks migrations of user IDs due to login changes.
/// </summary>
public sealed class UserIdLoginMigration
{
    /// <summary>
    /// The type declares no key attribute and has no Id property, so the key must be set elsewhere
    /// in the model for EF Core to accept this entity.
    /// </summary>
    public Guid OldUserId { get; set; }

    /// <summary>
    /// Nothing shown stops NewUserId from equalling OldUserId or stops one old ID from being moved
    /// more than once.
    /// </summary>
    public Guid NewUserId { get; set; }

    /// <summary>
    /// Like the round date, this value must be of Kind Utc for Npgsql to store it in a timestamp
    /// with time zone column.
    /// </summary>
    public DateTime ProcessedAt { get; set; }
}
#endregion
}
