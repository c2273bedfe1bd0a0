/*
 * Exercises the organization data access class, whose rows form a tree through ParentID and carry
 * three kind flags. The tests cover list and filter queries, soft deletes by comma-separated GUIDs
 * and a separate SQL builder for descendants. They also cover prefix-indented trees and subtree
 * copies that skip deleted rows. The last test merges organizations with production lines,
 * sequences and assets into one typed tree and checks how each node's kind and parent columns are
 * filled.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using Xunit;

namespace SystemDao.Tests
{
    public class MOrganizationTests : DbTest
    {
        /// <summary>
        /// All three kind flags default to "0", and the number is the upper-cased name.
        /// </summary>
        private string AddOrg(MOrganization dao, string name, string parent, string workCenter = "0", string managementBody = "0", string land = "0")
        {
            string guid = Guid.NewGuid().ToString();
            dao.Add(P("GUID", guid, "OrganizationName", name, "OrganizationNumber", name.ToUpper(), "ParentID", parent, "CreateUser", "admin", "IsWorkCenter", workCenter, "IsManagementBody", managementBody, "IsLand", land));
            return guid;
        }

        [Fact]
        public void OrganizationsAreListedFilteredUpdatedAndSoftDeletedWithDescendants()
        {
            MOrganization dao = new MOrganization(ConnStr);
            string plant = AddOrg(dao, "Plant", "");
            string hall = AddOrg(dao, "Hall", plant);
            AddOrg(dao, "Line", hall);
            string office = AddOrg(dao, "Office", "");
            dao.Add(P("OrganizationName", "Store", "ParentID", "", "IsWorkCenter", "0", "IsManagementBody", "0", "IsLand", "1"));

            // GetList here takes a condition starting with "and", unlike the "where" text used for
            // bodies and modules. Store is listed although it was added with no GUID or number.
            Assert.Equal(new[] { "Plant", "Office", "Store" }, Col(dao.GetList(" and [ParentID] = ''").Tables[0], "OrganizationName"));
            Assert.Equal(new[] { "Plant", "Office", "Hall" }, Col(dao.GetList(P("LOrganizationName", "", "LOrganizationNumber", "LINE", "SortColumn", "OrganizationName", "SortType", "desc")).Tables[0], "OrganizationName"));

            Assert.Equal(1, dao.Update(P("GUID", hall, "OrganizationName", "Hall 1", "UpdateUser", "admin", "IsWorkCenter", "1")));
            DataRow row = dao.GetList(P("GUID", hall)).Tables[0].Rows[0];
            // The flag is read back as the string "1".
            Assert.Equal(new object[] { "Hall 1", "1" }, new[] { row["OrganizationName"], row["IsWorkCenter"] });

            // Both comma-separated GUIDs are soft-deleted, and the result is 2. Hall and Line stay
            // valid although their parent Plant is not, so Delete does not cascade.
            Assert.Equal(2, dao.Delete(P("GUID", office + "," + plant)));
            Assert.Equal(new[] { "Hall 1", "Line", "Store" }, Col(dao.GetList(" and [ValidFlag] = '1'").Tables[0], "OrganizationName"));

            StringBuilder sb = new StringBuilder();
            // The table passed in includes invalid rows, so Plant's children can be found.
            // deleteDetail appends statements to sb, and running them affects 2 rows: Hall and
            // Line.
            dao.deleteDetail(dao.GetList("").Tables[0], plant, ref sb);
            Assert.Equal(2, dao.DBManager.ExecuteNonQuery(sb.ToString()));
            Assert.Equal(new[] { "Store" }, Col(dao.GetList(" and [ValidFlag] = '1'").Tables[0], "OrganizationName"));
        }

        [Fact]
        public void BuildTreeIndentsEachLevelWithTheGivenPrefix()
        {
            MOrganization dao = new MOrganization(ConnStr);
            string a = AddOrg(dao, "A", "");
            AddOrg(dao, "A1a", AddOrg(dao, "A1", a));
            AddOrg(dao, "A2", a);
            AddOrg(dao, "B", "");

            Assert.Equal(new[] { "A", "*A1", "**A1a", "*A2", "B" }, Col(dao.BuildTree("*"), "OrganizationName"));
        }

        [Fact]
        public void CopyAddCopiesTheSubtreeWithNewGuids()
        {
            MOrganization dao = new MOrganization(ConnStr);
            string plant = AddOrg(dao, "Plant", "");
            AddOrg(dao, "Line", AddOrg(dao, "Hall", plant));
            // Closed is soft-deleted before the copy, so it must not be copied.
            dao.Delete(P("GUID", AddOrg(dao, "Closed", plant)));
            string copy = Guid.NewGuid().ToString();

            dao.CopyAdd(P("SGUID", plant, "GUID", copy, "ParentID", "", "CreateUserID", "admin"));

            DataTable all = dao.GetList("").Tables[0];
            // 7 = the 4 originals (Plant, Hall, Line, Closed) plus 3 copies. The deleted Closed is
            // not duplicated.
            Assert.Equal(7, all.Rows.Cast<DataRow>().Select(r => r["GUID"]).Distinct().Count());
            DataRow hall = all.Select("OrganizationName='Hall' and ParentID='" + copy + "'").Single();
            Assert.Single(all.Select("OrganizationName='Line' and ParentID='" + hall["GUID"] + "'"));
            // Both subtrees appear fully indented, and Closed shows in neither.
            Assert.Equal(new[] { "Plant", "*Hall", "**Line", "Plant", "*Hall", "**Line" }, Col(dao.BuildTree("*"), "OrganizationName"));
        }

        [Fact]
        public void ThePlantTreeHoldsOrganizationsByKindLinesSequencesAndAssets()
        {
            MOrganization dao = new MOrganization(ConnStr);
            string plant = AddOrg(dao, "Plant", "");
            AddOrg(dao, "Body", plant, managementBody: "1");
            string center = AddOrg(dao, "Center", plant, workCenter: "1");
            AddOrg(dao, "Land", plant, land: "1");
            // This deleted organization must not show up in the merged tree.
            dao.Delete(P("GUID", AddOrg(dao, "Closed", plant)));
            string line = Guid.NewGuid().ToString(), seq = Guid.NewGuid().ToString(), asset = Guid.NewGuid().ToString();
            Insert("MProductionLine", "GUID", line, "LineName", "Line 1", "LineNumber", "L1", "DepotID", center, "ValidFlag", "1");
            Insert("MSequence", "GUID", seq, "SequenceName", "Seq 1", "LineID", line, "ValidFlag", "1");
            Insert("DAsset", "GUID", Guid.NewGuid().ToString(), "AssetID", asset, "AssetBarcode", "AS-1", "OrganizeID", center, "ProductLine", line, "SeqID", seq, "ValidFlag", "1");
            Insert("DAsset", "GUID", Guid.NewGuid().ToString(), "AssetID", Guid.NewGuid().ToString(), "AssetBarcode", "AS-2", "ParentAssetID", asset, "ValidFlag", "1");

            // Organizations, lines, sequences and assets come back in one table, and Closed is
            // left out.
            DataTable tree = dao.GetAllOrganizationAndOther();

            Assert.Equal(new[] { "Plant", "Body", "Center", "Land", "Line 1", "Seq 1", "AS-1", "AS-2" }, Col(tree, "Name"));
            // An organization's code follows its flag: D00 none, D01 management body, D02 work
            // center, D03 land. Lines, sequences and assets are 1, 2 and 3.
            Assert.Equal(new[] { "D00", "D01", "D02", "D03", "1", "2", "3", "3" }, Col(tree, "NodeType2"));
            // Null parents are mapped to "" so they can be compared. Line, sequence and asset AS-1
            // all sit under the work center, while the child asset AS-2 has no DepotID.
            Assert.Equal(new[] { "", plant, plant, plant, center, center, center, "" }, Col(tree, "DepotID").Select(d => d ?? ""));
            Assert.Equal(new[] { "", "", "", "", "", line, line, "" }, Col(tree, "LineID").Select(d => d ?? ""));
            // AssetID holds the parent asset. AS-2 shows AS-1's AssetID, and AS-1 itself shows "".
            Assert.Equal(new[] { "", "", "", "", "", "", "", asset }, Col(tree, "AssetID"));
        }
    }
}
