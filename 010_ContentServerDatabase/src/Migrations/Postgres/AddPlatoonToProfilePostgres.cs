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
    }
}
