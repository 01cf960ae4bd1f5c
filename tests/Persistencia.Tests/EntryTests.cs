/*
 * Checks that entries are saved, changed and deleted in the group database. Each row is read back
 * with its date and both times cast to text. The seeded entries supply the cases: a user of
 * another group, an open entry, one with a departure reason, and one to delete.
 */
using Persistencia.Models;
using System;
using System.Data;
using System.Linq;
using Xunit;

namespace Persistencia.Tests
{
    [Collection("Database")]
    public class EntryTests
    {
        private static DataRow Row(string where)
        {
            // Times come back as hh:mm:ss text, so seconds given to the model show in the asserts.
            return TestDatabase.Query("cloudsai_proves", "SELECT company_id, status_id, user_id, shift_id, CAST(date AS CHAR) AS date, CAST(entry_time AS CHAR) AS entry_time, CAST(departure_time AS CHAR) AS departure_time FROM entries WHERE " + where).Rows.Cast<DataRow>().Single();
        }

        [Fact]
        public void NewEntryIsOpenUntilItHasADepartureTime()
        {
            TestDatabase.Start();

            // An entry for a user of another group is refused, and the next one is still saved.
            Assert.Throws<InvalidOperationException>(() => new Entry(0, 1, 2, null, new DateTime(2026, 12, 1), DateTime.Parse("07:05"), null).Insert());
            Assert.True(new Entry(0, 2, 2, null, new DateTime(2026, 12, 1), DateTime.Parse("07:05"), null).Insert());
            Assert.True(new Entry(0, 2, 1, null, new DateTime(2026, 12, 2), DateTime.Parse("08:00"), DateTime.Parse("16:30")).Insert());

            DataRow open = Row("date = '2026-12-01'");
            // The stored status follows the departure time: the open entry here has 5, and the
            // closed one below has 4.
            Assert.Equal(new object[] { 2L, 5L, 2L, 2L, "2026-12-01", "07:05:00", DBNull.Value }, open.ItemArray);
            DataRow closed = Row("date = '2026-12-02'");
            Assert.Equal(new object[] { 2L, 4L, 2L, 1L, "2026-12-02", "08:00:00", "16:30:00" }, closed.ItemArray);
        }

        [Fact]
        public void ChangedEntryIsSavedUnlessItHasADepartureReason()
        {
            TestDatabase.Start();

            Entry entry = Entry.Find(1);
            entry.Shift = Shift.Find(1);
            entry.Date = new DateTime(2026, 11, 5);
            entry.EntryTime = DateTime.Parse("08:04:31");
            entry.DepartureTime = null;
            Assert.True(entry.Update());
            // Clearing the departure time puts the row back to status 5, and the seconds of the
            // new entry time are kept.
            Assert.Equal(new object[] { 2L, 5L, 2L, 1L, "2026-11-05", "08:04:31", DBNull.Value }, Row("id = 1").ItemArray);

            Entry withReason = Entry.Find(2);
            withReason.EntryTime = DateTime.Parse("07:00:59");
            // Entry 2 has a departure reason in the seed, so Update returns false and the row
            // keeps its seeded entry time.
            Assert.False(withReason.Update());
            Assert.Equal("07:00:00", Row("id = 2")["entry_time"]);
        }

        [Fact]
        public void DeletedEntryLeavesDatabaseAndList()
        {
            TestDatabase.Start();

            Assert.True(Entry.Find(4).Delete());

            // The deleted entry must be gone both from the table and from the model's list.
            Assert.Empty(TestDatabase.Query("cloudsai_proves", "SELECT id FROM entries WHERE id = 4").Rows);
            Assert.DoesNotContain(Entry.GetCollection(), entry => entry.Id == 4);
        }
    }
}
