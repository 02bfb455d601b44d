/*
 * Schema migration for the Postgres context: Up adds four columns to the Discord role table and
 * two indexes, and Down removes the same columns and indexes, dropping the indexes first and then
 * the columns.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Content.Server.Database;

#nullable disable

namespace Content.Server.Database._AlneVia.Migrations.Postgres
{
    [DbContext(typeof(PostgresServerDbContext))]
    [Migration("20261024172929_ZenvazoDeliverySchema")]
    public partial class ZenvazoDeliverySchema : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is non-null with a default of "", so rows already in the table get an
            // empty lease instead of breaking the NOT NULL constraint.
            migrationBuilder.AddColumn<string>(
                name: "lease",
                table: "alnevia_zenvazo_discord_role",
                type: "text",
                nullable: false,
                defaultValue: "");

            // Existing rows are filled with 0 for lease_until.
            migrationBuilder.AddColumn<long>(
                name: "lease_until",
                table: "alnevia_zenvazo_discord_role",
                type: "bigint",
                nullable: false,
                defaultValue: 0L);

            // Like lease, the previous colour and name columns give existing rows an empty string.
            migrationBuilder.AddColumn<string>(
                name: "previous_color",
                table: "alnevia_zenvazo_discord_role",
                type: "text",
                nullable: false,
                defaultValue: "");

            migrationBuilder.AddColumn<string>(
                name: "previous_name",
                table: "alnevia_zenvazo_discord_role",
                type: "text",
                nullable: false,
                defaultValue: "");

            // Being unique, this index cannot be built if two existing voice rows share a speaker,
            // and afterwards an insert with a repeated speaker is rejected.
            migrationBuilder.CreateIndex(
                name: "IX_alnevia_zenvazo_voice_speaker",
                table: "alnevia_zenvazo_voice",
                column: "speaker",
                unique: true);

            // status is the leading key, so lookups by status alone, or by status plus a
            // lease_until range, can use this index; a search on lease_until alone gains little
            // from it.
            migrationBuilder.CreateIndex(
                name: "IX_alnevia_zenvazo_discord_role_status_lease_until",
                table: "alnevia_zenvazo_discord_role",
                columns: new[] { "status", "lease_until" });
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropIndex(
                name: "IX_alnevia_zenvazo_voice_speaker",
                table: "alnevia_zenvazo_voice");

            migrationBuilder.DropIndex(
                name: "IX_alnevia_zenvazo_discord_role_status_lease_until",
                table: "alnevia_zenvazo_discord_role");

            // Dropping these columns discards any lease and previous name or colour data the rows
            // held.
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
