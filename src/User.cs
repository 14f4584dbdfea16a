/*
 * Data record that Dapper maps to and from Person table rows by property name; FullName joins
 * firstName and lastName with one space, so a null lastName with firstName "Ann" gives "Ann ".
 */
namespace DemoLibrary
{
    public class User
    {
        public int id { get; set; }
        public string pk_id { get; set; }
        public string atok { get; set; }
        public int userName { get; set; }
        public string firstName { get; set; }
        public string lastName { get; set; }
        public string mobNo1 { get; set; }
        public string email { get; set; }
        public string ciph { get; set; }
        public string nationalCode { get; set; }
        public string FullName
        {
            get { return firstName + " " + lastName; }
        }
    }
}
