/*
 * Exercises the module data access class, where modules form a tree through ParentID. Each menu
 * number extends its parent's number by two digits, and buttons (ModuleType "1") have an empty
 * number. The tests cover list queries that return a module with its buttons, deletes that take
 * descendants along, prefix-indented tree building, copying a subtree under a new number and
 * renumbering a subtree in place.
 */
using System;
using System.Data;
using System.Linq;
using Xunit;

namespace SystemDao.Tests
{
    public class MModuleTests : DbTest
    {
        /// <summary>
        /// The caller supplies the GUID, so parent links can be built without reading rows back.
        /// </summary>
        private string AddModule(MModule dao, string name, string number, string parent, string type = "0")
        {
            string guid = Guid.NewGuid().ToString();
            dao.Add(P("GUID", guid, "ModuleName", name, "ModuleNumber", number, "ParentID", parent, "ModuleType", type, "CreateUser", "admin", "SystemType", "web"));
            return guid;
        }

        /// <summary>
        /// Main 01 > Sub 0101 > Leaf 010101, and a button of Main without a number; Other 02.
        /// </summary>
        private string AddTree(MModule dao)
        {
            string main = AddModule(dao, "Main", "01", "");
            // The inner AddModule call runs first, so Sub exists and its GUID is known before Leaf
            // names it as parent.
            AddModule(dao, "Leaf", "010101", AddModule(dao, "Sub", "0101", main));
            AddModule(dao, "Save", "", main, "1");
            AddModule(dao, "Other", "02", "");
            return main;
        }

        private string[] Numbers(MModule dao, params string[] names)
        {
            DataTable all = dao.GetList("").Tables[0];
            // For each name, this joins the numbers of every row with that name in sorted order. A
            // copied module gives "01,04", and a button plus its copy gives ",". Aggregate throws
            // when a name matches no row.
            return names.Select(n => all.Select("ModuleName='" + n + "'").Select(r => r["ModuleNumber"] as string).OrderBy(x => x).Aggregate((a, b) => a + "," + b)).ToArray();
        }

        [Fact]
        public void ModulesAreListedFilteredWithTheirButtonsUpdatedAndDeletedWithDescendants()
        {
            MModule dao = new MModule(ConnStr);
            string main = AddTree(dao);
            dao.Add(P("ModuleName", "Help", "ModuleNumber", "03", "ParentID", "", "ModuleType", "0", "CreateUser", "admin", "SystemType", "web"));

            Assert.Equal(new[] { "Help", "Other" }, Col(dao.GetList(" where ParentID = '' and [ModuleNumber] > '01' order by [ModuleNumber] desc").Tables[0], "ModuleName"));
            // A GUID query returns two tables: the module in Tables[0] and its buttons in
            // Tables[1].
            DataSet ds = dao.GetList(P("GUID", main));
            Assert.Equal(new[] { "Main" }, Col(ds.Tables[0], "ModuleName"));
            Assert.Equal(new[] { "Save" }, Col(ds.Tables[1], "ModuleName"));
            ds = dao.GetList(P("LModuleName", "O", "LModuleNumber", "01", "SortColumn", "ModuleNumber", "SortType", "desc"));
            Assert.Equal(new[] { "Other" }, Col(ds.Tables[0], "ModuleName"));
            // Other has no buttons, so the second table is empty rather than missing.
            Assert.Empty(ds.Tables[1].Rows);

            Assert.Equal(1, dao.Update(P("GUID", main, "ModuleName", "Main menu", "UpdateUser", "admin")));
            Assert.Equal(new[] { "Main menu" }, Col(dao.GetList(P("GUID", main)).Tables[0], "ModuleName"));

            // 4 rows are affected: Main, Sub, Leaf and the Save button. They are gone from an
            // unfiltered list afterwards, so this delete removes rows.
            Assert.Equal(4, dao.Delete(P("GUID", main)));
            Assert.Equal(new[] { "Other", "Help" }, Col(dao.GetList("").Tables[0], "ModuleName"));
        }

        [Fact]
        public void BuildTreeIndentsEachLevelWithTheGivenPrefix()
        {
            MModule dao = new MModule(ConnStr);
            string a = AddModule(dao, "A", "01", "");
            AddModule(dao, "A1a", "010101", AddModule(dao, "A1", "0101", a));
            AddModule(dao, "A2", "0102", a);
            AddModule(dao, "Button", "", a, "1");
            AddModule(dao, "B", "02", "");

            // The button under A is left out. Each level adds one more copy of the prefix, and
            // children follow their parent directly.
            Assert.Equal(new[] { "A", ">A1", ">>A1a", ">A2", "B" }, Col(dao.BuildTree(">"), "ModuleName"));
        }

        [Fact]
        public void CopyAddCopiesTheSubtreeWithNewGuidsAndRebasedNumbers()
        {
            MModule dao = new MModule(ConnStr);
            string main = AddTree(dao);
            string copy = Guid.NewGuid().ToString();

            // SGUID names the source root and GUID the new root. Numbers are rebased by swapping
            // the source prefix "01" for "04", so 010101 becomes 040101.
            dao.CopyAdd(P("SGUID", main, "GUID", copy, "ModuleNumber", "04", "ParentID", "", "CreateUserID", "admin", "SystemType", "web"));

            Assert.Equal(new[] { "01,04", "0101,0401", "010101,040101", ",", "02" }, Numbers(dao, "Main", "Sub", "Leaf", "Save", "Other"));
            DataTable all = dao.GetList("").Tables[0];
            string sub = (string)all.Select("ModuleNumber='0401'")[0]["GUID"];
            Assert.Equal(copy, all.Select("ModuleNumber='0401'")[0]["ParentID"]);
            Assert.Equal(sub, all.Select("ModuleNumber='040101'")[0]["ParentID"]);
            Assert.Equal(copy, all.Select("ModuleName='Save' and ModuleNumber=''")[0]["ParentID"]);
            // 9 distinct GUIDs means the 5 originals plus 4 copies, each copy with a new GUID.
            Assert.Equal(9, all.Rows.Cast<DataRow>().Select(r => r["GUID"]).Distinct().Count());

            // An unknown source GUID copies nothing, so the count stays at 9.
            dao.CopyAdd(P("SGUID", Guid.NewGuid().ToString(), "GUID", Guid.NewGuid().ToString(), "ModuleNumber", "05"));
            Assert.Equal(9, dao.GetList("").Tables[0].Rows.Count);
        }

        [Fact]
        public void CopyUpdateRenumbersAllDescendants()
        {
            MModule dao = new MModule(ConnStr);
            string main = AddTree(dao);

            // No rows are added. Descendant numbers change prefix, and the button's empty number
            // stays empty.
            dao.CopyUpdate(P("GUID", main, "ModuleNumber", "04", "UpdateUser", "admin"));

            Assert.Equal(new[] { "04", "0401", "040101", "", "02" }, Numbers(dao, "Main", "Sub", "Leaf", "Save", "Other"));
        }
    }
}
