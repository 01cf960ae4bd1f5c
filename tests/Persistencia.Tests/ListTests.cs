/*
 * Checks what the lists hold after a fresh start: the users of the signed-in group, the shifts the
 * model returns, and entries without those of users seeded as inactive.
 */
using Persistencia.Models;
using System.Linq;
using Xunit;

namespace Persistencia.Tests
{
    [Collection("Database")]
    public class ListTests
    {
        [Fact]
        public void WindowsListTheGroupsUsersAndTheCompanysShifts()
        {
            TestDatabase.Start();

            Assert.Equal(new[] { "Anna", "Biel" }, User.GetCollection().Select(user => user.Name));
            // Shift 3 of the seed is not in the list.
            Assert.Equal(new long[] { 1, 2 }, Shift.GetCollection().Select(shift => shift.Id));
        }

        [Fact]
        public void EntriesOfInactiveUsersAreLeftOut()
        {
            TestDatabase.Start();

            var ids = Entry.GetCollection().Select(entry => entry.Id).ToList();

            Assert.Contains(1L, ids);
            // Entry 3 belongs to Biel, who is seeded with status 2, and it stays out of a reloaded
            // list too.
            Assert.DoesNotContain(3L, ids);
            Assert.DoesNotContain(3L, Entry.RefreshCollection().Select(entry => entry.Id));
            // ToString joins the id, user name and shift name with the entry and departure times
            // written as hh:mm.
            Assert.Equal("2 / Anna / Matí / 07:00 -> 11:00", Entry.Find(2).ToString());
        }
    }
}
