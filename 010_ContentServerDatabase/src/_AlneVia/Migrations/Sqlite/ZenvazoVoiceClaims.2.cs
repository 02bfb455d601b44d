using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Content.Server.Database._AlneVia.Migrations.Sqlite
{
    public partial class ZenvazoVoiceClaims : Migration
    {
    }
}
