/*
 * Builds the test data once for the Database collection. The constructor drops and recreates both
 * databases, runs the schema scripts found beside the test binaries and inserts the seed rows.
 * Start puts the models back in their first-run state, and Query lets tests read rows directly.
 * Because the data is seeded once and parallelization is off, changes one test makes are still
 * there for the tests that run after it.
 */
using MySql.Data.MySqlClient;
using Persistencia.Database;
using Persistencia.Models;
using System;
using System.Data;
using System.IO;
using System.Reflection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Persistencia.Tests
{
    /// <summary>
    /// Makes cloudsai_sistema and the group database cloudsai_proves anew from the shipped schema on
    /// the local server, and seeds two company groups: the tests sign in as company 2 of group PROVES.
    /// </summary>
    public class TestDatabase
    {
        public const string Key = "clau-proves";

        public TestDatabase()
        {
            // Points the program's connection settings at the local server before any model
            // connects.
            Persistencia.Properties.Settings.Default.db_host = "127.0.0.1";

            // No database is chosen for this connection, since neither database may exist yet.
            Execute(null, "DROP DATABASE IF EXISTS cloudsai_sistema; CREATE DATABASE cloudsai_sistema; DROP DATABASE IF EXISTS cloudsai_proves; CREATE DATABASE cloudsai_proves;");
            Execute("cloudsai_sistema", File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "cloudsai_sistema.sql")));
            Execute("cloudsai_proves", File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "cloudsai_grup.sql")));
            // Company 2 holds the test key and belongs to group 2. User 1 and company 1 belong to
            // group 1, and Biel is the only user with status 2.
            Execute("cloudsai_sistema",
                "INSERT INTO company_groups (id, acronym) VALUES (1, 'ALTRE'), (2, 'PROVES');" +
                "INSERT INTO companies (id, company_group_id, torvavo_api_key) VALUES (1, 1, 'clau-altre'), (2, 2, 'clau-proves');" +
                "INSERT INTO users (id, company_group_id, name, username, status_id) VALUES (1, 1, 'Altre', 'altre', 1), (2, 2, 'Anna', 'anna', 1), (3, 2, 'Biel', 'biel', 2);" +
                "INSERT INTO shifts (id, company_id, name, entry_time, departure_time) VALUES (1, 1, 'General', '08:00', '16:00'), (2, 2, 'Matí', '07:00', '15:00'), (3, 1, 'Altre', '14:00', '22:00');");
            // Entry 2 has a departure reason, entry 3 belongs to Biel, and entry 4 has no
            // departure time.
            Execute("cloudsai_proves",
                "INSERT INTO entries (id, company_id, status_id, user_id, shift_id, date, entry_time, departure_time, departure_reason) VALUES " +
                "(1, 2, 4, 2, 2, '2026-11-02', '07:03', '15:01', NULL), (2, 2, 4, 2, 2, '2026-11-03', '07:00', '11:00', 'Metge'), " +
                "(3, 2, 4, 3, 2, '2026-11-02', '07:00', '15:00', NULL), (4, 2, 5, 2, 1, '2026-11-04', '08:00', NULL, NULL);" +
                "INSERT INTO comments (id, user_id, date, hours, text) VALUES (1, 2, '2026-11-02', 1, 'Reunió'), (2, 2, '2026-11-03', 2, 'Formació');");
        }

        /// <summary>
        /// What a new start of the program has: no list loaded yet, signed in with the company key.
        /// </summary>
        public static void Start()
        {
            // Sets every non-public static field of the four models to null, so nothing loaded by
            // an earlier test carries over.
            foreach (Type model in new[] { typeof(User), typeof(Shift), typeof(Entry), typeof(Comment) })
            {
                foreach (FieldInfo field in model.GetFields(BindingFlags.NonPublic | BindingFlags.Static))
                {
                    field.SetValue(null, null);
                }
            }

            // Signing in comes last; it sets the company and group database that the models then
            // query.
            Connection.Initialize(Key);
        }

        public static DataTable Query(string database, string sql)
        {
            DataTable dataTable = new DataTable();
            // The connection is disposed once the fill ends, and the DataTable keeps its rows.
            using (MySqlConnection connection = Open(database))
            {
                new MySqlDataAdapter(new MySqlCommand(sql, connection)).Fill(dataTable);
            }

            return dataTable;
        }

        private static void Execute(string database, string sql)
        {
            using (MySqlConnection connection = Open(database))
            {
                new MySqlCommand(sql, connection).ExecuteNonQuery();
            }
        }

        private static MySqlConnection Open(string database)
        {
            // Connects with the test account directly rather than through Connection, so reads do
            // not depend on who is signed in.
            MySqlConnection connection = new MySqlConnection($"SERVER=127.0.0.1;DATABASE={database};UID=cloudsai_root;PASSWORD=YOUR_DB_PASSWORD;");
            connection.Open();
            return connection;
        }
    }

    /// <summary>
    /// All tests in the Database collection share one TestDatabase, which is built before the first
    /// of them runs.
    /// </summary>
    [CollectionDefinition("Database")]
    public class DatabaseCollection : ICollectionFixture<TestDatabase>
    {
    }
}
