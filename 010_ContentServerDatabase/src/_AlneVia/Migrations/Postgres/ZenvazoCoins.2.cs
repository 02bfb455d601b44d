using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Content.Server.Database._AlneVia.Migrations.Postgres
{
    /// <inheritdoc />
    [DbContext(typeof(PostgresServerDbContext))]
    [Migration("20261024171446_ZenvazoCoins")]
    public partial class ZenvazoCoins : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Non-null with default 0 so existing antag_weights rows get a zero balance when the
            // column is added; without the default, adding a non-null column to a populated table
            // would fail.
            migrationBuilder.AddColumn<int>(
                name: "zenvazo_coins_balance",
                table: "antag_weights",
                type: "integer",
                nullable: false,
                defaultValue: 0);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards every stored balance, so rolling back loses the data.
            migrationBuilder.DropColumn(
                name: "zenvazo_coins_balance",
                table: "antag_weights");
        }
    }
}
