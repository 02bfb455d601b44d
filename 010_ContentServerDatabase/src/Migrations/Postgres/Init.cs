/*
 * An Entity Framework Core migration for PostgresServerDbContext. Up creates ten tables with their
 * foreign keys and indexes, and Down drops them. Tables are created parent first: profile comes
 * before profile_role_background, which references it, and that table comes before the two skill
 * tables that reference it. Down removes the children first, so no foreign key is ever left
 * pointing at a dropped table. Generated ids use Npgsql's identity-by-default strategy. The
 * Migration attribute gives the id that EF Core writes to its history table once Up has run.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace Content.Server.Database.Migrations.Postgres
{
    /// <summary>
    /// The first migration: the tables the later ones alter. Polls, achievements, platoon, the Yautja rank, the TTS voice
    /// and the Zenvazo coins come with their own migrations.
    /// </summary>
    [DbContext(typeof(PostgresServerDbContext))]
    [Migration("20260701000000_Init")]
    public partial class Init : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Holds only an identity id in this migration. Identity by default lets PostgreSQL
            // fill the id on insert while still accepting an explicit one.
            migrationBuilder.CreateTable(
                name: "antag_weights",
                columns: table => new
                {
                    id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_antag_weights", x => x.id);
                });

            // One configuration row per server id, with each map list or queue kept in a single
            // text column.
            migrationBuilder.CreateTable(
                name: "auto_map_vote_config",
                columns: table => new
                {
                    server_id = table.Column<string>(type: "character varying(128)", maxLength: 128, nullable: false),
                    enabled = table.Column<bool>(type: "boolean", nullable: false),
                    small_max_players = table.Column<int>(type: "integer", nullable: false),
                    medium_max_players = table.Column<int>(type: "integer", nullable: false),
                    large_max_players = table.Column<int>(type: "integer", nullable: false),
                    small_maps = table.Column<string>(type: "text", nullable: false),
                    medium_maps = table.Column<string>(type: "text", nullable: false),
                    large_maps = table.Column<string>(type: "text", nullable: false),
                    blacklist_maps = table.Column<string>(type: "text", nullable: false),
                    small_played_maps = table.Column<string>(type: "text", nullable: false),
                    medium_played_maps = table.Column<string>(type: "text", nullable: false),
                    large_played_maps = table.Column<string>(type: "text", nullable: false),
                    small_pool_queue_maps = table.Column<string>(type: "text", nullable: false),
                    medium_pool_queue_maps = table.Column<string>(type: "text", nullable: false),
                    large_pool_queue_maps = table.Column<string>(type: "text", nullable: false),
                    vote_duration_seconds = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    // Because server_id is the key, a second row for the same server is rejected
                    // rather than added.
                    table.PrimaryKey("PK_auto_map_vote_config", x => x.server_id);
                });

            // Rows are keyed only by the generated id, so repeated game_mode and winner values are
            // accepted. winner maps a byte onto smallint, since PostgreSQL has no one-byte integer
            // type.
            migrationBuilder.CreateTable(
                name: "bi_stat",
                columns: table => new
                {
                    id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    game_mode = table.Column<string>(type: "character varying(128)", maxLength: 128, nullable: false),
                    winner = table.Column<byte>(type: "smallint", nullable: false),
                    date = table.Column<DateTime>(type: "timestamp with time zone", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_bi_stat", x => x.id);
                });

            // Settings per server id. low_player_preset_id is the only nullable column, and the
            // three *_json columns are plain text that PostgreSQL does not check as JSON.
            migrationBuilder.CreateTable(
                name: "game_preset_config",
                columns: table => new
                {
                    server_id = table.Column<string>(type: "character varying(128)", maxLength: 128, nullable: false),
                    enabled = table.Column<bool>(type: "boolean", nullable: false),
                    max_rdm_row = table.Column<int>(type: "integer", nullable: false),
                    vote_duration_seconds = table.Column<int>(type: "integer", nullable: false),
                    current_preset_index = table.Column<int>(type: "integer", nullable: false),
                    disable_ooc_during_vote = table.Column<bool>(type: "boolean", nullable: false),
                    prevent_repeat_mode = table.Column<bool>(type: "boolean", nullable: false),
                    check_player_limit = table.Column<bool>(type: "boolean", nullable: false),
                    enable_low_player_preset = table.Column<bool>(type: "boolean", nullable: false),
                    low_player_threshold = table.Column<int>(type: "integer", nullable: false),
                    low_player_preset_id = table.Column<string>(type: "text", nullable: true),
                    active_preset_ids_json = table.Column<string>(type: "text", nullable: false),
                    custom_presets_json = table.Column<string>(type: "text", nullable: false),
                    whitelist_modes_json = table.Column<string>(type: "text", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_game_preset_config", x => x.server_id);
                });

            // user_id has no value generation, so every insert must supply the uuid.
            migrationBuilder.CreateTable(
                name: "player",
                columns: table => new
                {
                    user_id = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_player", x => x.user_id);
                });

            // Created before profile_role_background, whose foreign key needs this table to exist.
            migrationBuilder.CreateTable(
                name: "profile",
                columns: table => new
                {
                    id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    synthetic = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_profile", x => x.id);
                });

            // Keyed by old_user_id, so each old id maps to at most one new id; new_user_id has
            // neither a key nor an index here.
            migrationBuilder.CreateTable(
                name: "user_id_login_migration",
                columns: table => new
                {
                    old_user_id = table.Column<Guid>(type: "uuid", nullable: false),
                    new_user_id = table.Column<Guid>(type: "uuid", nullable: false),
                    processed_at = table.Column<DateTime>(type: "timestamp with time zone", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_user_id_login_migration", x => x.old_user_id);
                });

            // Each row ties a role_name to one profile. Nothing makes (profile_id, role_name)
            // unique, so one profile can hold several rows for the same role.
            migrationBuilder.CreateTable(
                name: "profile_role_background",
                columns: table => new
                {
                    id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    profile_id = table.Column<int>(type: "integer", nullable: false),
                    role_name = table.Column<string>(type: "text", nullable: false),
                    selected_baby_background = table.Column<string>(type: "text", nullable: true),
                    selected_adult_background = table.Column<string>(type: "text", nullable: true),
                    selected_general_background = table.Column<string>(type: "text", nullable: true),
                    skillpoint_credit = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_profile_role_background", x => x.id);
                    // Cascade means deleting a profile also deletes its background rows in the
                    // same statement.
                    table.ForeignKey(
                        name: "FK_profile_role_background_profile_profile_id",
                        column: x => x.profile_id,
                        principalTable: "profile",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Cascade);
                });

            // profile_role_background_id is nullable, so a skill row may belong to no background.
            migrationBuilder.CreateTable(
                name: "profile_basic_skill",
                columns: table => new
                {
                    id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    profile_role_background_id = table.Column<int>(type: "integer", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_profile_basic_skill", x => x.id);
                    // No onDelete is given, so the default no-action rule applies and deleting a
                    // background still referenced here is refused. The name ends in ~ because EF
                    // Core shortens names that pass PostgreSQL's 63-byte identifier limit.
                    table.ForeignKey(
                        name: "FK_profile_basic_skill_profile_role_background_profile_role_ba~",
                        column: x => x.profile_role_background_id,
                        principalTable: "profile_role_background",
                        principalColumn: "id");
                });

            migrationBuilder.CreateTable(
                name: "profile_easy_skill",
                columns: table => new
                {
                    id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    profile_role_background_id = table.Column<int>(type: "integer", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_profile_easy_skill", x => x.id);
                    // The same no-action rule and shortened name apply as for the basic skill key.
                    table.ForeignKey(
                        name: "FK_profile_easy_skill_profile_role_background_profile_role_bac~",
                        column: x => x.profile_role_background_id,
                        principalTable: "profile_role_background",
                        principalColumn: "id");
                });

            // PostgreSQL does not index foreign key columns by itself. These indexes serve lookups
            // by parent id and the checks run when a parent row is deleted.
            migrationBuilder.CreateIndex(
                name: "IX_profile_basic_skill_profile_role_background_id",
                table: "profile_basic_skill",
                column: "profile_role_background_id");

            migrationBuilder.CreateIndex(
                name: "IX_profile_easy_skill_profile_role_background_id",
                table: "profile_easy_skill",
                column: "profile_role_background_id");

            // Serves cascading deletes from profile and lookups of a profile's backgrounds.
            migrationBuilder.CreateIndex(
                name: "IX_profile_role_background_profile_id",
                table: "profile_role_background",
                column: "profile_id");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Tables go in reverse dependency order, starting with the skill tables because they
            // reference profile_role_background.
            migrationBuilder.DropTable(
                name: "profile_basic_skill");

            migrationBuilder.DropTable(
                name: "profile_easy_skill");

            // Dropped before profile, whose rows it references.
            migrationBuilder.DropTable(
                name: "profile_role_background");

            migrationBuilder.DropTable(
                name: "profile");

            // player, antag_weights and the remaining tables have no foreign keys between them
            // here, so their order among themselves does not matter.
            migrationBuilder.DropTable(
                name: "player");

            migrationBuilder.DropTable(
                name: "antag_weights");

            migrationBuilder.DropTable(
                name: "auto_map_vote_config");

            migrationBuilder.DropTable(
                name: "bi_stat");

            migrationBuilder.DropTable(
                name: "game_preset_config");

            migrationBuilder.DropTable(
                name: "user_id_login_migration");
        }
    }
}
