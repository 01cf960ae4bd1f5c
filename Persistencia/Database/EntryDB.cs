/*
 * Reads and writes the entries table over the shared tenant connection. It uses the same
 * initialize, open, run one command and close-in-finally order as the other DB classes. On insert
 * and update the status is derived from whether the entry has a departure time, and on insert the
 * company comes from Connection rather than from the entry itself. Writes report success when at
 * least one row was affected.
 */
using MySql.Data.MySqlClient;
using Persistencia.Models;
using System.Data;

namespace Persistencia.Database
{
    public class EntryDB
    {
        public static DataTable GetAll()
        {
            // A null connection means setup has not run yet; the parameterless Initialize builds
            // it from the stored key.
            if(Connection.GetTenantConnection() == null)
            {
                Connection.Initialize();
            }

            Connection.GetTenantConnection().Open();

            try
            {
                DataTable dataTable = new DataTable();

                // Newest dates come first, and every column is returned because
                // Entry.GetCollection reads id, user_id, shift_id, departure_reason, date,
                // entry_time and departure_time by name.
                MySqlCommand command = new MySqlCommand(
                    $"SELECT * FROM entries ORDER BY date DESC", 
                    Connection.GetTenantConnection()
                );

                MySqlDataAdapter dataAdapter = new MySqlDataAdapter(command);
                dataAdapter.Fill(dataTable);

                return dataTable;
            }
            finally
            {
                Connection.GetTenantConnection().Close();
            }
        }

        public static bool Insert(Entry entry)
        {
            if (Connection.GetTenantConnection() == null)
            {
                Connection.Initialize();
            }

            Connection.GetTenantConnection().Open();

            try
            {
                // The id is left out so the database assigns it, and departure_reason is left out
                // too.
                MySqlCommand command = new MySqlCommand(
                    $"INSERT INTO entries (company_id, status_id, user_id, shift_id, date, entry_time, departure_time) VALUES (" +
                    $"@CompanyId, " +
                    $"@StatusId, " +
                    $"@UserId, " +
                    $"@ShiftId, " +
                    $"@Date, " +
                    $"@EntryTime, " +
                    $"@DepartureTime)",
                    Connection.GetTenantConnection()
                );

                // The company id is the one found for the key during setup, so inserted rows
                // always belong to that company whatever the entry holds.
                command.Parameters.AddWithValue("@CompanyId", Connection.CompanyId);
                // The status follows the departure time: 5 while DepartureTime is null, 4 once it
                // is set. Update derives it the same way.
                command.Parameters.AddWithValue("@StatusId", entry.DepartureTime == null ? 5 : 4);
                // Reading User and Shift can trigger User.Find and Shift.Find, which throw when
                // the id is not in their cached collections.
                command.Parameters.AddWithValue("@UserId", entry.User.Id);
                command.Parameters.AddWithValue("@ShiftId", entry.Shift.Id);
                command.Parameters.AddWithValue("@Date", entry.Date.ToString("yyyy/MM/dd"));
                // Insert sends hours and minutes only, while Update sends HH:mm:ss, so an inserted
                // entry time of 08:30 is stored with zero seconds.
                command.Parameters.AddWithValue("@EntryTime", entry.EntryTimeString);
                command.Parameters.AddWithValue("@DepartureTime", entry.DepartureTimeString);

                int rows = command.ExecuteNonQuery();

                return rows > 0;
            }
            finally
            {
                Connection.GetTenantConnection().Close();
            }
        }

        public static bool Update(Entry entry)
        {
            if (Connection.GetTenantConnection() == null)
            {
                Connection.Initialize();
            }

            Connection.GetTenantConnection().Open();

            try
            {
                // Only the date, the times, the status and the shift change; company_id and
                // user_id keep their inserted values.
                MySqlCommand command = new MySqlCommand(
                    $"UPDATE entries SET date = @Date, entry_time = @EntryTime, departure_time = @DepartureTime, status_id = @StatusId, shift_id = @ShiftId WHERE id = @Id",
                    Connection.GetTenantConnection()
                );

                command.Parameters.AddWithValue("@Date", entry.Date.ToString("yyyy/MM/dd"));
                command.Parameters.AddWithValue("@EntryTime", entry.EntryTime.ToString("HH:mm:ss"));
                // The null-conditional gives null when there is no departure time, matching the
                // status of 5 on the next line.
                command.Parameters.AddWithValue("@DepartureTime", entry.DepartureTime?.ToString("HH:mm:ss"));
                command.Parameters.AddWithValue("@StatusId", entry.DepartureTime == null ? 5 : 4);
                command.Parameters.AddWithValue("@ShiftId", entry.Shift.Id);
                command.Parameters.AddWithValue("@Id", entry.Id);

                int rows = command.ExecuteNonQuery();

                return rows > 0;
            }
            finally
            {
                Connection.GetTenantConnection().Close();
            }
        }

        public static bool Delete(Entry entry)
        {
            if (Connection.GetTenantConnection() == null)
            {
                Connection.Initialize();
            }

            Connection.GetTenantConnection().Open();

            try
            {
                // Only the entry's Id is used to find the row.
                MySqlCommand command = new MySqlCommand(
                    $"DELETE FROM entries WHERE id = @Id",
                    Connection.GetTenantConnection()
                );

                command.Parameters.AddWithValue("@Id", entry.Id);

                int rows = command.ExecuteNonQuery();

                return rows > 0;
            }
            finally
            {
                Connection.GetTenantConnection().Close();
            }
        }
    }
}
