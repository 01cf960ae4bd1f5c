/*
 * Represents a shift, with its name and its entry and departure times. Static caches are filled
 * from ShiftDB on first use, and Find searches them. No code here clears those caches, so shifts
 * stay as they were first loaded for the life of the process.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;

namespace Persistencia.Models
{
    public class Shift
    {
        private long id;
        private string name;
        private DateTime entryTime;
        private DateTime departureTime;

        /// <summary>
        /// Null until first requested; after that they are never reset.
        /// </summary>
        static DataTable dtShifts;
        static ObservableCollection<Shift> cShifts;
        
        public Shift(long id, string name, DateTime entryTime, DateTime departureTime)
        {
            Id = id;
            Name = name;
            EntryTime = entryTime;
            DepartureTime = departureTime;
        }

        public long Id { get => id; set => id = value; }
        public string Name { get => name; set => name = value; }
        public DateTime EntryTime { get => entryTime; set => entryTime = value; }
        public DateTime DepartureTime { get => departureTime; set => departureTime = value; }

        public static DataTable GetDataTable()
        {
            if(dtShifts == null)
            {
                dtShifts = Database.ShiftDB.GetAll();
            }

            return dtShifts;
        }

        public static ObservableCollection<Shift> GetCollection()
        {
            if(cShifts == null)
            {
                cShifts = new ObservableCollection<Shift>();

                DataTable shifts = GetDataTable();
                foreach (DataRow shift in shifts.Rows)
                {
                    long id = Convert.ToInt64(shift["id"]);
                    string name = shift["name"].ToString();
                    // The times are parsed from the column's text form. If that text holds only a
                    // time of day, Parse supplies the current date, so only the time part carries
                    // meaning.
                    DateTime entryTime = DateTime.Parse(shift["entry_time"].ToString());
                    DateTime departureTime = DateTime.Parse(shift["departure_time"].ToString());

                    cShifts.Add(new Shift(id, name, entryTime, departureTime));
                }
            }

            return cShifts;
        }

        public static Shift Find(long id)
        {
            // First throws InvalidOperationException when no cached shift has this id.
            return GetCollection().Where(shift => shift.Id == id).First();
        }


        public override string ToString()
        {
            // The name alone, so lists and combo boxes display shifts by name.
            return Name;
        }
    }
}
