/*
 * A named mail contact of a region, tied to it by RegionId.
 */
namespace web_catalog.Models
{
    public class RegionMail
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Mail { get; set; }
        public int RegionId { get; set; }
    }
}
