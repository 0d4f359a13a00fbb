/*
 * Describes a product of a master company with a required code and name and descriptive
 * attributes. It can be tied to a brand, a company and a parent product.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanneDor.MELTANIA.EntityModels
{
    public class ProductEntity : BaseEntity
    {
        [Key]
        public long ProductId { get; set; }

        public long? BrandId { get; set; }

        public long? CompanyId { get; set; }

        public long? CreatedById { get; set; }

        public string HSCode { get; set; }

        public string ITHCode { get; set; }

        public long MasterCompanyId { get; set; }

        /// <summary>
        /// There is no navigation property, so a parent row has to be fetched by its id.
        /// </summary>
        public long? ParentProductId { get; set; }

        /// <summary>
        /// Required and capped at 50 characters; ProductName is also required but unbounded.
        /// </summary>
        [Required]
        [Column(TypeName = "varchar(50)")]
        public string ProductCode { get; set; }

        public Guid ProductGuid { get; set; }

        [Required]
        public string ProductName { get; set; }

        public string ProductSerialNo { get; set; }

        public string Remarks { get; set; }

        public string SubProductName { get; set; }

        public string TradeMarkRegistration { get; set; }

        public long? UpdatedById { get; set; }

        // Read by TransactionBO.GetOrderList (TableUpdate-11).
        public string GenderName { get; set; }

        /// <summary>
        /// Gender, color, season, category and category type each keep a copied name beside an
        /// optional Guid with no navigation. Nothing in this class keeps a stored name in step with
        /// its Guid.
        /// </summary>
        public Guid? GenderGuid { get; set; }

        public string ColorName { get; set; }

        public Guid? ColorGuid { get; set; }

        public string SeasonName { get; set; }

        public Guid? SeasonGuid { get; set; }

        public string CategoryName { get; set; }

        public Guid? CategoryGuid { get; set; }

        public string CategoryTypeName { get; set; }

        public Guid? CategoryTypeGuid { get; set; }

        public string ItemDescription { get; set; }

        public BrandEntity Brand { get; set; }

        public CompanyEntity Company { get; set; }

        public CompanyEntity MasterCompany { get; set; }
    }
}
