/*
 * Join row marking a product as available in a region, by both foreign keys.
 */
namespace web_catalog.Models
{
    public class Availability
    {
        public int Id { get; set; }
        public int ProductId { get; set; }
        public Product Product { get; set; }
        public int RegionId { get; set; }
        public Region Region { get; set; }
    }
}
