/*
 * A named address of a region, tied to it by RegionId.
 */
namespace web_catalog.Models
{
    public class RegionAddress
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public int RegionId { get; set; }
    }
}
