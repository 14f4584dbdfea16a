/*
 * Keeps a local SQLite file DemoDB.db in the user's temp folder that holds the person stored with
 * id 1 and their products, alongside AES helpers for byte arrays and files. createDbFile makes the
 * hidden file and its tables once through the static dbConnection, while most static data methods
 * open a fresh connection per call from LoadConnectionString and run their query between decrypt()
 * and encrypt(). The instance helpers createDbConnection, checkIfTableContainsData and fillTable
 * share the static dbConnection and command fields, so createDbConnection has to run before the
 * other two. Most failures are caught, reported through a message box or the console, and turned
 * into a fallback return value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using System.IO;
using System.Windows;
using Dapper;
using System.Data;
using System.Security.Cryptography;

namespace DemoLibrary
{
    public class database
    {

        /// <summary>
        /// Path read by LoadConnectionString for every static data method; it points at the same
        /// file that createDbFile creates.
        /// </summary>
        static string dbPath = $"{Path.GetTempPath()}\\DemoDB.db";
        /// <summary>
        /// Fallback result returned by the byte helpers when they catch an exception.
        /// </summary>
        static byte[] catchbyte;
        /// <summary>
        /// Shared by createDbFile, createTables, executeQuery and createDbConnection; executeQuery
        /// needs it open before any statement runs.
        /// </summary>
        static SQLiteConnection  dbConnection;
        /// <summary>
        /// Created only in createDbConnection and reused by checkIfExist and
        /// checkIfTableContainsData.
        /// </summary>
        static SQLiteCommand command;
        static string sqlCommand;
        /// <summary>
        /// Assigned only in createDbFile, so LoadPeople and createDbConnection, which build their
        /// connection strings from it, depend on createDbFile having run first.
        /// </summary>
        static string dbFilePath;

        /// <summary>
        /// Does work only when the file is missing, so an existing database keeps its data and
        /// tables. The connection must be open before createTables, because each statement there
        /// runs on dbConnection.
        /// </summary>
        public static void createDbFile()
        {
            try
            {
                dbFilePath = $"{Path.GetTempPath()}\\DemoDB.db";

                if (!File.Exists(dbFilePath))
                {
                    SQLiteConnection.CreateFile(dbFilePath);
                    // Sets Hidden as the only attribute on the new file, which keeps it out of a
                    // default folder listing.
                    File.SetAttributes(dbFilePath, FileAttributes.Hidden);


                    var connectionString = $"Data Source={dbPath};";

                    dbConnection = new SQLiteConnection(connectionString);
                    dbConnection.Open();
                    createTables();

                    encrypt();

                }
            }
            catch (Exception ex)
            {
                // Any failure in creating the file, opening it or creating the tables is shown to
                // the user and not rethrown.
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Instance method that reads every Person row through a fresh connection to dbFilePath; it
        /// also replaces the static dbConnection with a new open one.
        /// </summary>
        public List<User> LoadPeople()
        {
            var connectionString = $"Data Source={dbFilePath};";
            dbConnection = new SQLiteConnection(connectionString);
            dbConnection.Open();

            using (IDbConnection conxn = new SQLiteConnection(connectionString))
            {
                var output = conxn.Query<User>("select * from Person", new DynamicParameters());
                command.CommandText = @"select * from Person";
                return output.ToList();

            }
        }

        /// <summary>
        /// Shared cache lets connections opened by this process share one SQLite cache for the same
        /// file.
        /// </summary>
        static string LoadConnectionString()
        {
            return $"Data Source={dbPath};Cache=Shared;Security=SSPI";
        }

        public static void encrypt()
        {
        }

        public static void decrypt()
        {
        }

        /// <summary>
        /// Sizes the buffer to the whole file and reads it with one Read call; the cast to int
        /// limits the file to int.MaxValue bytes. FileShare.ReadWrite lets other handles keep the
        /// file open meanwhile.
        /// </summary>
        public static byte[] ReadAllBytes(string fileName)
        {
            try
            {
                byte[] buffer = null;
                using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                    // An empty file gives a zero-length buffer.
                    buffer = new byte[fs.Length];
                    fs.Read(buffer, 0, (int)fs.Length);
                }
                return buffer;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                return catchbyte;
            }
        }

        /// <summary>
        /// FileMode.Truncate opens an existing file and empties it before writing, so a missing
        /// file throws and ends in the catch. On success the same array passed in is returned.
        /// </summary>
        public static byte[] WriteAllBytes(string fileName, byte[] bytes)
        {
            try
            {
                using (var fs = new FileStream(fileName, FileMode.Truncate, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                    fs.Write(bytes, 0, bytes.Length);
                }

                return bytes;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                return catchbyte;
            }
        }


        /// <summary>
        /// Uses 256-bit AES with 128-bit blocks and the default CBC mode, so the key must be 32
        /// bytes and the IV 16; other lengths throw on assignment and end in the catch. Zero
        /// padding rounds the output up to whole blocks: 20 bytes of data become 32 bytes of
        /// ciphertext, and data already a multiple of 16 bytes gains no extra block.
        /// </summary>
        public static byte[] Encrypt(byte[] data, byte[] key, byte[] iv)
        {

            try
            {
                using (Aes aes = Aes.Create())
                {
                    aes.KeySize = 256;
                    aes.BlockSize = 128;
                    aes.Padding = PaddingMode.Zeros;
                    aes.Key = key;
                    aes.IV = iv;

                    using (var encryptor = aes.CreateEncryptor(aes.Key, aes.IV))
                    {
                        return PerformCryptography(data, encryptor);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                return catchbyte;
            }
        }

        /// <summary>
        /// Pushes the data through a write-mode CryptoStream into memory and returns the collected
        /// bytes; it serves any transform, here only the encryptor.
        /// </summary>
        static byte[] PerformCryptography(byte[] data, ICryptoTransform cryptoTransform)
        {
            try
            {
                using (var ms = new MemoryStream())
                using (var cryptoStream = new CryptoStream(ms, cryptoTransform, CryptoStreamMode.Write))
                {
                    cryptoStream.Write(data, 0, data.Length);
                    // Pads and transforms the final partial block; without it the last block would
                    // be missing from ms when ToArray runs.
                    cryptoStream.FlushFinalBlock();

                    return ms.ToArray();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                return catchbyte;
            }
        }

        /// <summary>
        /// Arguments come in a different order from Encrypt: key, then IV, then ciphertext. A null
        /// key or vector raises NullReferenceException instead of ArgumentException, and it is
        /// caught the same way.
        /// </summary>
        public static byte[] Decrypt(byte[] key, byte[] vector, byte[] encrypted)
        {
            try
            {
                // Check arguments. 
                if (key.Length == 0)
                    throw new ArgumentException("Cannot encrypt with empty key");
                if (vector.Length == 0)
                    throw new ArgumentException("Cannot encrypt with empty vector");
                if (encrypted == null || encrypted.Length == 0)
                    throw new ArgumentException("Cannot decrypt empty or null byte array");

                // Create an AesCryptoServiceProvider object 
                // with the specified key and IV. 
                using (var aes = new AesCryptoServiceProvider())
                {
                    //Settings 
                    aes.Key = key;
                    aes.IV = vector;
                    // Zero padding is not removed on decryption, so ciphertext for 20 bytes of
                    // data decrypts to 32 bytes ending in 12 zero bytes; callers must know the
                    // real length to trim it.
                    aes.Padding = PaddingMode.Zeros;
                    byte[] result;
                    using (var decryptor = aes.CreateDecryptor(key, vector))
                    {
                        using (var msDecrypt = new MemoryStream(encrypted))
                        {
                            using (var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                            {
                                using (var msPlain = new MemoryStream())
                                {
                                    // Reading the CryptoStream decrypts block by block as CopyTo
                                    // pulls from the ciphertext stream.
                                    csDecrypt.CopyTo(msPlain);
                                    result = msPlain.ToArray();
                                }
                            }
                        }
                    }
                    return result;

                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                return catchbyte;
            }
        }

        /// <summary>
        /// Returns true once the statement has run and false after any exception, which is logged
        /// to the console only. REPLACE relies on the unique Person_Id index, so a person whose id
        /// already exists is overwritten rather than duplicated.
        /// </summary>
        public static Boolean addPerson(User person)
        {
            try { 
                using (IDbConnection conxn = new SQLiteConnection(LoadConnectionString()))
                {

                    decrypt();

                    //save sql
                    var output = conxn.Query<User>("REPLACE into Person (id, pk_id, firstName, lastName, mobNo1, email, atok, ciph) values (@id, @pk_id, @firstName, @lastName, @mobNo1, @email, @atok, @ciph)", person);

                    encrypt();

                    return true;
                }
            }
            catch (Exception ee)
            {
                Console.WriteLine("Exception caught in process: {0}", ee);
                return false;
            }
        }

        /// <summary>
        /// Dapper buffers the rows into memory by default, so the results stay readable after the
        /// query has finished. Returns null after an error, which callers such as loadToken must
        /// check for.
        /// </summary>
        public static List<User> LoadPerson(int id)
        {
            try
            {
                using (IDbConnection conxn = new SQLiteConnection(LoadConnectionString()))
                {
                    decrypt();

                    // An empty list means no one is signed in.
                    var output = conxn.Query<User>("select * from Person where id=@id", new { id = id });

                    encrypt();

                    return output.ToList();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                return null;
            }
        }

        public static string getUserId(int id)
        {
            try
            {
                using (IDbConnection conxn = new SQLiteConnection(LoadConnectionString()))
                {
                    decrypt();

                    // Only pk_id is selected, so every other property of the mapped User keeps its
                    // default value.
                    var output = conxn.Query<User>("select pk_id from Person where id=@id", new { id = id });

                    encrypt();


                    // Throws when no row with this id exists; the catch then shows the error and
                    // returns "".
                    return output.ToList()[0].pk_id;
   
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                return "";
            }
        }

        /// <summary>
        /// REPLACE keyed on the unique Product_Id index overwrites a product with the same id; any
        /// failure is discarded with no message and no return value.
        /// </summary>
        public static void addProduct(Product product)
        {
            try {
                using (IDbConnection conxn = new SQLiteConnection(LoadConnectionString()))
                {
                    conxn.Execute("REPLACE into Product (id, pk_id, title, author, price, translator, fileSize, picture, createDate, lastPage) values (@id, @pk_id, @title, @author, @price, @translator, @fileSize, @picture, @createDate, @lastPage)", product);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Removes the person with id 1 and every product, leaving the empty tables in place;
        /// returns false if either delete throws.
        /// </summary>
        public static Boolean logout()
        {
            string token = loadToken();
            try
            {
                using (IDbConnection conxn = new SQLiteConnection(LoadConnectionString()))
                {

                    decrypt();

                    //save sql
                    conxn.Execute("DELETE FROM Person WHERE id=1 ", new DynamicParameters());
                    conxn.Execute("DELETE FROM Product; ", new DynamicParameters());

                    encrypt();

                    return true;

                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Gives the atok of the person with id 1, or "" when LoadPerson returned null or no rows,
        /// or the stored token is null.
        /// </summary>
        public static string loadToken()
        {
            try
            {
                List<User> userInfo = LoadPerson(1);
                if (userInfo != null && userInfo.Count > 0)
                    if (userInfo[0].atok != null)
                        return userInfo[0].atok;

                return "";

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                return "";
            }
        }

        /// <summary>
        /// Unlike LoadPerson, a failure here yields an empty list rather than null, so callers
        /// cannot tell an error from an empty table.
        /// </summary>
        public static List<Product> LoadProducts()
        {
            try
            {
                using (IDbConnection conxn = new SQLiteConnection(LoadConnectionString()))
                {
                    decrypt();

                    var output = conxn.Query<Product>("select * from Product", new DynamicParameters());

                    encrypt();

                    return output.ToList();

                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                return new List<Product>();
            }
        }

        /// <summary>
        /// Has no try block, so database errors reach the caller.
        /// </summary>
        public static List<Product> LoadProducts(string title)
        {
            using (IDbConnection conxn = new SQLiteConnection(LoadConnectionString()))
            {
                decrypt();

                var output = conxn.Query<Product>("select * from Product where title=@title", new { title = title });

                encrypt();

                return output.ToList();

            }
        }

        /// <summary>
        /// Reads the stored page first and skips the update when it already equals currentPage. The
        /// SQL REPLACE function swaps occurrences of the old value inside lastPage for the new one:
        /// stored "12" with currentPage 15 gives lastP "12" and curP "15", and
        /// REPLACE("12","12","15") stores "15".
        /// </summary>
        public static Boolean saveLastPage(int currentPage, string title)
        {
            try
            {
                using (IDbConnection conxn = new SQLiteConnection(LoadConnectionString()))
                {

                    string curP = currentPage.ToString();
                    string lastP = getLastPage(title).ToString();

                    if (curP.Equals(lastP))
                        return true;

                    decrypt();

                    //save sql
                    var Query =
                    @"UPDATE Product SET lastPage = REPLACE(lastPage, @lastp, @currp) WHERE title=@title";

                    var args = new DynamicParameters();
                    args.Add("@currp", curP, DbType.String);
                    args.Add("@lastp", lastP, DbType.String);
                    args.Add("@title", title, DbType.String);

                    conxn.Execute(Query, args);


                    encrypt();

                    return true;

                }
            }
            catch (Exception ee)
            {
                Console.WriteLine("Exception caught in process: {0}", ee);
                return false;
            }
        }

        /// <summary>
        /// Parses lastPage from the first row with this title; it returns 0 and shows a message
        /// when there is no row or the value is null or not an integer.
        /// </summary>
        public static int getLastPage(string title)
        {
            try
            {
                using (IDbConnection conxn = new SQLiteConnection(LoadConnectionString()))
                {
                    decrypt();

                    var output = conxn.Query<Product>("select lastPage from Product where title=@title", new { title = title });

                    encrypt();

                    return Int32.Parse(output.ToList()[0].lastPage);

                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                return 0;
            }
        }

        /// <summary>
        /// Joins firstName and lastName of the person with id 1; no row or any error gives ""
        /// without a message.
        /// </summary>
        public static string getUserName()
        {
            try
            {
                using (IDbConnection conxn = new SQLiteConnection(LoadConnectionString()))
                {
                    decrypt();

                    var output = conxn.Query<User>("select firstName,lastName from Person where id=1");

                    encrypt();

                    return output.ToList()[0].firstName + " " + output.ToList()[0].lastName;

                }
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Same pattern as saveLastPage for fileSize: stored "2048" and a new size of 4096 give
        /// REPLACE("2048","2048","4096"), which stores "4096", while an equal size returns true
        /// without writing.
        /// </summary>
        public static Boolean updateFileSize(string title, long fileSize)
        {
            try
            {
                using (IDbConnection conxn = new SQLiteConnection(LoadConnectionString()))
                {

                    string newS = fileSize.ToString();
                    string lastS = getfileSize(title);

                    if (newS.Equals(lastS))
                        return true;

                    decrypt();

                    //save sql
                    var Query =
                    @"UPDATE Product SET fileSize = REPLACE(fileSize, @lastS, @newS) WHERE title=@title";

                    var args = new DynamicParameters();
                    args.Add("@newS", newS, DbType.String);
                    args.Add("@lastS", lastS, DbType.String);
                    args.Add("@title", title, DbType.String);

                    conxn.Execute(Query, args);


                    encrypt();

                    return true;

                }
            }
            catch (Exception ee)
            {
                Console.WriteLine("Exception caught in process: {0}", ee);
                return false;
            }
        }

        /// <summary>
        /// Returns the fileSize text of the first row with this title, or "" with a message when
        /// the title is not found.
        /// </summary>
        public static string getfileSize(string title)
        {
            try
            {
                using (IDbConnection conxn = new SQLiteConnection(LoadConnectionString()))
                {
                    decrypt();

                    var output = conxn.Query<Product>("select fileSize from Product where title=@title", new { title = title });

                    encrypt();

                    return output.ToList()[0].fileSize;

                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                return "";
            }
        }

        /// <summary>
        /// Opens the static dbConnection to dbFilePath and creates the shared command that
        /// checkIfExist and checkIfTableContainsData reuse; it returns the connection string it
        /// built.
        /// </summary>
        public string createDbConnection()
        {
            string datConnectionString = $"Data Source={dbFilePath};";
            dbConnection = new SQLiteConnection(datConnectionString);
            dbConnection.Open();

            command = dbConnection.CreateCommand();
            return datConnectionString;
        }
        /// <summary>
        /// Runs only from createDbFile on a new file; the statements have no IF NOT EXISTS, so
        /// running them on a database that already has these tables throws at the first one. The
        /// unique indexes on Id are what make the REPLACE statements elsewhere overwrite by id.
        /// </summary>
        public static void createTables()
        {
            sqlCommand = "create table Person(Id int, pk_id text,firstname text, lastname text, mobNo1 text, userName text, email text, nationalCode text, addr text, atok text, ciph text)";
            executeQuery(sqlCommand);

            sqlCommand = "create table Product(Id int, pk_id text,title text, author text, translator text, price text, fileSize text, createDate text, picture text, lastPage text)";
            executeQuery(sqlCommand);

            sqlCommand = "create unique index Person_Id on Person(Id)";
            executeQuery(sqlCommand);

            sqlCommand = "create unique index Product_Id on Product(Id)";
            executeQuery(sqlCommand);

            sqlCommand = "create table MY_TABLE(code_test_type int)";
            executeQuery(sqlCommand);
        }
        /// <summary>
        /// sqlite_master lists tables, indexes, views and triggers, so a matching index name also
        /// returns true. Parameters are cleared first because the shared command keeps them between
        /// calls.
        /// </summary>
        public static Boolean checkIfExist(string tableName)
        {
            command.CommandText = "SELECT name FROM sqlite_master WHERE name=@name";
            command.Parameters.Clear();
            command.Parameters.AddWithValue("@name", tableName);
            object value = command.ExecuteScalar();
            return value != null && value.ToString() == tableName;
        }

        /// <summary>
        /// Makes a new command on the shared connection for each statement and discards any row
        /// count it returns.
        /// </summary>
        public static void executeQuery(string sqlCommand)
        {
            SQLiteCommand cmd = dbConnection.CreateCommand();
            cmd.CommandText = sqlCommand;
            cmd.ExecuteNonQuery();
        }

        public Boolean checkIfTableContainsData(string tableName)
        {
            // A table name cannot be a bound parameter, so it is quoted as an identifier with
            // embedded quotes doubled: a"b becomes "a""b".
            command.CommandText = "SELECT count(*) FROM \"" + tableName.Replace("\"", "\"\"") + "\"";
            object value = command.ExecuteScalar();
            return Convert.ToInt32(value) > 0;
        }
        /// <summary>
        /// Inserts the single row 999 only while MY_TABLE is empty, so repeated calls leave exactly
        /// one row; it needs both command and dbConnection open.
        /// </summary>
        public void fillTable()
        {
            if (checkIfTableContainsData("MY_TABLE") == false)
            {
                sqlCommand = "insert into MY_TABLE (code_test_type) values (999)";
                executeQuery(sqlCommand);
            }
        }
    }
}
