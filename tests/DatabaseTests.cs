/*
 * Tests the static database class against one database file in the temp folder. xUnit runs the
 * constructor before each test: it deletes the file and calls createDbFile. The assembly attribute
 * stops tests running in parallel, so two tests never share that file at once. Most tests write
 * through add or save calls and read back through load or get calls. The last two check the
 * Encrypt and Decrypt round trip and the byte file helpers.
 */
using System;
using System.IO;
using System.Linq;
using DemoLibrary;

// The jobs share one database file in the temp folder.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DemoLibrary.Tests
{
    public class DatabaseTests
    {
        public DatabaseTests()
        {
            // File.Delete does not throw when the file is absent, so the first test also gets past
            // this line.
            File.Delete($"{Path.GetTempPath()}\\DemoDB.db");
            database.createDbFile();
        }

        /// <summary>
        /// Every reader uses id 1, so a second sign-in targets the same row.
        /// </summary>
        static User Reader(string atok) =>
            new User { id = 1, pk_id = "u-1", firstName = "Sara", lastName = "Karimi", atok = atok, ciph = "c" };

        static Product Book(int id, string title, string author) =>
            new Product { id = id, pk_id = $"b-{id}", title = title, author = author, lastPage = "1", fileSize = "0" };

        [Fact]
        public void SignInReadsTheReaderBack()
        {
            Assert.True(database.addPerson(Reader("tok")));

            Assert.Equal("tok", database.loadToken());
            Assert.Equal("u-1", database.getUserId(1));
            Assert.Equal("Sara Karimi", database.getUserName());
            Assert.Equal("Sara", Assert.Single(database.LoadPerson(1)).firstName);

            // A different id adds a second row beside the first instead of replacing it.
            database.addPerson(new User { id = 2, pk_id = "u-2", firstName = "Ali" });
            Assert.Equal("Ali", Assert.Single(database.LoadPerson(2)).firstName);
            Assert.Equal("u-2", database.getUserId(2));
        }

        [Fact]
        public void SecondSignInAndSameBookReplaceTheirRows()
        {
            database.addPerson(Reader("old"));
            // Same id 1 as the line above, so the test expects the row to be replaced: one row
            // remains, holding token "new".
            database.addPerson(Reader("new"));
            database.addProduct(Book(1, "One", "A"));
            // Same product id 1 with a new author, so the second row replaces the first.
            database.addProduct(Book(1, "One", "B"));

            Assert.Equal("new", database.loadToken());
            Assert.Single(database.LoadPerson(1));
            Assert.Equal("B", Assert.Single(database.LoadProducts()).author);
        }

        [Fact]
        public void SignOutLeavesNoReaderAndNoBooks()
        {
            database.addPerson(Reader("tok"));
            database.addProduct(Book(1, "One", "A"));

            Assert.True(database.logout());

            // After sign-out the test expects empty strings, not null, and no books left.
            Assert.Equal("", database.loadToken());
            Assert.Equal("", database.getUserName());
            Assert.Empty(database.LoadProducts());
        }

        [Fact]
        public void BooksAreListedAndFoundByTitle()
        {
            database.addProduct(Book(1, "One", "A"));
            database.addProduct(Book(2, "Two", "B"));

            Assert.Equal(new[] { "One", "Two" }, database.LoadProducts().Select(p => p.title));
            // Passing a title narrows the list to the matching book.
            Assert.Equal("B", Assert.Single(database.LoadProducts("Two")).author);
        }

        [Fact]
        public void LastPageIsKeptPerTitle()
        {
            database.addProduct(Book(1, "One", "A"));

            Assert.True(database.saveLastPage(42, "One"));

            Assert.Equal(42, database.getLastPage("One"));
            // A title with no row gives 0 rather than an error.
            Assert.Equal(0, database.getLastPage("Missing"));
        }

        [Fact]
        public void FileSizeIsUpdated()
        {
            database.addProduct(Book(1, "One", "A"));

            Assert.True(database.updateFileSize("One", 2048));

            // The size goes in as a number and comes back as the string "2048".
            Assert.Equal("2048", database.getfileSize("One"));
        }

        [Fact]
        public void ConnectionSeesTheTablesOfTheFile()
        {
            database.addPerson(Reader("tok"));
            var db = new database();
            // The test opens the instance's connection before any instance query.
            db.createDbConnection();

            Assert.True(database.checkIfExist("Person"));
            Assert.False(database.checkIfExist("Nothing"));
            Assert.Equal("Sara", Assert.Single(db.LoadPeople()).firstName);
            // MY_TABLE starts empty in the freshly created file, and fillTable gives it rows.
            Assert.False(db.checkIfTableContainsData("MY_TABLE"));
            db.fillTable();
            Assert.True(db.checkIfTableContainsData("MY_TABLE"));
        }

        [Fact]
        public void DecryptUndoesEncrypt()
        {
            byte[] key = Enumerable.Range(0, 32).Select(i => (byte)i).ToArray();
            byte[] iv = Enumerable.Range(0, 16).Select(i => (byte)(i * 3)).ToArray();
            // 5000 is not a multiple of 16, so the result is expected as 313 blocks of 16, that is
            // 5008 bytes: the data followed by eight zero bytes.
            byte[] data = Enumerable.Range(1, 5000).Select(i => (byte)i).ToArray();
            byte[] encrypted = database.Encrypt(data, key, iv);
            // The copy lets the test check that Decrypt leaves its input array unchanged.
            byte[] kept = (byte[])encrypted.Clone();

            byte[] result = database.Decrypt(key, iv, encrypted);

            Assert.Equal(data.Concat(new byte[8]), result);
            Assert.Equal(kept, encrypted);
            // Empty input is expected to give null.
            Assert.Null(database.Decrypt(key, iv, new byte[0]));
        }

        [Fact]
        public void BytesAreWrittenAndReadBack()
        {
            string file = Path.GetTempFileName();
            byte[] bytes = { 1, 2, 3, 4 };

            database.WriteAllBytes(file, new byte[] { 9, 9, 9, 9, 9, 9 });
            // Six bytes and then four: reading back exactly four shows that the second write
            // replaces the file rather than writing over its start.
            database.WriteAllBytes(file, bytes);

            Assert.Equal(bytes, database.ReadAllBytes(file));
            // A missing file gives null instead of an exception.
            Assert.Null(database.ReadAllBytes(file + ".missing"));
            File.Delete(file);
        }
    }
}
