using System;
using Content.Server.Database;
using Content.Server.Database._AlneVia.Migrations.Postgres;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;
using NpgsqlTypes;

#nullable disable

namespace Content.Server.Database._AlneVia.Migrations.Postgres
{
    [DbContext(typeof(PostgresServerDbContext))]
    [Migration("20261024174052_ZenvazoVoiceClaims")]
    public partial class ZenvazoVoiceClaims : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateTable(
                name: "alnevia_zenvazo_voice_claim",
                columns: table => new
                {
                    speaker = table.Column<string>(type: "text", nullable: false),
                    user_id = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_alnevia_zenvazo_voice_claim", x => x.speaker);
                });

            // Copies every existing claim from alnevia_zenvazo_voice. Because speaker is the primary
            // key here, a speaker appearing twice in the source makes this insert and the
            // migration fail.
            migrationBuilder.Sql("INSERT INTO alnevia_zenvazo_voice_claim(speaker,user_id) SELECT speaker,user_id FROM alnevia_zenvazo_voice;");
            // Created after the copy so the trigger governs only later changes. From here on,
            // updates and deletes of claim rows go through alnevia_zenvazo_append_only().
            migrationBuilder.Sql("CREATE TRIGGER alnevia_zenvazo_claim_immutable BEFORE UPDATE OR DELETE ON alnevia_zenvazo_voice_claim FOR EACH ROW EXECUTE FUNCTION alnevia_zenvazo_append_only();");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table also drops its trigger. The copied claims are lost, while
            // alnevia_zenvazo_voice itself is never touched.
            migrationBuilder.DropTable("alnevia_zenvazo_voice_claim");
        }
    }
}
