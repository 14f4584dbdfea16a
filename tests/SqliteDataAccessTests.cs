/*
 * Tests SqliteDataAccess on its default database. Nothing here clears that database, so rows from
 * earlier runs can remain. A fresh Guid marks this run's rows, and every check filters or looks up
 * by it.
 */
using System;
using System.Linq;
using DemoLibrary;

namespace DemoLibrary.Tests
{
    public class SqliteDataAccessTests
    {
        [Fact]
        public void DefaultDatabaseKeepsPeopleAndBooks()
        {
            string mark = Guid.NewGuid().ToString();
            SqliteDataAccess.SavePerson(new User { firstName = "Ali", email = mark });
            SqliteDataAccess.SavePerson(new User { firstName = "Mina", email = mark });

            var saved = SqliteDataAccess.LoadPeople().Where(p => p.email == mark).ToList();
            Assert.Equal(new[] { "Ali", "Mina" }, saved.Select(p => p.firstName));
            // Ids are assigned on save: both are positive, and the later save gets the larger id.
            Assert.True(saved[0].id > 0 && saved[1].id > saved[0].id);
            Assert.Equal("Mina", Assert.Single(SqliteDataAccess.LoadPerson(saved[1].id)).firstName);

            SqliteDataAccess.addProduct(new Product { id = 900, title = mark, author = "A", demoFile = "demo.pdf", isMyPurchase = "0" });
            // Same id 900 as the line above, so the second call replaces the row and the single
            // result holds "B" and "1".
            SqliteDataAccess.addProduct(new Product { id = 900, title = mark, author = "B", demoFile = "demo.pdf", isMyPurchase = "1" });
            var book = Assert.Single(SqliteDataAccess.LoadProducts(mark));
            Assert.Equal(("B", "1"), (book.author, book.isMyPurchase));

            SqliteDataAccess.addPerson(new User { id = 1, pk_id = "u-1", firstName = "Sara", atok = mark });
            Assert.Equal(mark, Assert.Single(SqliteDataAccess.LoadPerson(1)).atok);
        }
    }
}
