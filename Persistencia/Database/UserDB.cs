/*
 * Reads users from the system database over the shared system connection, using the same
 * initialize, open, query and close-in-finally order as the other DB classes. GetAll returns every
 * user of the current company group. Find builds a single User from one row looked up by id.
 */
using MySql.Data.MySqlClient;
using System.Data;

namespace Persistencia.Database
{
    public class UserDB
    {
        public static DataTable GetAll()
        {
            if (Connection.GetSystemConnection() == null)
            {
                Connection.Initialize();
            }

            Connection.GetSystemConnection().Open();

            try
            {
                DataTable dataTable = new DataTable();
                // The filter is on the company group, not the company, so users of every company
                // in the group are returned.
                MySqlCommand command = new MySqlCommand($"SELECT * FROM users WHERE company_group_id = @id", Connection.GetSystemConnection());
                command.Parameters.AddWithValue("@id", Connection.CompanyGroupId);
                command.Prepare();
                MySqlDataAdapter dataAdapter = new MySqlDataAdapter(command);
                dataAdapter.Fill(dataTable);

                return dataTable;
            }
            finally
            {
                Connection.GetSystemConnection().Close();
            }
        }

        public static Models.User Find(long id)
        {
            if (Connection.GetSystemConnection() == null)
            {
                Connection.Initialize();
            }

            Connection.GetSystemConnection().Open();

            try
            {
                DataTable dataTable = new DataTable();

                // Only the four columns the User constructor needs are selected.
                MySqlCommand command = new MySqlCommand($"SELECT id, name, username, status_id FROM users WHERE id = @id", Connection.GetSystemConnection());
                command.Parameters.AddWithValue("@id", id);

                MySqlDataAdapter dataAdapter = new MySqlDataAdapter(command);
                dataAdapter.Fill(dataTable);

                // An id with no matching user leaves the table empty, so Rows[0] throws. The
                // direct casts require id and status_id to arrive as 64-bit integers, unlike
                // User.GetCollection, which converts them.
                return new Models.User((long)dataTable.Rows[0]["id"], dataTable.Rows[0]["name"].ToString(), dataTable.Rows[0]["username"].ToString(), (long)dataTable.Rows[0]["status_id"]);
            }
            finally
            {
                Connection.GetSystemConnection().Close();
            }
        }
    }
}
