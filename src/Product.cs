/*
 * Plain data record that Dapper fills from, and writes to, Product table rows by matching property
 * names to columns; every value except id is held as a string, including price and lastPage.
 */
namespace DemoLibrary
{
    public class Product
    {
        public int id { get; set; }
        public string pk_id { get; set; }
        public string title { get; set; }
        public string author { get; set; }
        public string price { get; set; }
        public string translator { get; set; }
        public string demoFile { get; set; }
        public string fileSize { get; set; }
        public string createDate { get; set; }
        public string picture { get; set; }
        public string isMyPurchase { get; set; }
        public string lastPage { get; set; }
    }
}
