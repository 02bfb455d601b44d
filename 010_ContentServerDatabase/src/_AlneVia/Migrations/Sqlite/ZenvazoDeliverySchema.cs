/*
 * Entity Framework Core migration for the SQLite server database. Up adds four non-null columns to
 * the discord role table, a unique index on the voice table's speaker column, and a composite
 * index on the role table's status and lease_until. Down undoes the same changes, dropping both
 * indexes before the columns.
 */
#nullable disable
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Content.Server.Database._AlneVia.Migrations.Sqlite
{
    /// <inheritdoc />
    [DbContext(typeof(SqliteServerDbContext))]
    [Migration("20261024172923_ZenvazoDeliverySchema")]
    public partial class ZenvazoDeliverySchema : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Because the column is NOT NULL, every existing role row gets this empty-string
            // default when the column is added; the same holds for the two text columns below.
            migrationBuilder.AddColumn<string>(
                name: "lease",
                table: "alnevia_zenvazo_discord_role",
                type: "TEXT",
                nullable: false,
                defaultValue: "");

            // Existing rows receive 0 here, stored as a SQLite INTEGER.
            migrationBuilder.AddColumn<long>(
                name: "lease_until",
                table: "alnevia_zenvazo_discord_role",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0L);

            migrationBuilder.AddColumn<string>(
                name: "previous_color",
                table: "alnevia_zenvazo_discord_role",
                type: "TEXT",
                nullable: false,
                defaultValue: "");

            migrationBuilder.AddColumn<string>(
                name: "previous_name",
                table: "alnevia_zenvazo_discord_role",
                type: "TEXT",
                nullable: false,
                defaultValue: "");

            // Building a unique index fails if the voice table already holds two rows with the
            // same speaker, so such duplicates must be gone before this migration runs.
            migrationBuilder.CreateIndex(
                name: "IX_alnevia_zenvazo_voice_speaker",
                table: "alnevia_zenvazo_voice",
                column: "speaker",
                unique: true);

            // Column order matters: with status first and lease_until second, queries that match a
            // status and compare lease_until can be served by this one index.
            migrationBuilder.CreateIndex(
                name: "IX_alnevia_zenvazo_discord_role_status_lease_until",
                table: "alnevia_zenvazo_discord_role",
                columns: new[] { "status", "lease_until" });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropIndex(
                name: "IX_alnevia_zenvazo_voice_speaker",
                table: "alnevia_zenvazo_voice");

            // This index covers lease_until, so it is removed before that column is dropped below.
            migrationBuilder.DropIndex(
                name: "IX_alnevia_zenvazo_discord_role_status_lease_until",
                table: "alnevia_zenvazo_discord_role");

            migrationBuilder.DropColumn(
                name: "lease",
                table: "alnevia_zenvazo_discord_role");

            migrationBuilder.DropColumn(
                name: "lease_until",
                table: "alnevia_zenvazo_discord_role");

            migrationBuilder.DropColumn(
                name: "previous_color",
                table: "alnevia_zenvazo_discord_role");

            migrationBuilder.DropColumn(
                name: "previous_name",
                table: "alnevia_zenvazo_discord_role");
        }
    }
}
