/*
 * Loads shifts from the system database over the shared system connection, opened and closed
 * around a single query. The result holds the current company's shifts plus the row whose id is 1.
 */
using MySql.Data.MySqlClient;
using System.Data;

namespace Persistencia.Database
{
    public class ShiftDB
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
                // The company id comes from the key lookup in Connection, so shifts of other
                // companies are excluded, apart from the row with id 1.
                MySqlCommand command = new MySqlCommand($"SELECT * FROM shifts WHERE company_id = @id OR id = 1", Connection.GetSystemConnection());
                command.Parameters.AddWithValue("@id", Connection.CompanyId);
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
    }
}
