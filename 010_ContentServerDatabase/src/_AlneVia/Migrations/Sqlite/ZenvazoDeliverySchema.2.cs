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
    }
}
