/*
 * Adds to the PostgreSQL schema, and removes in Down, the storage for a coin feature: an integer
 * balance column on antag_weights, fourteen new tables with their keys, check constraints and
 * indexes, fourteen seeded product rows, one seeded lock row, and a trigger that makes the audit
 * table append-only. Up creates each principal table (award, wallet, product, purchase, token)
 * before any table whose foreign key points at it. Down drops the tables in the reverse dependency
 * order. Every foreign key uses Restrict, so a row that is still referenced cannot be deleted. The
 * DbContext and Migration attributes bind the class to PostgresServerDbContext, so EF Core runs Up
 * and Down through that context.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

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
            // NOT NULL with a default of 0 lets the column be added to a table that already has
            // rows: PostgreSQL fills each existing antag_weights row with 0 instead of failing on
            // the missing value.
            migrationBuilder.AddColumn<int>(
                name: "zenvazo_coins_balance",
                table: "antag_weights",
                type: "integer",
                nullable: false,
                defaultValue: 0);

            // actor, target and operation have no foreign key, so an audit row can hold a uuid
            // that appears in no other table, and deleting elsewhere is never blocked by audit
            // rows.
            migrationBuilder.CreateTable(
                name: "alnevia_zenvazo_audit",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "uuid", nullable: false),
                    operation = table.Column<Guid>(type: "uuid", nullable: false),
                    actor = table.Column<Guid>(type: "uuid", nullable: false),
                    target = table.Column<Guid>(type: "uuid", nullable: false),
                    action = table.Column<string>(type: "text", nullable: false),
                    detail = table.Column<string>(type: "text", nullable: false),
                    at = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    // The uuid key has no database default, so every insert must supply its own
                    // id.
                    table.PrimaryKey("PK_alnevia_zenvazo_audit", x => x.id);
                });

            // status is free text with no check constraint, so the database accepts any string
            // there. paid_at is NOT NULL, so every row needs some value for it even before
            // payment.
            migrationBuilder.CreateTable(
                name: "alnevia_zenvazo_award",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "uuid", nullable: false),
                    recipient = table.Column<Guid>(type: "uuid", nullable: false),
                    initiator = table.Column<Guid>(type: "uuid", nullable: false),
                    category = table.Column<string>(type: "text", nullable: false),
                    reason = table.Column<string>(type: "text", nullable: false),
                    amount = table.Column<int>(type: "integer", nullable: false),
                    exceptional = table.Column<bool>(type: "boolean", nullable: false),
                    status = table.Column<string>(type: "text", nullable: false),
                    at = table.Column<long>(type: "bigint", nullable: false),
                    paid_at = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_alnevia_zenvazo_award", x => x.id);
                    // A row with amount 0 or below fails its insert or update. For example, amount
                    // = 0 is rejected and amount = 1 is accepted.
                    table.CheckConstraint("ck_zenvazo_award", "amount > 0");
                });

            // IdentityByDefaultColumn, not Always, lets an insert give id explicitly, which the
            // seeded lock row with id 1 relies on.
            migrationBuilder.CreateTable(
                name: "alnevia_zenvazo_lock",
                columns: table => new
                {
                    id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    revision = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_alnevia_zenvazo_lock", x => x.id);
                });

            // Keyed only by a supplied uuid. fingerprint and result are plain text with no
            // uniqueness beyond that key.
            migrationBuilder.CreateTable(
                name: "alnevia_zenvazo_operation",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "uuid", nullable: false),
                    fingerprint = table.Column<string>(type: "text", nullable: false),
                    result = table.Column<string>(type: "text", nullable: false),
                    actor = table.Column<Guid>(type: "uuid", nullable: false),
                    at = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_alnevia_zenvazo_operation", x => x.id);
                });

            // Products are keyed by a text id such as "full". Purchases reference products by that
            // same string through their foreign key.
            migrationBuilder.CreateTable(
                name: "alnevia_zenvazo_product",
                columns: table => new
                {
                    id = table.Column<string>(type: "text", nullable: false),
                    price = table.Column<int>(type: "integer", nullable: false),
                    enabled = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_alnevia_zenvazo_product", x => x.id);
                    // Every product must cost at least 1. All fourteen seeded prices are positive,
                    // so the InsertData below passes this check.
                    table.CheckConstraint("ck_zenvazo_price", "price > 0");
                });

            // product_id has no foreign key here, unlike in alnevia_zenvazo_purchase, so a request
            // can name a product id that does not exist in alnevia_zenvazo_product.
            migrationBuilder.CreateTable(
                name: "alnevia_zenvazo_round_request",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "uuid", nullable: false),
                    user_id = table.Column<Guid>(type: "uuid", nullable: false),
                    product_id = table.Column<string>(type: "text", nullable: false),
                    parameters = table.Column<string>(type: "text", nullable: false),
                    price = table.Column<int>(type: "integer", nullable: false),
                    status = table.Column<string>(type: "text", nullable: false),
                    at = table.Column<long>(type: "bigint", nullable: false),
                    completed_at = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_alnevia_zenvazo_round_request", x => x.id);
                });

            // Keyed by user_id, so each user has at most one wallet. Ledger and purchase rows for
            // a user can only be inserted once that user's wallet row exists.
            migrationBuilder.CreateTable(
                name: "alnevia_zenvazo_wallet",
                columns: table => new
                {
                    user_id = table.Column<Guid>(type: "uuid", nullable: false),
                    balance = table.Column<long>(type: "bigint", nullable: false),
                    earned = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_alnevia_zenvazo_wallet", x => x.user_id);
                    // Any statement that would leave balance negative fails as a whole. For
                    // example, debiting 150 from a balance of 100 gives -50 and is rejected, and
                    // the balance stays 100.
                    table.CheckConstraint("ck_zenvazo_balance", "balance >= 0");
                    // earned is held to the same non-negative rule, independently of balance.
                    table.CheckConstraint("ck_zenvazo_earned", "earned >= 0");
                });

            // Stores approvals of awards; senior records whether each approval was a senior one.
            migrationBuilder.CreateTable(
                name: "alnevia_zenvazo_approval",
                columns: table => new
                {
                    award_id = table.Column<Guid>(type: "uuid", nullable: false),
                    approver = table.Column<Guid>(type: "uuid", nullable: false),
                    senior = table.Column<bool>(type: "boolean", nullable: false),
                    at = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    // The composite key (award_id, approver) allows one approval per approver per
                    // award. A second approval by the same approver on the same award fails as a
                    // duplicate key.
                    table.PrimaryKey("PK_alnevia_zenvazo_approval", x => new { x.award_id, x.approver });
                    // Restrict blocks deleting an award while any approval row still points at it.
                    table.ForeignKey(
                        name: "FK_alnevia_zenvazo_approval_alnevia_zenvazo_award_award_id",
                        column: x => x.award_id,
                        principalTable: "alnevia_zenvazo_award",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Restrict);
                });

            // Each row stores both the change (delta) and a balance value. No constraint ties that
            // balance to the wallet's own balance or to the sum of deltas.
            migrationBuilder.CreateTable(
                name: "alnevia_zenvazo_ledger",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "uuid", nullable: false),
                    user_id = table.Column<Guid>(type: "uuid", nullable: false),
                    actor = table.Column<Guid>(type: "uuid", nullable: false),
                    reason = table.Column<string>(type: "text", nullable: false),
                    delta = table.Column<long>(type: "bigint", nullable: false),
                    balance = table.Column<long>(type: "bigint", nullable: false),
                    at = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_alnevia_zenvazo_ledger", x => x.id);
                    // Restrict keeps a wallet from being deleted while it has ledger rows.
                    table.ForeignKey(
                        name: "FK_alnevia_zenvazo_ledger_alnevia_zenvazo_wallet_user_id",
                        column: x => x.user_id,
                        principalTable: "alnevia_zenvazo_wallet",
                        principalColumn: "user_id",
                        onDelete: ReferentialAction.Restrict);
                });

            // price is a column of the purchase row itself, so later changing a product's price
            // leaves existing purchase rows unchanged.
            migrationBuilder.CreateTable(
                name: "alnevia_zenvazo_purchase",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "uuid", nullable: false),
                    user_id = table.Column<Guid>(type: "uuid", nullable: false),
                    product_id = table.Column<string>(type: "text", nullable: false),
                    price = table.Column<int>(type: "integer", nullable: false),
                    at = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_alnevia_zenvazo_purchase", x => x.id);
                    // Restrict keeps a product from being deleted while any purchase names it.
                    table.ForeignKey(
                        name: "FK_alnevia_zenvazo_purchase_alnevia_zenvazo_product_product_id",
                        column: x => x.product_id,
                        principalTable: "alnevia_zenvazo_product",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Restrict);
                    // A purchase can only be recorded for a user who already has a wallet row.
                    table.ForeignKey(
                        name: "FK_alnevia_zenvazo_purchase_alnevia_zenvazo_wallet_user_id",
                        column: x => x.user_id,
                        principalTable: "alnevia_zenvazo_wallet",
                        principalColumn: "user_id",
                        onDelete: ReferentialAction.Restrict);
                });

            // The primary key is user_id, so each user has at most one discord_role row. A second
            // purchase for the same user has to update this row rather than add another.
            migrationBuilder.CreateTable(
                name: "alnevia_zenvazo_discord_role",
                columns: table => new
                {
                    user_id = table.Column<Guid>(type: "uuid", nullable: false),
                    purchase_id = table.Column<Guid>(type: "uuid", nullable: false),
                    name = table.Column<string>(type: "text", nullable: false),
                    color = table.Column<string>(type: "text", nullable: false),
                    discord_id = table.Column<string>(type: "text", nullable: false),
                    role_id = table.Column<string>(type: "text", nullable: false),
                    status = table.Column<string>(type: "text", nullable: false),
                    delivery = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_alnevia_zenvazo_discord_role", x => x.user_id);
                    // The name ends in ~ because it is shortened to fit PostgreSQL's 63-character
                    // identifier limit. Any later migration that touches this key must use the
                    // shortened name exactly.
                    table.ForeignKey(
                        name: "FK_alnevia_zenvazo_discord_role_alnevia_zenvazo_purchase_purch~",
                        column: x => x.purchase_id,
                        principalTable: "alnevia_zenvazo_purchase",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Restrict);
                });

            // Keyed by its own id, so one user can hold many tokens, each tied to the purchase
            // that produced it.
            migrationBuilder.CreateTable(
                name: "alnevia_zenvazo_token",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "uuid", nullable: false),
                    user_id = table.Column<Guid>(type: "uuid", nullable: false),
                    purchase_id = table.Column<Guid>(type: "uuid", nullable: false),
                    multiplier = table.Column<int>(type: "integer", nullable: false),
                    flexible = table.Column<bool>(type: "boolean", nullable: false),
                    expires = table.Column<long>(type: "bigint", nullable: false),
                    reservation = table.Column<Guid>(type: "uuid", nullable: false),
                    status = table.Column<string>(type: "text", nullable: false),
                    jobs = table.Column<string>(type: "text", nullable: false),
                    server = table.Column<string>(type: "text", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_alnevia_zenvazo_token", x => x.id);
                    // Restrict keeps a purchase from being deleted while any token references it.
                    table.ForeignKey(
                        name: "FK_alnevia_zenvazo_token_alnevia_zenvazo_purchase_purchase_id",
                        column: x => x.purchase_id,
                        principalTable: "alnevia_zenvazo_purchase",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Restrict);
                });

            // Like discord_role, keyed by user_id, so there is at most one voice row per user.
            migrationBuilder.CreateTable(
                name: "alnevia_zenvazo_voice",
                columns: table => new
                {
                    user_id = table.Column<Guid>(type: "uuid", nullable: false),
                    speaker = table.Column<string>(type: "text", nullable: false),
                    purchase_id = table.Column<Guid>(type: "uuid", nullable: false),
                    consent = table.Column<string>(type: "text", nullable: false),
                    status = table.Column<string>(type: "text", nullable: false)
                },
                constraints: table =>
                {
                    // Because user_id alone is the key, purchase_id identifies only the purchase
                    // currently linked to the user's single voice row.
                    table.PrimaryKey("PK_alnevia_zenvazo_voice", x => x.user_id);
                    table.ForeignKey(
                        name: "FK_alnevia_zenvazo_voice_alnevia_zenvazo_purchase_purchase_id",
                        column: x => x.purchase_id,
                        principalTable: "alnevia_zenvazo_purchase",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Restrict);
                });

            // Records uses of tokens; multiplier and server are stored on each use row, separately
            // from the token's own columns.
            migrationBuilder.CreateTable(
                name: "alnevia_zenvazo_token_use",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "uuid", nullable: false),
                    token_id = table.Column<Guid>(type: "uuid", nullable: false),
                    user_id = table.Column<Guid>(type: "uuid", nullable: false),
                    status = table.Column<string>(type: "text", nullable: false),
                    job = table.Column<string>(type: "text", nullable: false),
                    command = table.Column<bool>(type: "boolean", nullable: false),
                    multiplier = table.Column<int>(type: "integer", nullable: false),
                    server = table.Column<string>(type: "text", nullable: false),
                    round = table.Column<string>(type: "text", nullable: false),
                    at = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_alnevia_zenvazo_token_use", x => x.id);
                    // A use row can only name an existing token, and Restrict keeps that token
                    // from being deleted while uses remain.
                    table.ForeignKey(
                        name: "FK_alnevia_zenvazo_token_use_alnevia_zenvazo_token_token_id",
                        column: x => x.token_id,
                        principalTable: "alnevia_zenvazo_token",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Restrict);
                });

            // Seeds the single lock row with id 1 and revision 0. The 0L literal is a long,
            // matching the bigint column.
            migrationBuilder.InsertData(
                table: "alnevia_zenvazo_lock",
                columns: new[] { "id", "revision" },
                columnTypes: new[] { "integer", "bigint" },
                values: new object[] { 1, 0L });

            // Values follow the order of the columns array (id, enabled, price), not the table's
            // column order. Each inner row is therefore id, then enabled, then price, for example
            // "rename", true, 50.
            migrationBuilder.InsertData(
                table: "alnevia_zenvazo_product",
                columns: new[] { "id", "enabled", "price" },
                columnTypes: new[] { "text", "boolean", "integer" },
                values: new object[,]
                {
                    { "discord", true, 300 },
                    { "flex3", true, 100 },
                    { "flex5", true, 190 },
                    { "full", true, 800 },
                    { "govfor", true, 200 },
                    { "map", true, 250 },
                    { "mode", true, 350 },
                    { "opfor", true, 200 },
                    { "pack3", true, 165 },
                    { "pack5", true, 420 },
                    { "priority3", true, 60 },
                    { "priority5", true, 150 },
                    { "rename", true, 50 },
                    { "voice", true, 600 }
                });

            // PostgreSQL uses a composite index most directly when the leading column is matched
            // by equality. Here that means filtering by target first and then ordering or ranging
            // by at.
            migrationBuilder.CreateIndex(
                name: "IX_alnevia_zenvazo_audit_target_at",
                table: "alnevia_zenvazo_audit",
                columns: new[] { "target", "at" });

            // Serves lookups of one recipient's awards by paid_at.
            migrationBuilder.CreateIndex(
                name: "IX_alnevia_zenvazo_award_recipient_paid_at",
                table: "alnevia_zenvazo_award",
                columns: new[] { "recipient", "paid_at" });

            // PostgreSQL does not index foreign key columns on its own. This index and the other
            // purchase_id and token_id indexes cover the referencing side of the Restrict checks
            // and the joins.
            migrationBuilder.CreateIndex(
                name: "IX_alnevia_zenvazo_discord_role_purchase_id",
                table: "alnevia_zenvazo_discord_role",
                column: "purchase_id");

            // Serves reading one user's ledger in order of at.
            migrationBuilder.CreateIndex(
                name: "IX_alnevia_zenvazo_ledger_user_id_at",
                table: "alnevia_zenvazo_ledger",
                columns: new[] { "user_id", "at" });

            // Covers the product foreign key, so the Restrict check on deleting a product can find
            // referencing purchases without a full scan.
            migrationBuilder.CreateIndex(
                name: "IX_alnevia_zenvazo_purchase_product_id",
                table: "alnevia_zenvazo_purchase",
                column: "product_id");

            // Serves listing one user's purchases by at.
            migrationBuilder.CreateIndex(
                name: "IX_alnevia_zenvazo_purchase_user_id_at",
                table: "alnevia_zenvazo_purchase",
                columns: new[] { "user_id", "at" });

            // status leads, so this index fits queries for requests in one status ordered by at.
            migrationBuilder.CreateIndex(
                name: "IX_alnevia_zenvazo_round_request_status_at",
                table: "alnevia_zenvazo_round_request",
                columns: new[] { "status", "at" });

            // Covers the token foreign key to purchase.
            migrationBuilder.CreateIndex(
                name: "IX_alnevia_zenvazo_token_purchase_id",
                table: "alnevia_zenvazo_token",
                column: "purchase_id");

            // Serves finding one user's tokens in a given status.
            migrationBuilder.CreateIndex(
                name: "IX_alnevia_zenvazo_token_user_id_status",
                table: "alnevia_zenvazo_token",
                columns: new[] { "user_id", "status" });

            // Covers the token_use foreign key, which the Restrict check on deleting a token
            // relies on.
            migrationBuilder.CreateIndex(
                name: "IX_alnevia_zenvazo_token_use_token_id",
                table: "alnevia_zenvazo_token_use",
                column: "token_id");

            // Serves listing one user's token uses by at.
            migrationBuilder.CreateIndex(
                name: "IX_alnevia_zenvazo_token_use_user_id_at",
                table: "alnevia_zenvazo_token_use",
                columns: new[] { "user_id", "at" });

            // Covers the voice foreign key to purchase.
            migrationBuilder.CreateIndex(
                name: "IX_alnevia_zenvazo_voice_purchase_id",
                table: "alnevia_zenvazo_voice",
                column: "purchase_id");

            // The audit is append-only: an update or a delete of one of its rows raises an error.
            // ZenvazoVoiceClaims puts the voice claims under the same function.
            migrationBuilder.Sql("CREATE FUNCTION alnevia_zenvazo_append_only() RETURNS trigger LANGUAGE plpgsql AS $$ BEGIN RAISE EXCEPTION '% on % is refused: the table is append-only', TG_OP, TG_TABLE_NAME; END; $$;");
            // A BEFORE ... FOR EACH ROW trigger runs before each affected row changes. The
            // function raises and never returns a row, so the whole UPDATE or DELETE statement
            // aborts. For example, a DELETE yields "DELETE on alnevia_zenvazo_audit is refused:
            // the table is append-only".
            migrationBuilder.Sql("CREATE TRIGGER alnevia_zenvazo_audit_immutable BEFORE UPDATE OR DELETE ON alnevia_zenvazo_audit FOR EACH ROW EXECUTE FUNCTION alnevia_zenvazo_append_only();");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // CASCADE also drops every trigger that calls this function, including
            // alnevia_zenvazo_audit_immutable, so the function can be removed while those triggers
            // still exist.
            migrationBuilder.Sql("DROP FUNCTION alnevia_zenvazo_append_only() CASCADE;");

            // Tables that hold foreign keys are dropped before the tables they reference. Dropping
            // a referenced table first would fail, because a constraint still depends on it.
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

            // The award table can go only after alnevia_zenvazo_approval, whose foreign key points
            // at it.
            migrationBuilder.DropTable(
                name: "alnevia_zenvazo_award");

            // Dropped after token_use, the table that references tokens.
            migrationBuilder.DropTable(
                name: "alnevia_zenvazo_token");

            // Dropped after discord_role, token and voice, which all reference purchases.
            migrationBuilder.DropTable(
                name: "alnevia_zenvazo_purchase");

            // Dropped only after purchase, the table whose foreign key referenced products.
            migrationBuilder.DropTable(
                name: "alnevia_zenvazo_product");

            // The wallet is dropped last among the tables, after ledger and purchase, which both
            // referenced it.
            migrationBuilder.DropTable(
                name: "alnevia_zenvazo_wallet");

            // Removing the column discards every stored value in it. Running Up again recreates
            // the column with every row set to 0.
            migrationBuilder.DropColumn(
                name: "zenvazo_coins_balance",
                table: "antag_weights");
        }
    }
}
