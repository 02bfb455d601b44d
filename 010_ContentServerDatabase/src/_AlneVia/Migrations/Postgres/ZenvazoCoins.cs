using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Content.Server.Database._AlneVia.Migrations.Postgres
{
    /// <inheritdoc />
    public partial class ZenvazoCoins : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The function is dropped first so the append-only guard on the audit table is gone
            // before its rows are removed; CASCADE also drops the triggers that call it, which
            // would otherwise block the drop.
            migrationBuilder.Sql("DROP FUNCTION alnevia_zenvazo_append_only() CASCADE;");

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

            // Award, token, purchase, product and wallet tables come last, after the tables that
            // may reference them, so dependent foreign keys are already gone when these are
            // dropped.
            migrationBuilder.DropTable(
                name: "alnevia_zenvazo_award");

            migrationBuilder.DropTable(
                name: "alnevia_zenvazo_token");

            migrationBuilder.DropTable(
                name: "alnevia_zenvazo_purchase");

            migrationBuilder.DropTable(
                name: "alnevia_zenvazo_product");

            migrationBuilder.DropTable(
                name: "alnevia_zenvazo_wallet");
        }
    }
}
