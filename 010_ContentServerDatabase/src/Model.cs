/*
 * Declares Entity Framework Core entity classes for players, antag weights, profiles and their
 * skill rows, polls, poll-seen markers and achievement progress. PollSeen and AchievementProgress
 * each tie a row to a Player through PlayerUserId, and PollSeen also ties it to a Poll through
 * PollId. Indexes on those columns speed lookups by poll, player or achievement id.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using NpgsqlTypes;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Net.Sockets;
using Content.Shared.Database;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Content.Server.Database
{
    #region Players

    public sealed class Player
    {
        /// <summary>
        /// UserId is the primary key that PlayerUserId in PollSeen and AchievementProgress points
        /// to.
        /// </summary>
        [Key]
        public Guid UserId { get; set; }

        /// <summary>
        /// Nullable, so a player row can hold no YautjaRank value at all.
        /// </summary>
        public int? YautjaRank { get; set; }
    }

    [Table("antag_weights")]
    public sealed class AntagWeight
    {
        public int Id { get; set; }

        public int ZenvazoCoinsBalance { get; set; }
    }
    #endregion

    #region Profiles

    public sealed class Profile
    {
        public int Id { get; set; }

        public bool Synthetic { get; set; }

        public string? Platoon { get; set; }

        public string? TtsVoice { get; set; }
    }

    public sealed class ProfileBasicSkill
    {
        public int Id { get; set; }
    }

    public sealed class ProfileEasySkill
    {
        public int Id { get; set; }
    }
    #endregion

    #region Polls

    public sealed class Poll
    {
        public int Id { get; set; }
    }

    /// <summary>
    /// Marks that a poll has been seen by a player.
    /// </summary>
    [Table("poll_seen")]
    [Index(nameof(PollId))]
    [Index(nameof(PlayerUserId))]
    public sealed class PollSeen
    {
        [Key]
        public int Id { get; set; }

        /// <summary>
        /// By EF Core naming convention, PollId becomes the foreign key for the Poll navigation
        /// below.
        /// </summary>
        [Required]
        public int PollId { get; set; }

        /// <summary>
        /// The default! initializer only silences nullable warnings; the value stays null until EF
        /// Core loads the related Poll.
        /// </summary>
        public Poll Poll { get; set; } = default!;

        [Required]
        [ForeignKey(nameof(Player))]
        public Guid PlayerUserId { get; set; }

        public Player Player { get; set; } = default!;

        [Required]
        public DateTime SeenAt { get; set; }
    }
    #endregion

    #region Achievements

    [Table("achievement_progress")]
    [Index(nameof(AchievementId))]
    public sealed class AchievementProgress
    {
        [Key]
        public int Id { get; set; }

        [Required]
        [ForeignKey(nameof(Player))]
        public Guid PlayerUserId { get; set; }

        public Player Player { get; set; } = default!;

        [Required]
        [StringLength(128)]
        public string AchievementId { get; set; } = null!;

        /// <summary>
        /// Progress is a plain int, so it starts at zero when a new row is created.
        /// </summary>
        public int Progress { get; set; }

        /// <summary>
        /// When the achievement was unlocked by this player. Null if not yet unlocked.
        /// </summary>
        public DateTime? UnlockedAt { get; set; }
    }
    #endregion
}
