/*
 * Defines a SQLite schema migration for Entity Framework Core that adds a coin balance column to
 * antag_weights, creates fourteen alnevia_zenvazo tables with their keys, checks, foreign keys and
 * indexes, and seeds a lock row and a product catalogue. The Migration and DbContext attributes
 * bind it to SqliteServerDbContext, so the EF tooling runs Up when migrating forward and Down when
 * reverting. Up creates every referenced table before the tables whose foreign keys point at it,
 * and Down drops them dependents-first, because every foreign key uses Restrict. GUIDs and strings
 * are stored as TEXT, and ints, longs and bools as INTEGER. The CA1814 warning is suppressed
 * because the product seed uses a two-dimensional object array.
 */
#nullable disable

using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace Content.Server.Database._AlneVia.Migrations.Sqlite;

/// <inheritdoc />
[DbContext(typeof(SqliteServerDbContext))]
[Migration("20261024171442_ZenvazoCoins")]
public partial class ZenvazoCoins : Migration
{
    /// <inheritdoc />
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // As on PostgreSQL: existing antag_weights rows get a zero balance.
        migrationBuilder.AddColumn<int>(
            name: "zenvazo_coins_balance",
            table: "antag_weights",
            type: "INTEGER",
            nullable: false,
            defaultValue: 0);

        // A stand-alone table with no foreign keys: actor, target and operation are plain GUID
        // columns, so the database does not check them against rows in any other table.
        migrationBuilder.CreateTable(
            name: "alnevia_zenvazo_audit",
            columns: table => new
            {
                id = table.Column<Guid>(type: "TEXT", nullable: false),
                operation = table.Column<Guid>(type: "TEXT", nullable: false),
                actor = table.Column<Guid>(type: "TEXT", nullable: false),
                target = table.Column<Guid>(type: "TEXT", nullable: false),
                action = table.Column<string>(type: "TEXT", nullable: false),
                detail = table.Column<string>(type: "TEXT", nullable: false),
                at = table.Column<long>(type: "INTEGER", nullable: false)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_alnevia_zenvazo_audit", x => x.id);
            });

        // Award rows are the principal for alnevia_zenvazo_approval, so this table has to exist
        // before that one is created further down.
        migrationBuilder.CreateTable(
            name: "alnevia_zenvazo_award",
            columns: table => new
            {
                id = table.Column<Guid>(type: "TEXT", nullable: false),
                recipient = table.Column<Guid>(type: "TEXT", nullable: false),
                initiator = table.Column<Guid>(type: "TEXT", nullable: false),
                category = table.Column<string>(type: "TEXT", nullable: false),
                reason = table.Column<string>(type: "TEXT", nullable: false),
                amount = table.Column<int>(type: "INTEGER", nullable: false),
                exceptional = table.Column<bool>(type: "INTEGER", nullable: false),
                status = table.Column<string>(type: "TEXT", nullable: false),
                at = table.Column<long>(type: "INTEGER", nullable: false),
                paid_at = table.Column<long>(type: "INTEGER", nullable: false)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_alnevia_zenvazo_award", x => x.id);
                // Rejects any award whose amount is zero or negative: inserting amount 0 or -5
                // fails, while amount 1 passes. The exceptional flag is a bool stored as INTEGER 0
                // or 1.
                table.CheckConstraint("ck_zenvazo_award", "amount > 0");
            });

