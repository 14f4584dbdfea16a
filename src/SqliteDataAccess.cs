/*
 * Reads and writes Person rows (as User) and Product rows through Dapper against the SQLite
 * database named by the "Default" connection string in the application configuration. Each method
 * opens its own connection inside a using block and disposes it before returning, so no connection
 * or state is shared between calls. Dapper binds each @name in the SQL to the property or
 * anonymous member of the same name on the argument object, and maps result columns back onto
 * properties by name.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Dapper;
using System.Data;

using System.Data.SQLite;

namespace DemoLibrary
{
    public class SqliteDataAccess
    {
        public static List<User> LoadPeople()
        {
            using (IDbConnection conxn = new SQLiteConnection(LoadConnectionString("Default")))
            {
                var output = conxn.Query<User>("select * from Person", new DynamicParameters());
                return output.ToList();
            }
        }

        /// <summary>
        /// Returns a list rather than a single User: it is empty when no row has this id and holds
        /// every match otherwise.
        /// </summary>
        public static List<User> LoadPerson(int id)
        {
            using (IDbConnection conxn = new SQLiteConnection(LoadConnectionString("Default")))
            {
                var output = conxn.Query<User>("select * from Person where id=@id", new { id = id });
                return output.ToList();
            }
        }


        /// <summary>
        /// Inserts only four columns, so the others are left to their table defaults; unlike
        /// addPerson, any database error reaches the caller.
        /// </summary>
        public static void SavePerson(User person)
        {
            using (IDbConnection conxn = new SQLiteConnection(LoadConnectionString("Default")))
            {
                conxn.Execute("insert into Person (firstName, lastName, mobNo1, email) values (@firstName, @lastName, @mobNo1, @email)", person);
            }
        }

        /// <summary>
        /// REPLACE deletes any existing row that conflicts with the new one on a unique key and
        /// inserts the new values. Errors are written to the console and swallowed, so the caller
        /// cannot tell whether the write happened.
        /// </summary>
        public static void addPerson(User person)
        {
            try { 
                using (IDbConnection conxn = new SQLiteConnection(LoadConnectionString("Default")))
                {

                    conxn.Execute("REPLACE into Person (id, pk_id, firstName, lastName, mobNo1, email, atok) values (@id, @pk_id, @firstName, @lastName, @mobNo1, @email, @atok)", person);
                }
            }
            catch (Exception ee)
            {
                Console.WriteLine("Exception caught in process: {0}", ee);
            }
        }

        public static void addProduct(Product product)
        {
            using (IDbConnection conxn = new SQLiteConnection(LoadConnectionString("Default")))
            {
                conxn.Execute("REPLACE into Product (id, pk_id, title, author, price, translator, demoFile, isMyPurchase, picture) values (@id, @pk_id, @title, @author, @price, @translator, @demoFile, @isMyPurchase, @picture)", product);
            }
        }

        public static List<Product> LoadProducts()
        {
            using (IDbConnection conxn = new SQLiteConnection(LoadConnectionString("Default")))
            {
                var output = conxn.Query<Product>("select * from Product", new DynamicParameters());
                return output.ToList();
            }
        }

        /// <summary>
        /// Matches the title exactly through a bound parameter; an unknown title gives an empty
        /// list.
        /// </summary>
        public static List<Product> LoadProducts(string title)
        {
            using (IDbConnection conxn = new SQLiteConnection(LoadConnectionString("Default")))
            {
                var output = conxn.Query<Product>("select * from Product where title=@title", new { title = title });
                return output.ToList();
            }
        }

        /// <summary>
        /// The ConnectionStrings indexer returns null for a name not in the configuration, so
        /// reading ConnectionString then throws NullReferenceException.
        /// </summary>
        private static string LoadConnectionString(string id = "Default")
        {
            return ConfigurationManager.ConnectionStrings[id].ConnectionString;
        }
    }
}
