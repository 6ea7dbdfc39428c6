/*
 * A product picture. Path holds the file name under the product's images folder.
 */
namespace web_catalog.Models
{
    public class Image
    {
        public int Id { get; set; }
        public string Path { get; set; }
        public bool IsMain { get; set; }
        public int ProductId { get; set; }
        public Product Product { get; set; }
    }
}
