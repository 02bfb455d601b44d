#nullable disable

using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Content.Server.Database._AlneVia.Migrations.Sqlite;

/// <inheritdoc />
public partial class ZenvazoCoins : Migration
{
    /// <inheritdoc />
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Drops every table this migration created, so the schema returns to its prior state.
        // SQLite refuses to drop a table that a remaining table still references while foreign
        // keys are enforced, so keep each table's drop after the drops of any tables pointing at
        // it.
        migrationBuilder.DropTable(
            name: "alnevia_zenvazo_approval");

        migrationBuilder.DropTable(
            name: "alnevia_zenvazo_audit");

        migrationBuilder.DropTable(
            name: "alnevia_zenvazo_discord_role");

        migrationBuilder.DropTable(
            name: "alnevia_zenvazo_ledger");

        migrationBuilder.DropTable(
            name: "alnevia_zenvazo_lock");

        migrationBuilder.DropTable(
            name: "alnevia_zenvazo_operation");

        migrationBuilder.DropTable(
            name: "alnevia_zenvazo_round_request");

        migrationBuilder.DropTable(
            name: "alnevia_zenvazo_token_use");

        migrationBuilder.DropTable(
            name: "alnevia_zenvazo_voice");

        migrationBuilder.DropTable(
            name: "alnevia_zenvazo_award");

        migrationBuilder.DropTable(
            name: "alnevia_zenvazo_token");

        migrationBuilder.DropTable(
            name: "alnevia_zenvazo_purchase");

        migrationBuilder.DropTable(
            name: "alnevia_zenvazo_product");

        // The wallet table is dropped last, after every other currency table is gone.
        migrationBuilder.DropTable(
            name: "alnevia_zenvazo_wallet");
    }
}
