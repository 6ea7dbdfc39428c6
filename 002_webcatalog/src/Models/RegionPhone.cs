/*
 * A named phone contact of a region, tied to it by RegionId.
 */
namespace web_catalog.Models
{
    public class RegionPhone
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Phone { get; set; }
        public int RegionId { get; set; }
    }
}
