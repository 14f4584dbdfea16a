/*
 * Runs the library's static database calls in a fixed order. It signs a reader in and reads the
 * token, user id and name back, then adds two books and prints their titles. Next it stores and
 * reads a last page and a file size, signs out, and shows the token again. Last, it saves two
 * people through SqliteDataAccess and prints the ids they were given.
 */
using System;
using System.Linq;
using DemoLibrary;

// Does a reader app's part: creates the database, signs a reader in, lists books, keeps the last page.
database.createDbFile();

database.addPerson(new User { id = 1, pk_id = "u-100", firstName = "Sara", lastName = "Karimi", atok = "token-abc", ciph = "c1" });
Console.WriteLine($"token: {database.loadToken()}");
Console.WriteLine($"user id: {database.getUserId(1)}");
Console.WriteLine($"user name: {database.getUserName()}");

database.addProduct(new Product { id = 1, pk_id = "b-1", title = "First Book", author = "A. Writer", price = "10", lastPage = "1", fileSize = "0" });
database.addProduct(new Product { id = 2, pk_id = "b-2", title = "Second Book", author = "B. Writer", price = "12", lastPage = "1", fileSize = "0" });
Console.WriteLine($"books: {string.Join(", ", database.LoadProducts().Select(p => p.title))}");

database.saveLastPage(42, "First Book");
Console.WriteLine($"last page: {database.getLastPage("First Book")}");

database.updateFileSize("First Book", 2048);
Console.WriteLine($"file size: {database.getfileSize("First Book")}");

// Logout comes after every read that needs the reader; the tests expect loadToken to give an empty
// string afterwards, which the quotes on the next line make visible.
Console.WriteLine($"logout: {database.logout()}");
Console.WriteLine($"token after logout: '{database.loadToken()}'");

// These users carry no id; the tests show the stored rows come back with positive ids that rise in
// save order.
SqliteDataAccess.SavePerson(new User { firstName = "Ali", lastName = "Rezaei", mobNo1 = "0912", email = "ali@example.com" });
SqliteDataAccess.SavePerson(new User { firstName = "Mina", lastName = "Ahmadi", mobNo1 = "0935", email = "mina@example.com" });
Console.WriteLine($"people: {string.Join(", ", SqliteDataAccess.LoadPeople().Select(p => $"{p.id} {p.FullName}"))}");
