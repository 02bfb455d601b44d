using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Content.Server.Database._AlneVia.Migrations.Sqlite
{
    /// <inheritdoc />
    [DbContext(typeof(SqliteServerDbContext))]
    [Migration("20261024171442_ZenvazoCoins")]
    public partial class ZenvazoCoins : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Every column is non-nullable, so each approval must carry its signature and approval
            // time when it is inserted.
            migrationBuilder.CreateTable(
                name: "alnevia_zenvazo_approval",
                columns: table => new
                {
                    award_id = table.Column<int>(type: "INTEGER", nullable: false),
                    approver = table.Column<string>(type: "TEXT", nullable: false),
                    signature = table.Column<byte[]>(type: "BLOB", nullable: false),
                    approved_at = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // The composite key (award_id, approver) lets each approver approve a given
                    // award at most once; a second insert for the same pair fails instead of
                    // adding a duplicate row.
                    table.PrimaryKey("PK_alnevia_zenvazo_approval", x => new { x.award_id, x.approver });
                    // Restrict blocks deleting an award while any approval still references it, so
                    // approvals must be removed first.
                    table.ForeignKey(
                        name: "FK_alnevia_zenvazo_approval_alnevia_zenvazo_award_zenvazo_award_id",
                        column: x => x.award_id,
                        principalTable: "alnevia_zenvazo_award",
                        principalColumn: "zenvazo_award_id",
                        onDelete: ReferentialAction.Restrict);
                });
        }
    }
}
