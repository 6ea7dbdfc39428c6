/*
 * One specification value of a product, linking a Spec and the product by their keys.
 */
namespace web_catalog.Models
{
    public class ProductSpec
    {
        public int Id { get; set; }
        public int SpecId { get; set; }
        public Spec Spec { get; set; }
        public string Value { get; set; }
        public int ProductId { get; set; }
        public Product Product { get; set; }
    }
}
