/*
 * A named group of specs with a stored IsMain flag.
 */
namespace web_catalog.Models
{
    public class SpecGroup
    {
        public int Id { get; set; }
        public bool IsMain { get; set; }
        public string Name { get; set; }
    }
}
