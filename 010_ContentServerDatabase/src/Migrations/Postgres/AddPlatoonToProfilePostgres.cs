using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Content.Server.Database.Migrations.Postgres
{
    /// <inheritdoc />
    [DbContext(typeof(PostgresServerDbContext))]
    [Migration("20260821121510_AddPlatoonToProfilePostgres")]
    public partial class AddPlatoonToProfilePostgres : Migration
    {
        /// <summary>
        /// Made beside SQLite's AddPlatoonToProfile; on PostgreSQL 20260717032516_AddPlatoonToProfile had already
        /// added the column, so nothing is left to change.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
