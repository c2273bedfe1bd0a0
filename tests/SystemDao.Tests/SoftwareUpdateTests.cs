/*
 * Tests the software update configuration and update record classes. Both list raw rows, filter by
 * keyed parameters, update, delete and build a two-table grid. For configs, the first grid table
 * keeps the highest enabled version of each process and the second holds every version. For update
 * records, the first table keeps the most recent record per facility.
 */
using System.Data;
using System.Data.SqlClient;
using Xunit;

namespace SystemDao.Tests
{
    public class SoftwareUpdateTests : DbTest
    {
        /// <summary>
        /// Returns the GUID of the first row matching the filter and throws when none match.
        /// </summary>
        private static string Guid(DataTable table, string filter)
        {
            return (string)table.Select(filter)[0]["GUID"];
        }

        [Fact]
        public void ConfigsAreListedGriddedByHighestEnabledVersionFilteredUpdatedAndDeleted()
        {
            MSoftWareUpdateConfig dao = new MSoftWareUpdateConfig(ConnStr);
            // Scanner has three versions with 1.2 disabled. Printer has 2.0 and 10.0. Label has
            // only a disabled version.
            foreach (string[] c in new[] { new[] { "Scanner.exe", "1.0", "1" }, new[] { "Scanner.exe", "1.2", "0" }, new[] { "Scanner.exe", "1.1", "1" }, new[] { "Printer.exe", "2.0", "1" }, new[] { "Printer.exe", "10.0", "1" }, new[] { "Label.exe", "3.0", "0" } })
            {
                Assert.Equal(1, dao.Add(P("ProcessName", c[0], "VersionName", c[1], "EnableFlag", c[2], "SoftWareName", c[0].Replace(".exe", ""), "UpdatePackage", c[1] + ".zip", "DefaultInstallPath", "C:\\Apps", "CreateUser", "1", "User", "admin")));
            }

            // The display text is built from the name, " Ver" and the version.
            Assert.Equal(new[] { "Scanner Ver1.1" }, Col(dao.GetList(" where [VersionName] = '1.1'").Tables[0], "SoftWareNameText"));
            DataSet grid = dao.GetGridList("");
            Assert.Equal(new[] { "Printer.exe", "Scanner.exe" }, Col(grid.Tables[0], "ProcessName"));
            // Printer shows 10.0, although "2.0" sorts higher as plain text. Label has no enabled
            // version and drops out. Scanner's disabled 1.2 is skipped, leaving 1.1.
            Assert.Equal(new[] { "10.0", "1.1" }, Col(grid.Tables[0], "VersionName"));
            // The second table holds every version, enabled or not, grouped by process (Label,
            // Printer, Scanner) with the highest version first.
            Assert.Equal(new[] { "3.0", "10.0", "2.0", "1.2", "1.1", "1.0" }, Col(grid.Tables[1], "VersionName"));
            // The labels are "是" for flag "1" and "否" for "0".
            Assert.Equal(new[] { "否", "是", "是", "否", "是", "是" }, Col(grid.Tables[1], "EnableFlagText"));
            DataTable all = dao.GetList(" ").Tables[0];
            Assert.Equal(Guid(all, "VersionName='1.1'"), grid.Tables[0].Rows[1]["GUID"]);
            Assert.Equal(new[] { "1.1", "1.0" }, Col(dao.GetList(P("ProcessName", "Scanner.exe", "EnableFlag", "1", "SortColumn", "VersionName", "SortType", "desc")).Tables[0], "VersionName"));

            // Enabling 1.2 makes it Scanner's highest enabled version. Deleting 2.0 removes it
            // from both grid tables.
            Assert.Equal(1, dao.Update(P("GUID", Guid(all, "VersionName='1.2'"), "User", "admin", "EnableFlag", "1")));
            Assert.Equal(1, dao.Delete(P("GUID", Guid(all, "VersionName='2.0'"))));
            // The extra condition applies to both tables, so Label vanishes from the second one
            // too.
            grid = dao.GetGridList(" and [ProcessName] <> 'Label.exe'");
            Assert.Equal(new[] { "10.0", "1.2" }, Col(grid.Tables[0], "VersionName"));
            Assert.Equal(new[] { "10.0", "1.2", "1.1", "1.0" }, Col(grid.Tables[1], "VersionName"));
        }

        [Fact]
        public void AConfigWithoutProcessNameIsRefused()
        {
            // Leaving out ProcessName makes the database reject the insert, and the error surfaces
            // as a SqlException.
            Assert.Throws<SqlException>(() => new MSoftWareUpdateConfig(ConnStr).Add(P("VersionName", "1.0", "EnableFlag", "1")));
        }

        [Fact]
        public void UpdateRecordsAreListedGriddedByLatestPerFacilityFilteredUpdatedAndDeleted()
        {
            MUpdateManagement dao = new MUpdateManagement(ConnStr);
            foreach (string[] r in new[] { new[] { "F1", "1.0" }, new[] { "F1", "1.1" }, new[] { "F2", "1.0" } })
            {
                Assert.Equal(1, dao.Add(P("FacilityID", r[0], "ProcessName", "Scanner.exe", "UpdatetVersion", r[1], "Memo", "update", "SoftWareName", "Scanner", "CreateUser", "1", "User", "admin")));
            }

            DataTable f1 = dao.GetList(" where [FacilityID] = 'F1'").Tables[0];
            Assert.Equal(2, f1.Rows.Count);
            DataSet grid = dao.GetGridList("");
            Assert.Equal(new[] { "F1", "F2" }, Col(grid.Tables[0], "FacilityID"));
            Assert.Equal(new[] { "1.1", "1.0" }, Col(grid.Tables[0], "UpdatetVersion"));
            // F1's grid row is the 1.1 record, which was added last.
            Assert.Equal(Guid(f1, "UpdatetVersion='1.1'"), grid.Tables[0].Rows[0]["GUID"]);
            Assert.Equal(new[] { "1.1", "1.0", "1.0" }, Col(grid.Tables[1], "UpdatetVersion"));
            Assert.Equal(new[] { "1.1", "1.0" }, Col(dao.GetList(P("FacilityID", "F1", "ProcessName", "Scanner.exe", "SortColumn", "UpdatetVersion", "SortType", "desc")).Tables[0], "UpdatetVersion"));

            // After 1.0 is updated it becomes F1's grid row. The pick follows the latest change,
            // not the highest version number.
            Assert.Equal(1, dao.Update(P("GUID", Guid(f1, "UpdatetVersion='1.0'"), "User", "admin", "Memo", "rolled back")));
            Assert.Equal(new[] { "1.0" }, Col(dao.GetGridList(" and [FacilityID] = 'F1'").Tables[0], "UpdatetVersion"));
            Assert.Equal(1, dao.Delete(P("GUID", Guid(f1, "UpdatetVersion='1.1'"))));
            // Once 1.1 is deleted, F1's edited 1.0 record and F2's record remain, sorted by
            // facility.
            Assert.Equal(new[] { "rolled back", "update" }, Col(dao.GetList(P("SortColumn", "FacilityID")).Tables[0], "Memo"));
        }
    }
}
