/*
 * Represents a time entry, with its user and shift looked up lazily and a selection flag that
 * raises PropertyChanged for data binding. Static caches hold the loaded rows and the Entry
 * objects built from them. GetCollection builds the objects once, and RefreshCollection always
 * reloads through EntryDB. Both keep only entries whose user has status 1. Insert and Delete clear
 * both caches, while Update refuses any entry that has a departure reason.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;

namespace Persistencia.Models
{
    public class Entry : INotifyPropertyChanged
    {
        private long id;
        private long userId;
        private long shiftId;
        private string departureReason;
        private DateTime date;
        private DateTime entryTime;
        private DateTime? departureTime;
        /// <summary>
        /// The only property that raises PropertyChanged.
        /// </summary>
        private bool isSelected;

        private User user;
        private Shift shift;

        /// <summary>
        /// Shared by all entries. Null means they must be reloaded from EntryDB on the next access.
        /// </summary>
        static DataTable dtEntries;
        static ObservableCollection<Entry> cEntries;

        public Entry(long id, long userId, long shiftId, string departureReason, DateTime date, DateTime entryTime, DateTime? departureTime)
        {
            Id = id;
            UserId = userId;
            ShiftId = shiftId;
            DepartureReason = departureReason;
            Date = date;            
            EntryTime = entryTime;
            DepartureTime = departureTime;
            isSelected = false;
        }

        #region Getters / Setters
        public long Id { get => id; set => id = value; }
        public long UserId { get => userId; set => userId = value; }
        public long ShiftId { get => shiftId; set => shiftId = value; }
        public string DepartureReason { get => departureReason; set => departureReason = value; }
        public DateTime Date { get => date; set => date = value; }
        public DateTime EntryTime { get => entryTime; set => entryTime = value; }
        public DateTime? DepartureTime { get => departureTime; set => departureTime = value; }

        public User User {
            get {
                // The first read calls User.Find, which loads the whole user cache from the system
                // database on its first use.
                if (user == null)
                    user = User.Find(userId);

                return user;
            }
            set {
                userId = value.Id;
                user = value;
            }
        }
        public Shift Shift {
            get {
                // Shift.Find throws if the id is not among the cached shifts, which hold the
                // company's shifts plus id 1.
                if (shift == null)
                    shift = Shift.Find(shiftId);

                return shift;
            }
            set {
                shiftId = value.Id;
                shift = value;
            }
        }

        public string DateString { get => Date.ToString("dd/MM/yyyy"); }
        /// <summary>
        /// Hours and minutes only; this is the exact string EntryDB.Insert stores.
        /// </summary>
        public string EntryTimeString { get => EntryTime.ToString("HH:mm"); }
        /// <summary>
        /// Null while there is no departure time, and it is passed to the insert as it is.
        /// </summary>
        public string DepartureTimeString => DepartureTime?.ToString("HH:mm");

        public bool IsSelected
        {
            get
            {
                return isSelected;
            }

            set
            {
                isSelected = value;
                // Raised after the field changes, so anything bound to IsSelected reads the new
                // value.
                OnPropertyChanged("IsSelected");
            }
        }
        #endregion

        private void OnPropertyChanged(string propertyName)
        {
            // A null event means no subscribers, so nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #region Metodos estáticos
        public static DataTable GetDataTable()
        {
            if (dtEntries == null)
            {
                dtEntries = Database.EntryDB.GetAll();
            }
            
            return dtEntries; 
        }

        /// <summary>
        /// Only the row cache is reset; cEntries keeps its objects until RefreshCollection rebuilds
        /// it.
        /// </summary>
        public static DataTable RefreshDataTable()
        {
            dtEntries = null;
            return GetDataTable();
        }

        public static ObservableCollection<Entry> GetCollection()
        {
            if (cEntries == null)
            {
                cEntries = new ObservableCollection<Entry>();

                DataTable entries = GetDataTable();
                foreach (DataRow entry in entries.Rows)
                {
                    long id = Convert.ToInt64(entry["id"]);
                    long userId = Convert.ToInt64(entry["user_id"]);
                    long shiftId = Convert.ToInt64(entry["shift_id"]);
                    // A NULL reason reads back as an empty string through DBNull.ToString, which
                    // is the value Update requires.
                    string departureReason = entry["departure_reason"].ToString();
                    DateTime date = DateTime.Parse(entry["date"].ToString());
                    DateTime entryTime = DateTime.Parse(entry["entry_time"].ToString());
                    // A NULL departure_time also turns into an empty string, and that case becomes
                    // a null DateTime? rather than a parse error.
                    DateTime? departureTime = entry["departure_time"].ToString() == String.Empty ? null : (DateTime?)DateTime.Parse(entry["departure_time"].ToString());

                    Entry e = new Entry(id, userId, shiftId, departureReason, date, entryTime, departureTime);

                    // Reading e.User can load the user cache. Entries whose user has any status
                    // other than 1 are left out, and a user outside the company group makes
                    // User.Find throw.
                    if(e.User.Status == 1)
                        cEntries.Add(e);
                }
            }

            return cEntries;
        }

        /// <summary>
        /// Unlike GetCollection, this always rebuilds, and it assigns a new collection object, so
        /// code holding the previous instance does not see the reloaded entries.
        /// </summary>
        public static ObservableCollection<Entry> RefreshCollection()
        {
            cEntries = new ObservableCollection<Entry>();

            DataTable entries = RefreshDataTable();
            foreach (DataRow entry in entries.Rows)
            {
                long id = Convert.ToInt64(entry["id"]);
                long userId = Convert.ToInt64(entry["user_id"]);
                long shiftId = Convert.ToInt64(entry["shift_id"]);
                string departureReason = entry["departure_reason"].ToString();
                DateTime date = DateTime.Parse(entry["date"].ToString());
                DateTime entryTime = DateTime.Parse(entry["entry_time"].ToString());
                DateTime? departureTime = entry["departure_time"].ToString() == String.Empty ? null : (DateTime?)DateTime.Parse(entry["departure_time"].ToString());

                Entry e = new Entry(id, userId, shiftId, departureReason, date, entryTime, departureTime);

                if (e.User.Status == 1)
                    cEntries.Add(e);
            }

            return cEntries;
        }

        public static Entry Find(long id)
        {
            // Only the filtered collection is searched, so an entry belonging to a user with
            // another status is not found and First throws.
            return GetCollection().Where(entry => entry.Id == id).First();
        }

        public bool Insert()
        {
            bool inserted = Database.EntryDB.Insert(this);

            // Regenerar la colección de registros
            cEntries = null;
            dtEntries = null;

            return inserted;
        }

        public bool Update()
        {
            // Only an empty-string reason allows the update; a null reason also returns false,
            // though rows loaded from the table never carry null.
            if (DepartureReason != string.Empty)
                return false;

            // The caches are kept, so the cached rows still hold the values read at load time.
            return Database.EntryDB.Update(this);
        }

        public bool Delete()
        {
            bool deleted = Database.EntryDB.Delete(this);

            // Regenerar la colección de registros
            cEntries = null;
            dtEntries = null;

            return deleted;
        }
        #endregion

        public override string ToString()
        {
            // Reading User and Shift may trigger lookups in both caches.
            return $"{Id} / {User.Name} / {Shift.Name} / {EntryTimeString} -> {DepartureTimeString}";
        }
    }
}
