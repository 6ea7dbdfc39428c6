/*
 * A named specification kind that products give values for, filed under one group.
 */
namespace web_catalog.Models
{
    public class Spec
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string NameFull { get; set; }
        public int GroupId { get; set; }
        public SpecGroup Group { get; set; }
    }
}
