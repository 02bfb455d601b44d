using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Migrations.Operations.Builders;
using Microsoft.EntityFrameworkCore.Metadata;

namespace Content.Server.Database.Migrations.Postgres
{
    public partial class YautjaRank : Migration
    {
        /// <summary>
        /// Parameterless constructor so EF Core's migration tooling can instantiate this step by
        /// reflection.
        /// </summary>
        public YautjaRank() : base() { }
    }
}
