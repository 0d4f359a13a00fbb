using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace LanneDor.MELTANIA.DataAccessObjects.Migrations
{
    [DbContext(typeof(MELTANIADatabaseContext))]
    [Migration("20220603180620_TableUpdate-2")]
    public partial class TableUpdate2 : Migration
    {
        /// <summary>
        /// Parameterless constructor lets EF Core migration tooling instantiate this migration;
        /// attributes bind it to the context.
        /// </summary>
        public TableUpdate2()
        {
        }
    }
}