        // The id uses SQLite AUTOINCREMENT, but the only row Up adds is seeded with an explicit id
        // of 1. With an INTEGER primary key that explicit value is kept, so a later insert without
        // an id would get 2.
        migrationBuilder.CreateTable(
            name: "alnevia_zenvazo_lock",
            columns: table => new
            {
                id = table.Column<int>(type: "INTEGER", nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                revision = table.Column<long>(type: "INTEGER", nullable: false)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_alnevia_zenvazo_lock", x => x.id);
            });

        // The id is the only key here. Fingerprint has no unique index, so two rows may share a
        // fingerprint, while a second row with the same id is rejected by the primary key.
        migrationBuilder.CreateTable(
            name: "alnevia_zenvazo_operation",
            columns: table => new
            {
                id = table.Column<Guid>(type: "TEXT", nullable: false),
                fingerprint = table.Column<string>(type: "TEXT", nullable: false),
                result = table.Column<string>(type: "TEXT", nullable: false),
                actor = table.Column<Guid>(type: "TEXT", nullable: false),
                at = table.Column<long>(type: "INTEGER", nullable: false)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_alnevia_zenvazo_operation", x => x.id);
            });

        // The id is a caller-chosen string rather than a generated value, which lets purchases
        // refer to products by the seeded names such as "rename".
        migrationBuilder.CreateTable(
            name: "alnevia_zenvazo_product",
            columns: table => new
            {
                id = table.Column<string>(type: "TEXT", nullable: false),
                price = table.Column<int>(type: "INTEGER", nullable: false),
                enabled = table.Column<bool>(type: "INTEGER", nullable: false)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_alnevia_zenvazo_product", x => x.id);
                // Every product price must be at least 1. All fourteen seeded prices are positive,
                // so the seed insert later in Up passes this check.
                table.CheckConstraint("ck_zenvazo_price", "price > 0");
            });

        // Product_id has no foreign key here, unlike in alnevia_zenvazo_purchase, so the database
        // does not check it against the product table.
        migrationBuilder.CreateTable(
            name: "alnevia_zenvazo_round_request",
            columns: table => new
            {
                id = table.Column<Guid>(type: "TEXT", nullable: false),
                user_id = table.Column<Guid>(type: "TEXT", nullable: false),
                product_id = table.Column<string>(type: "TEXT", nullable: false),
                parameters = table.Column<string>(type: "TEXT", nullable: false),
                price = table.Column<int>(type: "INTEGER", nullable: false),
                status = table.Column<string>(type: "TEXT", nullable: false),
                at = table.Column<long>(type: "INTEGER", nullable: false),
                completed_at = table.Column<long>(type: "INTEGER", nullable: false)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_alnevia_zenvazo_round_request", x => x.id);
            });

        // Keyed by user_id, so each user has at most one wallet. Ledger and purchase rows both
        // point here, so a wallet row must exist before either can be inserted for that user.
        migrationBuilder.CreateTable(
            name: "alnevia_zenvazo_wallet",
            columns: table => new
            {
                user_id = table.Column<Guid>(type: "TEXT", nullable: false),
                balance = table.Column<long>(type: "INTEGER", nullable: false),
                earned = table.Column<long>(type: "INTEGER", nullable: false)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_alnevia_zenvazo_wallet", x => x.user_id);
                // Balance and earned can't go below zero. An UPDATE that takes a balance of 50
                // down by 60 would yield -10, which violates ck_zenvazo_balance, so the statement
                // fails and the row stays unchanged.
                table.CheckConstraint("ck_zenvazo_balance", "balance >= 0");
                table.CheckConstraint("ck_zenvazo_earned", "earned >= 0");
            });

        // Every column is non-nullable, so each approval must carry its approver, senior flag
        // and approval time when it is inserted.
        migrationBuilder.CreateTable(
            name: "alnevia_zenvazo_approval",
            columns: table => new
            {
                award_id = table.Column<Guid>(type: "TEXT", nullable: false),
                approver = table.Column<Guid>(type: "TEXT", nullable: false),
                senior = table.Column<bool>(type: "INTEGER", nullable: false),
                at = table.Column<long>(type: "INTEGER", nullable: false)
            },
            constraints: table =>
            {
                // The composite key allows many approvers per award but only one row per
                // (award_id, approver) pair, so the same approver approving the same award twice
                // is rejected.
                table.PrimaryKey("PK_alnevia_zenvazo_approval", x => new { x.award_id, x.approver });
                // Restrict means an award that still has approvals can't be deleted; its approval
                // rows have to be removed first.
                table.ForeignKey(
                    name: "FK_alnevia_zenvazo_approval_alnevia_zenvazo_award_award_id",
                    column: x => x.award_id,
                    principalTable: "alnevia_zenvazo_award",
                    principalColumn: "id",
                    onDelete: ReferentialAction.Restrict);
            });

        // Each ledger row stores a delta and a balance value side by side. No check constraint
        // limits either column, so delta may be negative.
        migrationBuilder.CreateTable(
            name: "alnevia_zenvazo_ledger",
            columns: table => new
            {
                id = table.Column<Guid>(type: "TEXT", nullable: false),
                user_id = table.Column<Guid>(type: "TEXT", nullable: false),
                actor = table.Column<Guid>(type: "TEXT", nullable: false),
                reason = table.Column<string>(type: "TEXT", nullable: false),
                delta = table.Column<long>(type: "INTEGER", nullable: false),
                balance = table.Column<long>(type: "INTEGER", nullable: false),
                at = table.Column<long>(type: "INTEGER", nullable: false)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_alnevia_zenvazo_ledger", x => x.id);
                // A ledger row can only name a user_id that already has a wallet row, and Restrict
                // blocks deleting a wallet while ledger rows still refer to it.
                table.ForeignKey(
                    name: "FK_alnevia_zenvazo_ledger_alnevia_zenvazo_wallet_user_id",
                    column: x => x.user_id,
                    principalTable: "alnevia_zenvazo_wallet",
                    principalColumn: "user_id",
                    onDelete: ReferentialAction.Restrict);
            });

        migrationBuilder.CreateTable(
            name: "alnevia_zenvazo_purchase",
            columns: table => new
            {
                id = table.Column<Guid>(type: "TEXT", nullable: false),
                user_id = table.Column<Guid>(type: "TEXT", nullable: false),
                product_id = table.Column<string>(type: "TEXT", nullable: false),
                price = table.Column<int>(type: "INTEGER", nullable: false),
                at = table.Column<long>(type: "INTEGER", nullable: false)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_alnevia_zenvazo_purchase", x => x.id);
                // The product_id has to match a product row, so a purchase naming an id that is
                // not in alnevia_zenvazo_product fails, and Restrict keeps a product from being
                // deleted while purchases reference it.
                table.ForeignKey(
                    name: "FK_alnevia_zenvazo_purchase_alnevia_zenvazo_product_product_id",
                    column: x => x.product_id,
                    principalTable: "alnevia_zenvazo_product",
                    principalColumn: "id",
                    onDelete: ReferentialAction.Restrict);
                // The buyer must already own a wallet, so recording a purchase of "map" for a user
                // without a wallet row fails.
                table.ForeignKey(
                    name: "FK_alnevia_zenvazo_purchase_alnevia_zenvazo_wallet_user_id",
                    column: x => x.user_id,
                    principalTable: "alnevia_zenvazo_wallet",
                    principalColumn: "user_id",
                    onDelete: ReferentialAction.Restrict);
            });

        // The primary key is user_id, so one user holds at most one row here, even across several
        // purchases. Purchase_id must match an existing purchase.
        migrationBuilder.CreateTable(
            name: "alnevia_zenvazo_discord_role",
            columns: table => new
            {
                user_id = table.Column<Guid>(type: "TEXT", nullable: false),
                purchase_id = table.Column<Guid>(type: "TEXT", nullable: false),
                name = table.Column<string>(type: "TEXT", nullable: false),
                color = table.Column<string>(type: "TEXT", nullable: false),
                discord_id = table.Column<string>(type: "TEXT", nullable: false),
                role_id = table.Column<string>(type: "TEXT", nullable: false),
                status = table.Column<string>(type: "TEXT", nullable: false),
                delivery = table.Column<Guid>(type: "TEXT", nullable: false)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_alnevia_zenvazo_discord_role", x => x.user_id);
                table.ForeignKey(
                    name: "FK_alnevia_zenvazo_discord_role_alnevia_zenvazo_purchase_purchase_id",
                    column: x => x.purchase_id,
                    principalTable: "alnevia_zenvazo_purchase",
                    principalColumn: "id",
                    onDelete: ReferentialAction.Restrict);
            });

        // Unlike discord_role and voice, tokens are keyed by their own id, so one user may hold
        // many. Jobs and server are plain TEXT with no further constraint.
        migrationBuilder.CreateTable(
            name: "alnevia_zenvazo_token",
            columns: table => new
            {
                id = table.Column<Guid>(type: "TEXT", nullable: false),
                user_id = table.Column<Guid>(type: "TEXT", nullable: false),
                purchase_id = table.Column<Guid>(type: "TEXT", nullable: false),
                multiplier = table.Column<int>(type: "INTEGER", nullable: false),
                flexible = table.Column<bool>(type: "INTEGER", nullable: false),
                expires = table.Column<long>(type: "INTEGER", nullable: false),
                reservation = table.Column<Guid>(type: "TEXT", nullable: false),
                status = table.Column<string>(type: "TEXT", nullable: false),
                jobs = table.Column<string>(type: "TEXT", nullable: false),
                server = table.Column<string>(type: "TEXT", nullable: false)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_alnevia_zenvazo_token", x => x.id);
                table.ForeignKey(
                    name: "FK_alnevia_zenvazo_token_alnevia_zenvazo_purchase_purchase_id",
                    column: x => x.purchase_id,
                    principalTable: "alnevia_zenvazo_purchase",
                    principalColumn: "id",
                    onDelete: ReferentialAction.Restrict);
            });

        // Also keyed by user_id, so an existing row for a user blocks a second insert for that
        // same user.
        migrationBuilder.CreateTable(
            name: "alnevia_zenvazo_voice",
            columns: table => new
            {
                user_id = table.Column<Guid>(type: "TEXT", nullable: false),
                speaker = table.Column<string>(type: "TEXT", nullable: false),
                purchase_id = table.Column<Guid>(type: "TEXT", nullable: false),
                consent = table.Column<string>(type: "TEXT", nullable: false),
                status = table.Column<string>(type: "TEXT", nullable: false)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_alnevia_zenvazo_voice", x => x.user_id);
                table.ForeignKey(
                    name: "FK_alnevia_zenvazo_voice_alnevia_zenvazo_purchase_purchase_id",
                    column: x => x.purchase_id,
                    principalTable: "alnevia_zenvazo_purchase",
                    principalColumn: "id",
                    onDelete: ReferentialAction.Restrict);
            });

        // Created after alnevia_zenvazo_token because its token_id foreign key needs that table.
        // User_id here has no foreign key.
        migrationBuilder.CreateTable(
            name: "alnevia_zenvazo_token_use",
            columns: table => new
            {
                id = table.Column<Guid>(type: "TEXT", nullable: false),
                token_id = table.Column<Guid>(type: "TEXT", nullable: false),
                user_id = table.Column<Guid>(type: "TEXT", nullable: false),
                status = table.Column<string>(type: "TEXT", nullable: false),
                job = table.Column<string>(type: "TEXT", nullable: false),
                command = table.Column<bool>(type: "INTEGER", nullable: false),
                multiplier = table.Column<int>(type: "INTEGER", nullable: false),
                server = table.Column<string>(type: "TEXT", nullable: false),
                round = table.Column<string>(type: "TEXT", nullable: false),
                at = table.Column<long>(type: "INTEGER", nullable: false)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_alnevia_zenvazo_token_use", x => x.id);
                table.ForeignKey(
                    name: "FK_alnevia_zenvazo_token_use_alnevia_zenvazo_token_token_id",
                    column: x => x.token_id,
                    principalTable: "alnevia_zenvazo_token",
                    principalColumn: "id",
                    onDelete: ReferentialAction.Restrict);
            });

        // Seeds the single lock row with id 1 and revision 0. It can only be inserted once the
        // table exists, and Down removes it by dropping the table.
        migrationBuilder.InsertData(
            table: "alnevia_zenvazo_lock",
            columns: new[] { "id", "revision" },
            columnTypes: new[] { "INTEGER", "INTEGER" },
            values: new object[] { 1, 0L });

        // The values in each row follow the columns array order (id, enabled, price), not the
        // order in which the table declared them. All fourteen products start enabled, stored as
        // INTEGER 1.
        migrationBuilder.InsertData(
            table: "alnevia_zenvazo_product",
            columns: new[] { "id", "enabled", "price" },
            columnTypes: new[] { "TEXT", "INTEGER", "INTEGER" },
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

        // Indexes come last, after all tables exist. A composite index such as (target, at) serves
        // queries that filter on target alone, or on target with a range or sort on at, but not
        // queries on at alone.
        migrationBuilder.CreateIndex(
            name: "IX_alnevia_zenvazo_audit_target_at",
            table: "alnevia_zenvazo_audit",
            columns: new[] { "target", "at" });

        // Leads with recipient, so it serves per-recipient lookups, optionally narrowed or ordered
        // by paid_at.
        migrationBuilder.CreateIndex(
            name: "IX_alnevia_zenvazo_award_recipient_paid_at",
            table: "alnevia_zenvazo_award",
            columns: new[] { "recipient", "paid_at" });

        // Single-column indexes on foreign key columns let the Restrict check, when a purchase is
        // deleted, find referencing rows without scanning the whole child table.
        migrationBuilder.CreateIndex(
            name: "IX_alnevia_zenvazo_discord_role_purchase_id",
            table: "alnevia_zenvazo_discord_role",
            column: "purchase_id");

        migrationBuilder.CreateIndex(
            name: "IX_alnevia_zenvazo_ledger_user_id_at",
            table: "alnevia_zenvazo_ledger",
            columns: new[] { "user_id", "at" });

        migrationBuilder.CreateIndex(
            name: "IX_alnevia_zenvazo_purchase_product_id",
            table: "alnevia_zenvazo_purchase",
            column: "product_id");

        // Purchase gets both this (user_id, at) index and the product_id index above, covering
        // lookups by user and by product.
        migrationBuilder.CreateIndex(
            name: "IX_alnevia_zenvazo_purchase_user_id_at",
            table: "alnevia_zenvazo_purchase",
            columns: new[] { "user_id", "at" });

        // (status, at) matches queries that pick requests by status and then take a range of, or
        // sort by, at.
        migrationBuilder.CreateIndex(
            name: "IX_alnevia_zenvazo_round_request_status_at",
            table: "alnevia_zenvazo_round_request",
            columns: new[] { "status", "at" });

        migrationBuilder.CreateIndex(
            name: "IX_alnevia_zenvazo_token_purchase_id",
            table: "alnevia_zenvazo_token",
            column: "purchase_id");

        // (user_id, status) supports finding a user's tokens in a given status, and its leading
        // user_id column also serves plain per-user lookups.
        migrationBuilder.CreateIndex(
            name: "IX_alnevia_zenvazo_token_user_id_status",
            table: "alnevia_zenvazo_token",
            columns: new[] { "user_id", "status" });

        migrationBuilder.CreateIndex(
            name: "IX_alnevia_zenvazo_token_use_token_id",
            table: "alnevia_zenvazo_token_use",
            column: "token_id");

        // Token_use is indexed both by token_id for the foreign key and by (user_id, at) for
        // per-user queries ordered by at.
        migrationBuilder.CreateIndex(
            name: "IX_alnevia_zenvazo_token_use_user_id_at",
            table: "alnevia_zenvazo_token_use",
            columns: new[] { "user_id", "at" });

        migrationBuilder.CreateIndex(
            name: "IX_alnevia_zenvazo_voice_purchase_id",
            table: "alnevia_zenvazo_voice",
            column: "purchase_id");
    }

    /// <inheritdoc />
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Tables are dropped so that each referencing table goes before the table it points to:
        // approval before award, discord_role, voice and token before purchase, token_use before
        // token, and ledger and purchase before wallet and product. With Restrict foreign keys,
        // reordering these could make the rollback fail.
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

        // Award is dropped only after approval, its one dependent, is gone.
        migrationBuilder.DropTable(
            name: "alnevia_zenvazo_award");

        migrationBuilder.DropTable(
            name: "alnevia_zenvazo_token");

        // Purchase comes after discord_role, voice and token, which all reference it, and before
        // product and wallet, which it references.
        migrationBuilder.DropTable(
            name: "alnevia_zenvazo_purchase");

        migrationBuilder.DropTable(
            name: "alnevia_zenvazo_product");

        // Wallet is the last table dropped, after ledger and purchase have both been removed.
        migrationBuilder.DropTable(
            name: "alnevia_zenvazo_wallet");

        // Removing the antag_weights column discards every balance stored in it; migrating forward
        // again recreates it with 0 for each row.
        migrationBuilder.DropColumn(
            name: "zenvazo_coins_balance",
            table: "antag_weights");
    }
}
