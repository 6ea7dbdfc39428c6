/*
 * Optional marker a product can carry, with a name and image path.
 */
namespace web_catalog.Models
{
    public class Badge
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string ImagePath { get; set; }
    }
}
