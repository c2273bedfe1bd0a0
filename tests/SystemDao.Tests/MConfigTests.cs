using System.Data;
using System.Data.SqlClient;
using Xunit;

namespace SystemDao.Tests
{
    public class MConfigTests : DbTest
    {
        [Fact]
        public void SettingsAreListedFilteredSortedUpdatedAndDeleted()
        {
            MConfig dao = new MConfig(ConnStr);
            Assert.Equal(1, dao.Add(P("ConfigName", "MailHost", "ConfigValue", "mail.local", "CreateUser", "admin")));
            Assert.Equal(1, dao.Add(P("ConfigName", "MailPort", "ConfigValue", "25", "CreateUser", "admin")));
            // The quote in O'Neill must survive as text; GetSqlParam doubles it inside the
            // literal.
            dao.Add(P("ConfigName", "Plant", "ConfigValue", "O'Neill", "CreateUser", "admin"));

            Assert.Equal(new[] { "O'Neill" }, Col(dao.GetList(" where [ConfigName] = 'Plant'").Tables[0], "ConfigValue"));
            // Both Mail settings match LConfigName, and desc puts MailPort before MailHost.
            DataTable mail = dao.GetList(P("LConfigName", "Mail", "SortColumn", "ConfigName", "SortType", "desc")).Tables[0];
            Assert.Equal(new[] { "MailPort", "MailHost" }, Col(mail, "ConfigName"));
            // Only mail.local holds "mail", so MailHost alone is listed.
            Assert.Equal(new[] { "MailHost" }, Col(dao.GetList(P("LConfigValue", "mail", "SortColumn", "ConfigName")).Tables[0], "ConfigName"));

            // Row 0 of the desc list is MailPort.
            string port = (string)mail.Rows[0]["GUID"];
            Assert.Equal(1, dao.Update(P("GUID", port, "ConfigValue", "587", "UpdateUser", "admin")));
            Assert.Equal(new[] { "587" }, Col(dao.GetList(P("GUID", port)).Tables[0], "ConfigValue"));

            // Rows[1] is MailHost, so MailPort and Plant remain.
            Assert.Equal(1, dao.Delete(P("GUID", (string)mail.Rows[1]["GUID"])));
            Assert.Equal(new[] { "MailPort", "Plant" }, Col(dao.GetList(" order by [ConfigName]").Tables[0], "ConfigName"));
        }

        [Fact]
        public void AFilterTheDatabaseRefusesRaisesSqlException()
        {
            // SQLite's refusal reaches SqlClient as an error token, which it raises as
            // SqlException.
            SqlException e = Assert.Throws<SqlException>(() => new MConfig(ConnStr).GetList(" where [NoSuchColumn] = 1"));
            Assert.Contains("no such column: NoSuchColumn", e.Message);
        }
    }
}
