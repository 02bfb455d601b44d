#pragma warning disable 1591

using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Content.Server.Database;

#nullable disable

namespace Content.Server.Database.Migrations.Sqlite
{
    [DbContext(typeof(SqliteServerDbContext))]
    partial class SqliteServerDbContextModelSnapshot : ModelSnapshot
    {
        protected override void BuildModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder.HasAnnotation("ProductVersion", "10.0.15");

            modelBuilder.Entity("Content.Server.Database.AchievementProgress", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasColumnName("id");

                    b.Property<string>("AchievementId")
                        .IsRequired()
                        .HasMaxLength(128)
                        .HasColumnType("TEXT")
                        .HasColumnName("achievement_id");

                    b.Property<Guid>("PlayerUserId")
                        .HasColumnType("TEXT")
                        .HasColumnName("player_user_id");

                    b.Property<int>("Progress")
                        .HasColumnType("INTEGER")
                        .HasColumnName("progress");

                    b.Property<DateTime?>("UnlockedAt")
                        .HasColumnType("TEXT")
                        .HasColumnName("unlocked_at");

                    b.HasKey("Id");

                    b.HasIndex("AchievementId");

                    b.HasIndex("PlayerUserId");

                    b.ToTable("achievement_progress");
                });

            modelBuilder.Entity("Content.Server.Database.AntagWeight", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasColumnName("id");

                    b.Property<int>("ZenvazoCoinsBalance")
                        .HasColumnType("INTEGER")
                        .HasColumnName("zenvazo_coins_balance");

                    b.HasKey("Id");

                    b.ToTable("antag_weights");
                });

            modelBuilder.Entity("Content.Server.Database.AutoMapVoteConfig", b =>
                {
                    b.Property<string>("ServerId")
                        .HasMaxLength(128)
                        .HasColumnType("TEXT")
                        .HasColumnName("server_id");

                    b.Property<string>("BlacklistMaps")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("blacklist_maps");

                    b.Property<bool>("Enabled")
                        .HasColumnType("INTEGER")
                        .HasColumnName("enabled");

                    b.Property<string>("LargeMaps")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("large_maps");

                    b.Property<int>("LargeMaxPlayers")
                        .HasColumnType("INTEGER")
                        .HasColumnName("large_max_players");

                    b.Property<string>("LargePlayedMaps")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("large_played_maps");

                    b.Property<string>("LargePoolQueueMaps")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("large_pool_queue_maps");

                    b.Property<string>("MediumMaps")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("medium_maps");

                    b.Property<int>("MediumMaxPlayers")
                        .HasColumnType("INTEGER")
                        .HasColumnName("medium_max_players");

                    b.Property<string>("MediumPlayedMaps")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("medium_played_maps");

                    b.Property<string>("MediumPoolQueueMaps")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("medium_pool_queue_maps");

                    b.Property<string>("SmallMaps")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("small_maps");

                    b.Property<int>("SmallMaxPlayers")
                        .HasColumnType("INTEGER")
                        .HasColumnName("small_max_players");

                    b.Property<string>("SmallPlayedMaps")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("small_played_maps");

                    b.Property<string>("SmallPoolQueueMaps")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("small_pool_queue_maps");

                    b.Property<int>("VoteDurationSeconds")
                        .HasColumnType("INTEGER")
                        .HasColumnName("vote_duration_seconds");

                    b.HasKey("ServerId");

                    b.ToTable("auto_map_vote_config");
                });

            modelBuilder.Entity("Content.Server.Database.BiStat", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasColumnName("id");

                    b.Property<DateTime>("Date")
                        .HasColumnType("TEXT")
                        .HasColumnName("date");

                    b.Property<string>("GameMode")
                        .IsRequired()
                        .HasMaxLength(128)
                        .HasColumnType("TEXT")
                        .HasColumnName("game_mode");

                    b.Property<byte>("Winner")
                        .HasColumnType("INTEGER")
                        .HasColumnName("winner");

                    b.HasKey("Id");

                    b.ToTable("bi_stat");
                });

            modelBuilder.Entity("Content.Server.Database.GamePresetConfigEntity", b =>
                {
                    b.Property<string>("ServerId")
                        .HasMaxLength(128)
                        .HasColumnType("TEXT")
                        .HasColumnName("server_id");

                    b.Property<string>("ActivePresetIdsJson")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("active_preset_ids_json");

                    b.Property<bool>("CheckPlayerLimit")
                        .HasColumnType("INTEGER")
                        .HasColumnName("check_player_limit");

                    b.Property<int>("CurrentPresetIndex")
                        .HasColumnType("INTEGER")
                        .HasColumnName("current_preset_index");

                    b.Property<string>("CustomPresetsJson")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("custom_presets_json");

                    b.Property<bool>("DisableOocDuringVote")
                        .HasColumnType("INTEGER")
                        .HasColumnName("disable_ooc_during_vote");

                    b.Property<bool>("EnableLowPlayerPreset")
                        .HasColumnType("INTEGER")
                        .HasColumnName("enable_low_player_preset");

                    b.Property<bool>("Enabled")
                        .HasColumnType("INTEGER")
                        .HasColumnName("enabled");

                    b.Property<string>("LowPlayerPresetId")
                        .HasColumnType("TEXT")
                        .HasColumnName("low_player_preset_id");

                    b.Property<int>("LowPlayerThreshold")
                        .HasColumnType("INTEGER")
                        .HasColumnName("low_player_threshold");

                    b.Property<int>("MaxRdmRow")
                        .HasColumnType("INTEGER")
                        .HasColumnName("max_rdm_row");

                    b.Property<bool>("PreventRepeatMode")
                        .HasColumnType("INTEGER")
                        .HasColumnName("prevent_repeat_mode");

                    b.Property<int>("VoteDurationSeconds")
                        .HasColumnType("INTEGER")
                        .HasColumnName("vote_duration_seconds");

                    b.Property<string>("WhitelistModesJson")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("whitelist_modes_json");

                    b.HasKey("ServerId");

                    b.ToTable("game_preset_config");
                });

            modelBuilder.Entity("Content.Server.Database.Player", b =>
                {
                    b.Property<Guid>("UserId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("user_id");

                    b.Property<int?>("YautjaRank")
                        .HasColumnType("INTEGER")
                        .HasColumnName("yautja_rank");

                    b.HasKey("UserId");

                    b.ToTable("player");
                });

            modelBuilder.Entity("Content.Server.Database.Poll", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasColumnName("id");

                    b.HasKey("Id");

                    b.ToTable("poll");
                });

            modelBuilder.Entity("Content.Server.Database.PollSeen", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasColumnName("id");

                    b.Property<Guid>("PlayerUserId")
                        .HasColumnType("TEXT")
                        .HasColumnName("player_user_id");

                    b.Property<int>("PollId")
                        .HasColumnType("INTEGER")
                        .HasColumnName("poll_id");

                    b.Property<DateTime>("SeenAt")
                        .HasColumnType("TEXT")
                        .HasColumnName("seen_at");

                    b.HasKey("Id");

                    b.HasIndex("PlayerUserId");

                    b.HasIndex("PollId");

                    b.ToTable("poll_seen");
                });

            modelBuilder.Entity("Content.Server.Database.Profile", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasColumnName("id");

                    b.Property<string>("Platoon")
                        .HasColumnType("TEXT")
                        .HasColumnName("platoon");

                    b.Property<bool>("Synthetic")
                        .HasColumnType("INTEGER")
                        .HasColumnName("synthetic");

                    b.Property<string>("TtsVoice")
                        .HasColumnType("TEXT")
                        .HasColumnName("tts_voice");

                    b.HasKey("Id");

                    b.ToTable("profile");
                });

            modelBuilder.Entity("Content.Server.Database.ProfileBasicSkill", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasColumnName("id");

                    b.Property<int?>("ProfileRoleBackgroundId")
                        .HasColumnType("INTEGER")
                        .HasColumnName("profile_role_background_id");

                    b.HasKey("Id");

                    b.HasIndex("ProfileRoleBackgroundId");

                    b.ToTable("profile_basic_skill");
                });

            modelBuilder.Entity("Content.Server.Database.ProfileEasySkill", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasColumnName("id");

                    b.Property<int?>("ProfileRoleBackgroundId")
                        .HasColumnType("INTEGER")
                        .HasColumnName("profile_role_background_id");

                    b.HasKey("Id");

                    b.HasIndex("ProfileRoleBackgroundId");

                    b.ToTable("profile_easy_skill");
                });

            modelBuilder.Entity("Content.Server.Database.ProfileRoleBackground", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasColumnName("id");

                    b.Property<int>("ProfileId")
                        .HasColumnType("INTEGER")
                        .HasColumnName("profile_id");

                    b.Property<string>("RoleName")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("role_name");

                    b.Property<string>("SelectedAdultBackground")
                        .HasColumnType("TEXT")
                        .HasColumnName("selected_adult_background");

                    b.Property<string>("SelectedBabyBackground")
                        .HasColumnType("TEXT")
                        .HasColumnName("selected_baby_background");

                    b.Property<string>("SelectedGeneralBackground")
                        .HasColumnType("TEXT")
                        .HasColumnName("selected_general_background");

                    b.Property<int>("SkillpointCredit")
                        .HasColumnType("INTEGER")
                        .HasColumnName("skillpoint_credit");

                    b.HasKey("Id");

                    b.HasIndex("ProfileId");

                    b.ToTable("profile_role_background");
                });

            modelBuilder.Entity("Content.Server.Database.UserIdLoginMigration", b =>
                {
                    b.Property<Guid>("OldUserId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("old_user_id");

                    b.Property<Guid>("NewUserId")
                        .HasColumnType("TEXT")
                        .HasColumnName("new_user_id");

                    b.Property<DateTime>("ProcessedAt")
                        .HasColumnType("TEXT")
                        .HasColumnName("processed_at");

                    b.HasKey("OldUserId");

                    b.ToTable("user_id_login_migration");
                });

            modelBuilder.Entity("Content.Server.Database.ZenvazoApproval", b =>
                {
                    b.Property<Guid>("AwardId")
                        .HasColumnType("TEXT")
                        .HasColumnName("award_id");

                    b.Property<Guid>("Approver")
                        .HasColumnType("TEXT")
                        .HasColumnName("approver");

                    b.Property<long>("At")
                        .HasColumnType("INTEGER")
                        .HasColumnName("at");

                    b.Property<bool>("Senior")
                        .HasColumnType("INTEGER")
                        .HasColumnName("senior");

                    b.HasKey("AwardId", "Approver");

                    b.ToTable("alnevia_zenvazo_approval", (string)null);
                });

            modelBuilder.Entity("Content.Server.Database.ZenvazoAudit", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<string>("Action")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("action");

                    b.Property<Guid>("Actor")
                        .HasColumnType("TEXT")
                        .HasColumnName("actor");

                    b.Property<long>("At")
                        .HasColumnType("INTEGER")
                        .HasColumnName("at");

                    b.Property<string>("Detail")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("detail");

                    b.Property<Guid>("Operation")
                        .HasColumnType("TEXT")
                        .HasColumnName("operation");

                    b.Property<Guid>("Target")
                        .HasColumnType("TEXT")
                        .HasColumnName("target");

                    b.HasKey("Id");

                    b.HasIndex("Target", "At");

                    b.ToTable("alnevia_zenvazo_audit", (string)null);
                });

            modelBuilder.Entity("Content.Server.Database.ZenvazoAward", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<int>("Amount")
                        .HasColumnType("INTEGER")
                        .HasColumnName("amount");

                    b.Property<long>("At")
                        .HasColumnType("INTEGER")
                        .HasColumnName("at");

                    b.Property<string>("Category")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("category");

                    b.Property<bool>("Exceptional")
                        .HasColumnType("INTEGER")
                        .HasColumnName("exceptional");

                    b.Property<Guid>("Initiator")
                        .HasColumnType("TEXT")
                        .HasColumnName("initiator");

                    b.Property<long>("PaidAt")
                        .HasColumnType("INTEGER")
                        .HasColumnName("paid_at");

                    b.Property<string>("Reason")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("reason");

                    b.Property<Guid>("Recipient")
                        .HasColumnType("TEXT")
                        .HasColumnName("recipient");

                    b.Property<string>("Status")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("status");

                    b.HasKey("Id");

                    b.HasIndex("Recipient", "PaidAt");

                    b.ToTable("alnevia_zenvazo_award", null, t =>
                        {
                            t.HasCheckConstraint("ck_zenvazo_award", "amount > 0");
                        });
                });

            modelBuilder.Entity("Content.Server.Database.ZenvazoDiscordRole", b =>
                {
                    b.Property<Guid>("UserId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("user_id");

                    b.Property<string>("Color")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("color");

                    b.Property<Guid>("Delivery")
                        .HasColumnType("TEXT")
                        .HasColumnName("delivery");

                    b.Property<string>("DiscordId")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("discord_id");

                    b.Property<string>("Lease")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("lease");

                    b.Property<long>("LeaseUntil")
                        .HasColumnType("INTEGER")
                        .HasColumnName("lease_until");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("name");

                    b.Property<string>("PreviousColor")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("previous_color");

                    b.Property<string>("PreviousName")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("previous_name");

                    b.Property<Guid>("PurchaseId")
                        .HasColumnType("TEXT")
                        .HasColumnName("purchase_id");

                    b.Property<string>("RoleId")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("role_id");

                    b.Property<string>("Status")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("status");

                    b.HasKey("UserId");

                    b.HasIndex("PurchaseId");

                    b.HasIndex("Status", "LeaseUntil");

                    b.ToTable("alnevia_zenvazo_discord_role", (string)null);
                });

            modelBuilder.Entity("Content.Server.Database.ZenvazoLedger", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<Guid>("Actor")
                        .HasColumnType("TEXT")
                        .HasColumnName("actor");

                    b.Property<long>("At")
                        .HasColumnType("INTEGER")
                        .HasColumnName("at");

                    b.Property<long>("Balance")
                        .HasColumnType("INTEGER")
                        .HasColumnName("balance");

                    b.Property<long>("Delta")
                        .HasColumnType("INTEGER")
                        .HasColumnName("delta");

                    b.Property<string>("Reason")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("reason");

                    b.Property<Guid>("UserId")
                        .HasColumnType("TEXT")
                        .HasColumnName("user_id");

                    b.HasKey("Id");

                    b.HasIndex("UserId", "At");

                    b.ToTable("alnevia_zenvazo_ledger", (string)null);
                });

            modelBuilder.Entity("Content.Server.Database.ZenvazoLock", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasColumnName("id");

                    b.Property<long>("Revision")
                        .HasColumnType("INTEGER")
                        .HasColumnName("revision");

                    b.HasKey("Id");

                    b.ToTable("alnevia_zenvazo_lock", (string)null);

                    b.HasData(
                        new
                        {
                            Id = 1,
                            Revision = 0L
                        });
                });

            modelBuilder.Entity("Content.Server.Database.ZenvazoOperation", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<Guid>("Actor")
                        .HasColumnType("TEXT")
                        .HasColumnName("actor");

                    b.Property<long>("At")
                        .HasColumnType("INTEGER")
                        .HasColumnName("at");

                    b.Property<string>("Fingerprint")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("fingerprint");

                    b.Property<string>("Result")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("result");

                    b.HasKey("Id");

                    b.ToTable("alnevia_zenvazo_operation", (string)null);
                });

            modelBuilder.Entity("Content.Server.Database.ZenvazoProduct", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<bool>("Enabled")
                        .HasColumnType("INTEGER")
                        .HasColumnName("enabled");

                    b.Property<int>("Price")
                        .HasColumnType("INTEGER")
                        .HasColumnName("price");

                    b.HasKey("Id");

                    b.ToTable("alnevia_zenvazo_product", null, t =>
                        {
                            t.HasCheckConstraint("ck_zenvazo_price", "price > 0");
                        });

                    b.HasData(
                        new
                        {
                            Id = "priority3",
                            Enabled = true,
                            Price = 60
                        },
                        new
                        {
                            Id = "priority5",
                            Enabled = true,
                            Price = 150
                        },
                        new
                        {
                            Id = "pack3",
                            Enabled = true,
                            Price = 165
                        },
                        new
                        {
                            Id = "pack5",
                            Enabled = true,
                            Price = 420
                        },
                        new
                        {
                            Id = "flex3",
                            Enabled = true,
                            Price = 100
                        },
                        new
                        {
                            Id = "flex5",
                            Enabled = true,
                            Price = 190
                        },
                        new
                        {
                            Id = "mode",
                            Enabled = true,
                            Price = 350
                        },
                        new
                        {
                            Id = "map",
                            Enabled = true,
                            Price = 250
                        },
                        new
                        {
                            Id = "govfor",
                            Enabled = true,
                            Price = 200
                        },
                        new
                        {
                            Id = "opfor",
                            Enabled = true,
                            Price = 200
                        },
                        new
                        {
                            Id = "full",
                            Enabled = true,
                            Price = 800
                        },
                        new
                        {
                            Id = "voice",
                            Enabled = true,
                            Price = 600
                        },
                        new
                        {
                            Id = "discord",
                            Enabled = true,
                            Price = 300
                        },
                        new
                        {
                            Id = "rename",
                            Enabled = true,
                            Price = 50
                        });
                });

            modelBuilder.Entity("Content.Server.Database.ZenvazoPurchase", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<long>("At")
                        .HasColumnType("INTEGER")
                        .HasColumnName("at");

                    b.Property<int>("Price")
                        .HasColumnType("INTEGER")
                        .HasColumnName("price");

                    b.Property<string>("ProductId")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("product_id");

                    b.Property<Guid>("UserId")
                        .HasColumnType("TEXT")
                        .HasColumnName("user_id");

                    b.HasKey("Id");

                    b.HasIndex("ProductId");

                    b.HasIndex("UserId", "At");

                    b.ToTable("alnevia_zenvazo_purchase", (string)null);
                });

            modelBuilder.Entity("Content.Server.Database.ZenvazoRoundRequest", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<long>("At")
                        .HasColumnType("INTEGER")
                        .HasColumnName("at");

                    b.Property<long>("CompletedAt")
                        .HasColumnType("INTEGER")
                        .HasColumnName("completed_at");

                    b.Property<string>("Parameters")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("parameters");

                    b.Property<int>("Price")
                        .HasColumnType("INTEGER")
                        .HasColumnName("price");

                    b.Property<string>("ProductId")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("product_id");

                    b.Property<string>("Status")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("status");

                    b.Property<Guid>("UserId")
                        .HasColumnType("TEXT")
                        .HasColumnName("user_id");

                    b.HasKey("Id");

                    b.HasIndex("Status", "At");

                    b.ToTable("alnevia_zenvazo_round_request", (string)null);
                });

            modelBuilder.Entity("Content.Server.Database.ZenvazoToken", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<long>("Expires")
                        .HasColumnType("INTEGER")
                        .HasColumnName("expires");

                    b.Property<bool>("Flexible")
                        .HasColumnType("INTEGER")
                        .HasColumnName("flexible");

                    b.Property<string>("Jobs")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("jobs");

                    b.Property<int>("Multiplier")
                        .HasColumnType("INTEGER")
                        .HasColumnName("multiplier");

                    b.Property<Guid>("PurchaseId")
                        .HasColumnType("TEXT")
                        .HasColumnName("purchase_id");

                    b.Property<Guid>("Reservation")
                        .HasColumnType("TEXT")
                        .HasColumnName("reservation");

                    b.Property<string>("Server")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("server");

                    b.Property<string>("Status")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("status");

                    b.Property<Guid>("UserId")
                        .HasColumnType("TEXT")
                        .HasColumnName("user_id");

                    b.HasKey("Id");

                    b.HasIndex("PurchaseId");

                    b.HasIndex("UserId", "Status");

                    b.ToTable("alnevia_zenvazo_token", (string)null);
                });

            modelBuilder.Entity("Content.Server.Database.ZenvazoTokenUse", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<long>("At")
                        .HasColumnType("INTEGER")
                        .HasColumnName("at");

                    b.Property<bool>("Command")
                        .HasColumnType("INTEGER")
                        .HasColumnName("command");

                    b.Property<string>("Job")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("job");

                    b.Property<int>("Multiplier")
                        .HasColumnType("INTEGER")
                        .HasColumnName("multiplier");

                    b.Property<string>("Round")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("round");

                    b.Property<string>("Server")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("server");

                    b.Property<string>("Status")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("status");

                    b.Property<Guid>("TokenId")
                        .HasColumnType("TEXT")
                        .HasColumnName("token_id");

                    b.Property<Guid>("UserId")
                        .HasColumnType("TEXT")
                        .HasColumnName("user_id");

                    b.HasKey("Id");

                    b.HasIndex("TokenId");

                    b.HasIndex("UserId", "At");

                    b.ToTable("alnevia_zenvazo_token_use", (string)null);
                });

            modelBuilder.Entity("Content.Server.Database.ZenvazoVoice", b =>
                {
                    b.Property<Guid>("UserId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("user_id");

                    b.Property<string>("Consent")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("consent");

                    b.Property<Guid>("PurchaseId")
                        .HasColumnType("TEXT")
                        .HasColumnName("purchase_id");

                    b.Property<string>("Speaker")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("speaker");

                    b.Property<string>("Status")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("status");

                    b.HasKey("UserId");

                    b.HasIndex("PurchaseId");

                    b.HasIndex("Speaker")
                        .IsUnique();

                    b.ToTable("alnevia_zenvazo_voice", (string)null);
                });

            modelBuilder.Entity("Content.Server.Database.ZenvazoVoiceClaim", b =>
                {
                    b.Property<string>("Speaker")
                        .HasColumnType("TEXT")
                        .HasColumnName("speaker");

                    b.Property<Guid>("UserId")
                        .HasColumnType("TEXT")
                        .HasColumnName("user_id");

                    b.HasKey("Speaker");

                    b.ToTable("alnevia_zenvazo_voice_claim", (string)null);
                });

            modelBuilder.Entity("Content.Server.Database.ZenvazoWallet", b =>
                {
                    b.Property<Guid>("UserId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("user_id");

                    b.Property<long>("Balance")
                        .HasColumnType("INTEGER")
                        .HasColumnName("balance");

                    b.Property<long>("Earned")
                        .HasColumnType("INTEGER")
                        .HasColumnName("earned");

                    b.HasKey("UserId");

                    b.ToTable("alnevia_zenvazo_wallet", null, t =>
                        {
                            t.HasCheckConstraint("ck_zenvazo_balance", "balance >= 0");

                            t.HasCheckConstraint("ck_zenvazo_earned", "earned >= 0");
                        });
                });

            modelBuilder.Entity("Content.Server.Database.AchievementProgress", b =>
                {
                    b.HasOne("Content.Server.Database.Player", "Player")
                        .WithMany()
                        .HasForeignKey("PlayerUserId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Player");
                });

            modelBuilder.Entity("Content.Server.Database.PollSeen", b =>
                {
                    b.HasOne("Content.Server.Database.Player", "Player")
                        .WithMany()
                        .HasForeignKey("PlayerUserId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("Content.Server.Database.Poll", "Poll")
                        .WithMany()
                        .HasForeignKey("PollId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Player");

                    b.Navigation("Poll");
                });

            modelBuilder.Entity("Content.Server.Database.ProfileBasicSkill", b =>
                {
                    b.HasOne("Content.Server.Database.ProfileRoleBackground", null)
                        .WithMany("AddedBasicSkills")
                        .HasForeignKey("ProfileRoleBackgroundId");
                });

            modelBuilder.Entity("Content.Server.Database.ProfileEasySkill", b =>
                {
                    b.HasOne("Content.Server.Database.ProfileRoleBackground", null)
                        .WithMany("AddedEasySkills")
                        .HasForeignKey("ProfileRoleBackgroundId");
                });

            modelBuilder.Entity("Content.Server.Database.ProfileRoleBackground", b =>
                {
                    b.HasOne("Content.Server.Database.Profile", "Profile")
                        .WithMany()
                        .HasForeignKey("ProfileId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Profile");
                });

            modelBuilder.Entity("Content.Server.Database.ZenvazoApproval", b =>
                {
                    b.HasOne("Content.Server.Database.ZenvazoAward", null)
                        .WithMany()
                        .HasForeignKey("AwardId")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();
                });

            modelBuilder.Entity("Content.Server.Database.ZenvazoDiscordRole", b =>
                {
                    b.HasOne("Content.Server.Database.ZenvazoPurchase", null)
                        .WithMany()
                        .HasForeignKey("PurchaseId")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();
                });

            modelBuilder.Entity("Content.Server.Database.ZenvazoLedger", b =>
                {
                    b.HasOne("Content.Server.Database.ZenvazoWallet", null)
                        .WithMany()
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();
                });

            modelBuilder.Entity("Content.Server.Database.ZenvazoPurchase", b =>
                {
                    b.HasOne("Content.Server.Database.ZenvazoProduct", null)
                        .WithMany()
                        .HasForeignKey("ProductId")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.HasOne("Content.Server.Database.ZenvazoWallet", null)
                        .WithMany()
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();
                });

            modelBuilder.Entity("Content.Server.Database.ZenvazoToken", b =>
                {
                    b.HasOne("Content.Server.Database.ZenvazoPurchase", null)
                        .WithMany()
                        .HasForeignKey("PurchaseId")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();
                });

            modelBuilder.Entity("Content.Server.Database.ZenvazoTokenUse", b =>
                {
                    b.HasOne("Content.Server.Database.ZenvazoToken", null)
                        .WithMany()
                        .HasForeignKey("TokenId")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();
                });

            modelBuilder.Entity("Content.Server.Database.ZenvazoVoice", b =>
                {
                    b.HasOne("Content.Server.Database.ZenvazoPurchase", null)
                        .WithMany()
                        .HasForeignKey("PurchaseId")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();
                });

            modelBuilder.Entity("Content.Server.Database.ProfileRoleBackground", b =>
                {
                    b.Navigation("AddedBasicSkills");

                    b.Navigation("AddedEasySkills");
                });
#pragma warning restore 612, 618
        }
    }
}
