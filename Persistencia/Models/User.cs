/*
 * Represents a user, with static caches filled from UserDB.GetAll, which returns the users of the
 * current company group. Find searches that cache. Nothing here clears it, so the users stay as
 * first loaded. Status is kept as a number, and Entry keeps only entries whose user has status 1.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;

namespace Persistencia.Models
{
    public class User
    {
        private long id;
        private string name;
        private string username;
        private long status;

        static DataTable dtUsers;
        static ObservableCollection<User> cUsers;

        public User(long id, string name, string username, long status)
        {
            Id = id;
            Name = name;
            Username = username;
            Status = status;
        }

        public long Id { get => id; set => id = value; }
        public string Name { get => name; set => name = value; }
        public string Username { get => username; set => username = value; }
        public long Status { get => status; set => status = value; }

        public static DataTable GetDataTable()
        {
            if (dtUsers == null)
            {
                dtUsers = Database.UserDB.GetAll();
            }

            return dtUsers;
        }

        public static ObservableCollection<User> GetCollection()
        {
            if (cUsers == null)
            {
                cUsers = new ObservableCollection<User>();

                DataTable users = GetDataTable();
                foreach (DataRow user in users.Rows)
                {
                    // Convert.ToInt64 accepts any numeric column type, unlike the direct casts in
                    // UserDB.Find.
                    cUsers.Add(new User(Convert.ToInt64(user["id"]), user["name"].ToString(), user["username"].ToString(), Convert.ToInt64(user["status_id"])));
                }
            }

            return cUsers;
        }

        public static User Find(long id)
        {
            // First throws when the id is not among the company group's users.
            return GetCollection().Where(user => user.Id == id).First();
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
