/*
 * Adds a nullable text column tts_voice to the profile table in PostgreSQL, and removes it on
 * rollback.
 */
#nullable disable
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Content.Server.Database.Migrations.Postgres;

[DbContext(typeof(PostgresServerDbContext))]
[Migration("20260911120000_TTSProfileVoice")]
public partial class TTSProfileVoice : Migration
{
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // The final true makes the column nullable, so existing rows get null and need no default
        // value.
        migrationBuilder.AddColumn<string>("tts_voice", "profile", "text", null, null, false, null, true);
    }

    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Dropping the column discards every stored value with it.
        migrationBuilder.DropColumn("tts_voice", "profile");
    }
}
