/*
 * Catalog category. A null ParentId makes it top-level, and child categories point at their parent
 * through ParentId.
 */
using System.Collections.Generic;

namespace web_catalog.Models
{
    public class Category
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public bool IsMain { get; set; }
        public bool IsNew { get; set; }
        public int Order { get; set; }
        public int? ParentId { get; set; }
        public Category Parent { get; set; }
        public List<Product> Products { get; set; }
    }
}
