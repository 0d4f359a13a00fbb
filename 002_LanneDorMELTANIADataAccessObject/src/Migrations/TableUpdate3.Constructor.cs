/*
 * Gives the TableUpdate3 migration, an Entity Framework Core Migration subclass, an explicit
 * parameterless constructor.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using LanneDor.MELTANIA.DataAccessObjects;
#nullable disable

namespace LanneDor.MELTANIA.DataAccessObjects.Migrations
{
    public partial class TableUpdate3 : Migration
    {
        /// <summary>
        /// Takes no arguments and adds no work beyond the base Migration constructor.
        /// </summary>
        public TableUpdate3()
        {
        }
    }
}
