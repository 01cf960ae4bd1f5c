/*
 * Checks sign-in by company key. A known key sets the company, its group and the group database,
 * an unknown key throws, and a key kept in settings signs in again without being passed.
 */
using Persistencia.Database;
using System;
using Xunit;

namespace Persistencia.Tests
{
    [Collection("Database")]
    public class ConnectionTests
    {
        [Fact]
        public void KeyPicksCompanyAndGroupDatabase()
        {
            Assert.True(Connection.Initialize(TestDatabase.Key));

            Assert.Equal(2, Connection.CompanyId);
            Assert.Equal(2, Connection.CompanyGroupId);
            Assert.Equal("cloudsai_proves", Connection.Database);
            // System data comes from cloudsai_sistema, while tenant data comes from the database
            // of the key's group.
            Assert.Equal("cloudsai_sistema", Connection.GetSystemConnection().Database);
            Assert.Equal("cloudsai_proves", Connection.GetTenantConnection().Database);
        }

        [Fact]
        public void WrongKeyIsRefused()
        {
            Exception exception = Assert.Throws<Exception>(() => Connection.Initialize("clau-falsa"));

            Assert.Equal("Clau incorrecta", exception.Message);
        }

        [Fact]
        public void StoredKeySignsInAgain()
        {
            Connection.Initialize("clau-altre");
            Connection.StoreKey(TestDatabase.Key);
            // Reload rereads the saved settings, so the sign-in below uses the persisted key and
            // not a value held only in memory.
            Persistencia.Properties.Settings.Default.Reload();

            Assert.True(Connection.Initialize());
            Assert.Equal(2, Connection.CompanyId);

            Connection.StoreKey("");
            Assert.False(Connection.Initialize());
        }
    }
}
