/*
 * Represents a comment and keeps two static caches shared by all comments. GetDataTable loads the
 * rows once through CommentDB, GetCollection builds Comment objects from those rows once, and Find
 * searches the objects. Insert and Delete clear both caches so the next GetCollection reloads from
 * the database; Update leaves them in place. The User property is resolved lazily through the User
 * cache.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;

namespace Persistencia.Models
{
    public class Comment
    {
        private long id;
        private long userId;
        private DateTime date;
        private float hours;
        private string text;
        private User user;

        /// <summary>
        /// Null means not yet loaded; both caches are set back to null together after inserts and
        /// deletes.
        /// </summary>
        static DataTable dtComments;
        static ObservableCollection<Comment> cComments;

        public Comment(long id, long userId, DateTime date, float hours, string text)
        {
            Id = id;
            UserId = userId;
            Date = date;
            Hours = hours;
            Text = text;
        }

        public long Id { get => id; set => id = value; }
        public long UserId { get => userId; set => userId = value; }
        public DateTime Date { get => date; set => date = value; }
        public float Hours { get => hours; set => hours = value; }
        public string Text { get => text; set => text = value; }
        /// <summary>
        /// The first read looks the user up in the User cache, and setting it also updates userId
        /// so the two stay in step.
        /// </summary>
        public User User 
        { 
            get 
            {
                if (user == null)
                    user = User.Find(userId);

                return user; 
            } 
            set 
            {
                userId = value.Id;
                user = value;
            } 
        }

        /// <summary>
        /// Day-first for display, whereas CommentDB sends year/month/day.
        /// </summary>
        public string DateString { get => Date.ToString("dd/MM/yyyy"); }

        public static DataTable GetDataTable()
        {
            if (dtComments == null)
            {
                dtComments = Database.CommentDB.GetAll();
            }

            return dtComments;
        }

        public static ObservableCollection<Comment> GetCollection()
        {
            if (cComments == null)
            {
                cComments = new ObservableCollection<Comment>();

                DataTable comments = GetDataTable();
                foreach (DataRow comment in comments.Rows)
                {
                    long id = Convert.ToInt64(comment["id"]);
                    long userId = Convert.ToInt64(comment["user_id"]);
                    // Parsing goes through the value's string form, so the result depends on the
                    // current culture's date format.
                    DateTime date = DateTime.Parse(comment["date"].ToString());
                    // Likewise, the hours are parsed from text, so the current culture's decimal
                    // separator must match how the value is printed.
                    float hours = float.Parse(comment["hours"].ToString());
                    string text = comment["text"].ToString();

                    cComments.Add(new Comment(id, userId, date, hours, text));
                }
            }

            return cComments;
        }

        public static Comment Find(long id)
        {
            // First throws InvalidOperationException when no cached comment has this id.
            return GetCollection().Where(comment => comment.Id == id).First();
        }

        public bool Insert()
        {
            // After the caches are cleared, the next GetCollection builds a new collection that
            // includes this row with its database-assigned id; a collection obtained earlier keeps
            // its old contents.
            bool inserted = Database.CommentDB.Insert(this);

            // Regenerar la colección de comentaris
            cComments = null;
            dtComments = null;

            return inserted;
        }

        public bool Update()
        {
            // Unlike Insert and Delete, no cache is cleared here.
            return Database.CommentDB.Update(this);
        }

        public bool Delete()
        {
            bool deleted = Database.CommentDB.Delete(this);

            // Regenerar la colección de comentaris
            cComments = null;
            dtComments = null;

            return deleted;
        }

        public override string ToString()
        {
            // Reading User.Name may trigger a user lookup if this comment's user was not loaded
            // yet.
            return $"{Id} / {User.Name} / {text} / {DateString} / {Hours}";
        }
    }
}
