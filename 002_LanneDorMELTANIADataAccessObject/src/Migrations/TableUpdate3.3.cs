using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using LanneDor.MELTANIA.DataAccessObjects;
#nullable disable

namespace LanneDor.MELTANIA.DataAccessObjects.Migrations
{
    [DbContext(typeof(MELTANIADatabaseContext))]
    [Migration("20220612223038_TableUpdate-3")]
    public partial class TableUpdate3 : Migration
    {
        /// <summary>
        /// EF Core migration tooling creates each migration through a public parameterless
        /// constructor.
        /// </summary>
        public TableUpdate3()
        {
        }
    }
}
