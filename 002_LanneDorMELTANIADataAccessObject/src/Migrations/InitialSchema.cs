using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace LanneDor.MELTANIA.DataAccessObjects.Migrations
{
    [DbContext(typeof(MELTANIADatabaseContext))]
    [Migration("20220203192722_InitialSchema")]

    public partial class InitialSchema : Migration
    {
    }
}
