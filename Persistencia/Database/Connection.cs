/*
 * Keeps process-wide database settings and two MySQL connections in static state that every DB
 * class reads: "system" for the shared system database and "tenant" for the company's own
 * database. Setup runs in two steps. A key-based Initialize sets TorvavoApiKey and calls
 * GetCredentials, which looks the key up in the system database. GetCredentials then calls the
 * six-argument Initialize with the company id, the group id and a database name built from the
 * group acronym. Until that happens both getters return null, and the DB classes take null as the
 * cue to initialize.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Text;

namespace Persistencia.Database
{
    public class Connection
    {
        private static string host;
        private static string username;
        private static string password;
        private static string database;
        private static long companyId;
        private static long companyGroupId;
        private static string torvavoApiKey;

        /// <summary>
        /// Keyed "system" and "tenant". It stays null until the six-argument Initialize runs, and
        /// that overload replaces it each time.
        /// </summary>
        private static Dictionary<string, MySqlConnection> connections;

        #region Getters / Setters
        public static string Host { get => host; set => host = value; }
        public static string Username { get => username; set => username = value; }
        public static string Password { get => password; set => password = value; }
        public static string Database { get => database; set => database = value; }
        public static long CompanyId { get => companyId; set => companyId = value; }
        public static long CompanyGroupId { get => companyGroupId; set => companyGroupId = value; }
        public static string TorvavoApiKey { get => torvavoApiKey; set => torvavoApiKey = value; }
        #endregion

        /// <summary>
        /// Uses the key saved by StoreKey. When none is saved it returns false and leaves the
        /// connections untouched, so the getters still return null.
        /// </summary>
        public static bool Initialize()
        {
            string torvavoApiKey = Properties.Settings.Default.torvavo_api_key;

            // The setting's default value is an empty string, so an empty string means no key was
            // ever stored.
            if (torvavoApiKey == "")
                return false;

            TorvavoApiKey = torvavoApiKey;

            GetCredentials();

            return true;
        }

        /// <summary>
        /// There is no emptiness check here. An unknown key makes GetCredentials throw, and that
        /// exception reaches the caller.
        /// </summary>
        public static bool Initialize(string torvavoApiKey)
        {
            TorvavoApiKey = torvavoApiKey;
            GetCredentials();
            return true;
        }

        public static bool Initialize(string host, string username, string password, string database, long companyId, long companyGroupId)
        {
            // CONFIGURACIÓ DE CADENES DE CONNEXIÓ
            Host = host;
            Username = username;
            Password = password;
            Database = database;

            CompanyId = companyId;
            CompanyGroupId = companyGroupId;

            // Replacing the dictionary means connection objects handed out earlier are no longer
            // the ones the getters return.
            connections = new Dictionary<string, MySqlConnection>();

            // Conexión del sistema principal
            connections.Add("system", new MySqlConnection("SERVER=" + Host + ";DATABASE=cloudsai_sistema;UID=" + Username + ";PASSWORD=" + Password + ";"));

            // Conexión de la empresa a sistema
            connections.Add("tenant", new MySqlConnection(
                $"SERVER={Host};DATABASE={Database};UID={ Username};PASSWORD={Password};"
            ));

            // Opening and closing each connection once checks that both databases accept these
            // credentials. Any failure returns false, but the fields and the new dictionary stay
            // set.
            try
            {
                connections["system"].Open();
                connections["system"].Close();
                connections["tenant"].Open();
                connections["tenant"].Close();
            } catch (Exception)
            {
                return false;
            }
            

            return true;
        }

        public static void GetCredentials()
        {
            // A separate short-lived connection to the system database is used, since the tenant
            // database name is only known after this lookup.
            MySqlConnection mysqlConnection = new MySqlConnection("SERVER=" + Properties.Settings.Default.db_host + ";DATABASE=cloudsai_sistema;UID=cloudsai_root;PASSWORD=YOUR_DB_PASSWORD;");

            mysqlConnection.Open();

            try
            {
                // The join yields, by column position: 0 the company id, 1 the group id and 2 the
                // group acronym, which the positional reads below depend on.
                MySqlCommand command = new MySqlCommand($"SELECT c.id as 'CompanyId', c.company_group_id as 'CompanyGroupId', cg.acronym as 'CompanyGroupAcronym' FROM companies c JOIN company_groups cg ON (c.company_group_id = cg.id) WHERE c.torvavo_api_key = @TorvavoApiKey", mysqlConnection);
                command.Parameters.AddWithValue("@TorvavoApiKey", TorvavoApiKey);
                MySqlDataReader reader = command.ExecuteReader();

                // A key that matches no company throws here, and the finally block still closes
                // the lookup connection.
                if (!reader.HasRows)
                    throw new Exception("Clau incorrecta");

                // If several companies share the key, only the first row returned is used.
                reader.Read();

                // The tenant database name is a fixed prefix followed by the lower-cased acronym,
                // so the acronym "ABC" yields the prefix plus "abc".
                Initialize(
                    Properties.Settings.Default.db_host,
                    "cloudsai_root",
                    "YOUR_DB_PASSWORD",
                    "cloudsai_" + reader.GetString(2).ToLower(),
                    reader.GetInt64(0),
                    reader.GetInt64(1)
                );
            }
            finally
            {
                mysqlConnection.Close();
            }
        }

        /// <summary>
        /// Returns the same shared object on every call, or null before the dictionary exists.
        /// </summary>
        public static MySqlConnection GetSystemConnection()
        {
            if (connections == null)
                return null;

            return connections["system"];
        }

        /// <summary>
        /// Returns the same shared object on every call, or null before the dictionary exists;
        /// every Comment and Entry query goes through it.
        /// </summary>
        public static MySqlConnection GetTenantConnection()
        {
            if (connections == null)
                return null;

            return connections["tenant"];
        }

        /// <summary>
        /// Saved in user-scoped settings so the parameterless Initialize finds the key on later
        /// runs.
        /// </summary>
        public static void StoreKey(string torvavoApiKey)
        {
            Properties.Settings.Default.torvavo_api_key = torvavoApiKey;
            Properties.Settings.Default.Save();
        }
    }
}
