/*
 * Reads and writes rows of the comments table over the single tenant connection that Connection
 * shares with the other DB classes. Each method follows the same order: build the connections
 * through Connection.Initialize() if none exist yet, open the shared connection, run one command,
 * and close it in a finally block. Writes bind every value as a parameter. They report success
 * when at least one row was affected.
 */
using MySql.Data.MySqlClient;
using Persistencia.Models;
using System.Data;

namespace Persistencia.Database
{
    public class CommentDB
    {
        public static DataTable GetAll()
        {
            // A null tenant connection means the connections were never built, so the
            // parameterless Initialize reads the stored key and sets them up through
            // GetCredentials.
            if (Connection.GetTenantConnection() == null)
            {
                Connection.Initialize();
            }

            // The same connection object serves every DB class, so it has to be closed again
            // before anyone else opens it; the finally block below guarantees that.
            Connection.GetTenantConnection().Open();

            try
            {
                DataTable dataTable = new DataTable();

                // Newest dates come first, and every column is returned because
                // Comment.GetCollection reads id, user_id, date, hours and text by name.
                MySqlCommand command = new MySqlCommand(
                    $"SELECT * FROM comments ORDER BY date DESC", 
                    Connection.GetTenantConnection()
                );

                MySqlDataAdapter dataAdapter = new MySqlDataAdapter(command);
                // With no comments in the table, Fill leaves an empty table rather than null.
                dataAdapter.Fill(dataTable);

                return dataTable;
            }
            finally
            {
                Connection.GetTenantConnection().Close();
            }
        }

        public static bool Insert(Comment comment)
        {
            if (Connection.GetTenantConnection() == null)
            {
                Connection.Initialize();
            }

            Connection.GetTenantConnection().Open();

            try
            {
                // The id column is left out so the database assigns it; the Comment object's Id is
                // not updated with the new value.
                MySqlCommand command = new MySqlCommand(
                    $"INSERT INTO comments (text, hours, date, user_id) VALUES (@Text, @Hours, @Date, @UserId)",
                    Connection.GetTenantConnection()
                );

                command.Parameters.AddWithValue("@Text", comment.Text);
                command.Parameters.AddWithValue("@Hours", comment.Hours);
                // Only the date part is sent, in year/month/day order, so any time of day stored
                // in Date is dropped.
                command.Parameters.AddWithValue("@Date", comment.Date.ToString("yyyy/MM/dd"));
                command.Parameters.AddWithValue("@UserId", comment.UserId);

                int rows = command.ExecuteNonQuery();

                // ExecuteNonQuery returns the number of affected rows, so one inserted row gives
                // true.
                return rows > 0;
            }
            finally
            {
                Connection.GetTenantConnection().Close();
            }
        }

        public static bool Update(Comment comment)
        {
            if (Connection.GetTenantConnection() == null)
            {
                Connection.Initialize();
            }

            Connection.GetTenantConnection().Open();

            try
            {
                // Rows are matched only by Id, so a comment whose Id is not in the table affects
                // zero rows and the method returns false.
                MySqlCommand command = new MySqlCommand(
                    $"UPDATE comments SET text = @Text, hours = @Hours, date = @Date, user_id = @UserId WHERE id = @Id",
                    Connection.GetTenantConnection()
                );

                command.Parameters.AddWithValue("@Text", comment.Text);
                command.Parameters.AddWithValue("@Hours", comment.Hours);
                command.Parameters.AddWithValue("@Date", comment.Date.ToString("yyyy/MM/dd"));
                command.Parameters.AddWithValue("@UserId", comment.UserId);
                command.Parameters.AddWithValue("@Id", comment.Id);

                int rows = command.ExecuteNonQuery();

                return rows > 0;
            }
            finally
            {
                Connection.GetTenantConnection().Close();
            }
        }

        public static bool Delete(Comment comment)
        {
            if (Connection.GetTenantConnection() == null)
            {
                Connection.Initialize();
            }

            Connection.GetTenantConnection().Open();

            try
            {
                // Only the comment's Id is used; the other fields may hold anything.
                MySqlCommand command = new MySqlCommand(
                    $"DELETE FROM comments WHERE id = @Id",
                    Connection.GetTenantConnection()
                );

                command.Parameters.AddWithValue("@Id", comment.Id);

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
