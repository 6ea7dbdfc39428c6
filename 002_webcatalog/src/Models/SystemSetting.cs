/*
 * A key-value setting row, such as the site phone or address.
 */
namespace web_catalog.Models
{
    public class SystemSetting
    {
        public int Id { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
