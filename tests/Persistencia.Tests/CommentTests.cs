/*
 * Checks that comments are inserted, changed and deleted through the Comment model. Each row is
 * read back with a raw query, so the test compares what the table holds, not what the model
 * reports. Every test first calls TestDatabase.Start, which clears what earlier tests loaded and
 * signs in as company 2.
 */
using Persistencia.Models;
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using Xunit;

namespace Persistencia.Tests
{
    [Collection("Database")]
    public class CommentTests
    {
        private static object[] Row(string where)
        {
            // The date is cast to text so it compares as a plain string, and Single makes the test
            // fail if the filter matches no row or several rows.
            return TestDatabase.Query("cloudsai_proves", "SELECT user_id, CAST(date AS CHAR), hours, text FROM comments WHERE " + where).Rows.Cast<DataRow>().Single().ItemArray;
        }

        [Fact]
        public void NewCommentIsSavedAndListed()
        {
            TestDatabase.Start();
            // The list is loaded before the insert, so the later Contains check runs against a
            // list that was already in memory when the comment was saved.
            Comment.GetCollection();

            // Where the decimal mark is a comma, as in Catalan, the hours still reach the database.
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("ca-ES");
            try
            {
                Assert.True(new Comment(0, 2, new DateTime(2026, 12, 3), 1.5f, "Visita al client").Insert());
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }

            // The expected array uses a long for user_id and a float for hours because
            // Assert.Equal compares the boxed values by type as well as by value.
            Assert.Equal(new object[] { 2L, "2026-12-03", 1.5f, "Visita al client" }, Row("date = '2026-12-03'"));
            Assert.Contains(Comment.GetCollection(), comment => comment.Text == "Visita al client");
        }

        [Fact]
        public void ChangedCommentIsSaved()
        {
            TestDatabase.Start();

            Comment comment = Comment.Find(1);
            comment.User = User.Find(3);
            comment.Date = new DateTime(2026, 11, 6);
            comment.Hours = 3;
            comment.Text = "Reunió llarga";
            Assert.True(comment.Update());

            Assert.Equal(new object[] { 3L, "2026-11-06", 3f, "Reunió llarga" }, Row("id = 1"));
        }

        [Fact]
        public void DeletedCommentLeavesDatabaseAndList()
        {
            TestDatabase.Start();

            Assert.True(Comment.Find(2).Delete());

            Assert.Empty(TestDatabase.Query("cloudsai_proves", "SELECT id FROM comments WHERE id = 2").Rows);
            Assert.DoesNotContain(Comment.GetCollection(), comment => comment.Id == 2);
        }
    }
}
