/*
 * A catalog item with prices, flags and a view counter. It is tied to one brand, one category and
 * optionally a badge. Its images, specification values and regional availability are child rows
 * that point back to it by ProductId.
 */
using System.Collections.Generic;

namespace web_catalog.Models
{
    public class Product
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int BrandId { get; set; }
        public Brand Brand { get; set; }
        public int? BadgeId { get; set; }
        public Badge Badge { get; set; }
        public decimal Price { get; set; }
        public decimal SalePrice { get; set; }
        public bool IsActive { get; set; }
        public bool IsOnSale { get; set; }
        public int Views { get; set; }
        public int CategoryId { get; set; }
        public Category Category { get; set; }
        public List<Availability> Availability { get; set; }
        public List<Image> Images { get; set; }
        public List<ProductSpec> Specs { get; set; }
    }
}
