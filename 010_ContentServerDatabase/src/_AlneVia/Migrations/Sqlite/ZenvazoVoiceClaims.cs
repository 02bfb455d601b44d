/*
 * Creates a claim table mapping each speaker to one user id, fills it from the existing
 * alnevia_zenvazo_voice rows, then adds SQLite triggers so claims can be inserted but never
 * changed or removed. Down drops the table.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Content.Server.Database._AlneVia.Migrations.Sqlite
{
    /// <inheritdoc />
    [DbContext(typeof(SqliteServerDbContext))]
    [Migration("20261024174049_ZenvazoVoiceClaims")]
    public partial class ZenvazoVoiceClaims : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Both columns use SQLite TEXT, so the Guid user id is stored as text.
            migrationBuilder.CreateTable(
                name: "alnevia_zenvazo_voice_claim",
                columns: table => new
                {
                    speaker = table.Column<string>(type: "TEXT", nullable: false),
                    user_id = table.Column<Guid>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // Keying on speaker alone lets each speaker hold at most one claim; a second
                    // insert for the same speaker fails.
                    table.PrimaryKey("PK_alnevia_zenvazo_voice_claim", x => x.speaker);
                });

            // A speaker appearing twice in alnevia_zenvazo_voice breaks the primary key and aborts
            // the whole migration.
            migrationBuilder.Sql(
                "INSERT INTO alnevia_zenvazo_voice_claim(speaker,user_id) " +
                "SELECT speaker,user_id FROM alnevia_zenvazo_voice;");

            // The triggers block only UPDATE and DELETE, so the copy above and later inserts still
            // succeed.
            migrationBuilder.Sql(
                "CREATE TRIGGER alnevia_zenvazo_claim_no_update " +
                "BEFORE UPDATE ON alnevia_zenvazo_voice_claim " +
                "BEGIN SELECT RAISE(ABORT,'Voice claims are immutable'); END;\n" +
                "CREATE TRIGGER alnevia_zenvazo_claim_no_delete " +
                "BEFORE DELETE ON alnevia_zenvazo_voice_claim " +
                "BEGIN SELECT RAISE(ABORT,'Voice claims are immutable'); END;");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // In SQLite, dropping a table also drops its triggers, so no separate trigger cleanup
            // is needed.
            migrationBuilder.DropTable(name: "alnevia_zenvazo_voice_claim");
        }
    }
}
