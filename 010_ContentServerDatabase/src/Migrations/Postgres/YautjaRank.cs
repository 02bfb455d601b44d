/*
 * Adds a nullable integer yautja_rank column to the Postgres player table when applied, and drops
 * it again when rolled back.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Migrations.Operations.Builders;
using Microsoft.EntityFrameworkCore.Metadata;

namespace Content.Server.Database.Migrations.Postgres
{
    [DbContext(typeof(PostgresServerDbContext))]
    [Migration("20260726000000_YautjaRank")]
    public partial class YautjaRank : Migration
    {
        public YautjaRank() : base() { }

        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing player rows need no default value and hold null until a rank
            // is stored.
            migrationBuilder.AddColumn<int>(
                name: "yautja_rank",
                table: "player",
                type: "integer",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards every stored rank, so rolling back loses that data.
            migrationBuilder.DropColumn(
                name: "yautja_rank",
                table: "player");
        }
    }
}
