/*
 * A sales region with its address and phone lists; mail rows link to it by RegionId alone.
 */
using System.Collections.Generic;

namespace web_catalog.Models
{
    public class Region
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public List<RegionAddress> Addresses { get; set; }
        public List<RegionPhone> Phones { get; set; }
    }
}
