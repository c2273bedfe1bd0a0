/*
 * Covers users, groups, group membership and group-to-module rights. Users belong to groups by
 * user name, groups are granted modules and buttons, and menu and permission queries resolve what
 * a user may see through those groups. The helpers build data through the data access classes
 * themselves, so each test also depends on their Add methods. A user's password is "pw-" plus the
 * name, which the login test relies on.
 */
using System;
using System.Data;
using System.Linq;
using Xunit;

namespace SystemDao.Tests
{
    public class UserTests : DbTest
    {
        private void AddUsers(params string[] names)
        {
            MUserInfo users = new MUserInfo(ConnStr);
            foreach (string name in names) users.Add(P("UserName", name, "UserFullName", "Full " + name, "Password", "pw-" + name, "CreateUser", "admin"));
        }

        /// <summary>
        /// The group is found again by its full name, so names must be unique within a test.
        /// Members are stored as user names in UserID.
        /// </summary>
        private string AddGroup(string name, params string[] members)
        {
            MUserGroup groups = new MUserGroup(ConnStr);
            groups.Add(P("GroupFullName", name, "CreateUser", "admin"));
            string guid = (string)groups.GetList(" where [GroupFullName] = '" + name + "'").Tables[0].Rows[0]["GUID"];
            foreach (string member in members) new MUserGroupDetail(ConnStr).Add(P("GroupID", guid, "UserID", member, "CreateUser", "admin"));
            return guid;
        }

        private string AddModule(string name, string number, string parent, string type)
        {
            string guid = Guid.NewGuid().ToString();
            new MModule(ConnStr).Add(P("GUID", guid, "ModuleName", name, "ModuleNumber", number, "ParentID", parent, "ModuleType", type, "CreateUser", "admin", "SystemType", "web"));
            return guid;
        }

        [Fact]
        public void GroupsAreListedWithTheirMembersUpdatedAndDeleted()
        {
            AddUsers("u1", "u2");
            string operators = AddGroup("Operators", "u1", "u2");
            AddGroup("Admins", "u1");
            MUserGroup dao = new MUserGroup(ConnStr);

            Assert.Equal(new[] { "Admins", "Operators" }, Col(dao.GetList(" order by [GroupFullName]").Tables[0], "GroupFullName"));
            // A GUID query returns the group in Tables[0] and its members in Tables[1]. "Op%" can
            // only match the group's name here, since every member's full name starts with "Full".
            DataSet ds = dao.GetList(P("GUID", operators, "LUserFullName", "Op%", "SortColumn", "GroupFullName"));
            Assert.Equal(new[] { "Operators" }, Col(ds.Tables[0], "GroupFullName"));
            Assert.Equal(new[] { "u1", "u2" }, Col(ds.Tables[1], "UserID").OrderBy(u => u));
            Assert.Equal(new[] { operators }, Col(ds.Tables[1], "GroupID").Distinct());
            // Without a GUID the pattern still limits the member table to Operators. Admins' row
            // for u1 is not included.
            Assert.Equal(new[] { operators }, Col(dao.GetList(P("LUserFullName", "Op%")).Tables[1], "GroupID").Distinct());

            Assert.Equal(1, dao.Update(P("GUID", operators, "GroupFullName", "Line operators", "UpdateUser", "admin")));
            // A group with no members deletes as one row.
            Assert.Equal(1, dao.Delete(P("GUID", AddGroup("Guests"))));
            Assert.Equal(new[] { "Admins", "Line operators" }, Col(dao.GetList(P("SortColumn", "GroupFullName")).Tables[0], "GroupFullName"));
        }

        [Fact]
        public void MembersAreListedWithUserNamesAddedAndDeleted()
        {
            AddUsers("u1", "u2", "u3");
            string group = AddGroup("Operators", "u2", "u1");
            AddGroup("Admins", "u3");
            MUserGroupDetail dao = new MUserGroupDetail(ConnStr);

            // Each membership row comes with the user's full name.
            DataTable members = dao.GetList(P("GroupID", group, "SortColumn", "UserID", "SortType", "desc")).Tables[0];
            Assert.Equal(new[] { "u2", "u1" }, Col(members, "UserID"));
            Assert.Equal(new[] { "Full u2", "Full u1" }, Col(members, "UserFullName"));
            // 3 membership rows exist across both groups.
            Assert.Equal(3, dao.GetList("").Tables[0].Rows.Count);

            Assert.Equal(1, dao.Delete(P("GUID", (string)members.Rows[0]["GUID"])));
            // The raw condition needs the "a." alias because the query joins user data.
            Assert.Equal(new[] { "u1" }, Col(dao.GetList(" where a.[GroupID] = '" + group + "'").Tables[0], "UserName"));
        }

        [Fact]
        public void RightsAreGrantedReplacedListedAndDeleted()
        {
            string group = AddGroup("Operators");
            string other = AddGroup("Admins");
            MUserGroupRelateModule dao = new MUserGroupRelateModule(ConnStr);

            // The comma list is split into one right per module, so 3 rows are added.
            Assert.Equal(3, dao.Add(P("GroupID", group, "ModuleID", "m1,m2,m3", "CreateUser", "admin")));
            dao.Add(P("GroupID", other, "ModuleID", "m1", "CreateUser", "admin"));
            Assert.Equal(new[] { "m1", "m2", "m3" }, Col(dao.GetList(" where [GroupID] = '" + group + "' order by [ModuleID]").Tables[0], "ModuleID"));
            Assert.Equal(new[] { group, other }, Col(dao.GetList(P("ModuleID", "m1")).Tables[0], "GroupID"));

            // The update deletes the listed rights and adds the new ones. 3 = 2 deleted + 1 added.
            Assert.Equal(3, dao.Update(P("GroupID", group, "DeleteModuleID", "m1,m2", "ModuleID", "m4", "CreateUser", "admin")));
            // Here 1 right is deleted, and an empty ModuleID adds nothing.
            Assert.Equal(1, dao.Update(P("GroupID", group, "DeleteModuleID", "m3", "ModuleID", "", "CreateUser", "admin")));
            DataTable rights = dao.GetList(P("GroupID", group)).Tables[0];
            Assert.Equal(new[] { "m4" }, Col(rights, "ModuleID"));

            Assert.Equal(1, dao.Delete(P("GUID", (string)rights.Rows[0]["GUID"])));
            Assert.Empty(dao.GetList(P("GroupID", group)).Tables[0].Rows);
        }

        [Fact]
        public void MenusAndPermissionsComeThroughTheUsersGroups()
        {
            AddUsers("u1", "u2");
            string system = AddModule("System", "01", "", "0");
            string users = AddModule("Users", "0101", system, "0");
            string save = AddModule("Save", "", users, "1");
            string delete = AddModule("Delete", "", users, "1");
            AddModule("Reports", "02", "", "0");
            string group = AddGroup("Operators", "u1");
            // Operators get System, Users and the Save button, but not Delete.
            new MUserGroupRelateModule(ConnStr).Add(P("GroupID", group, "ModuleID", system + "," + users + "," + save, "CreateUser", "admin"));
            MUserGroupRelateModule dao = new MUserGroupRelateModule(ConnStr);

            // ModuleType "0" keeps menus only, so Save is left out. Each row carries the user's
            // full name.
            DataTable menu = dao.GetCanSeeMenu(P("UserName", "u1", "ModuleType", "0")).Tables[0];
            Assert.Equal(new[] { "System", "Users" }, Col(menu, "ModuleName").OrderBy(n => n));
            Assert.Equal(new[] { "Full u1" }, Col(menu, "UserFullName").Distinct());
            Assert.Equal(new[] { "Users" }, Col(dao.GetCanSeeMenu(P("UserName", "u1", "ModuleNumber", "0101")).Tables[0], "ModuleName"));
            // u2 is in no group and sees no menu.
            Assert.Empty(dao.GetCanSeeMenu(P("UserName", "u2")).Tables[0].Rows);

            // Among the buttons under menu 0101, only the granted Save is returned.
            Assert.Equal(new[] { "Save" }, Col(dao.GetPermissionByCondition(P("UserID", "u1", "ParentNumber", "0101")).Tables[0], "ModuleName"));
            Assert.Equal(new[] { "Users" }, Col(dao.GetPermissionByCondition(P("UserID", "u1", "ParentID", system)).Tables[0], "ModuleName"));
            // Delete exists but was never granted, so no row is returned.
            Assert.Empty(dao.GetPermissionByCondition(P("UserID", "u1", "ModuleName", "Delete")).Tables[0].Rows);
        }

        [Fact]
        public void UsersAreListedFilteredUpdatedDeletedAndCheckedForExistence()
        {
            MUserInfo dao = new MUserInfo(ConnStr);
            AddUsers("zhang", "li");
            Assert.Equal(1, dao.Add(P("UserName", "wang", "Password", "pw", "CreateUser", "admin")));

            // A user added without a full name stores DBNull.
            Assert.Equal(new[] { DBNull.Value }, dao.GetList(" where [UserName] = 'wang'").Tables[0].Rows.Cast<DataRow>().Select(r => r["UserFullName"]));
            Assert.Equal(new[] { "zhang", "wang", "li" }, Col(dao.GetList(P("SortColumn", "UserName", "SortType", "desc")).Tables[0], "UserName"));
            Assert.Equal(new[] { "zhang" }, Col(dao.GetList(P("LUserName", "z", "LUserFullName", "Full")).Tables[0], "UserName"));

            // Updates are keyed by UserName, and the password changes too, as the next query using
            // "new" shows.
            Assert.Equal(1, dao.Update(P("UserName", "li", "UserFullName", "Li Lei", "Password", "new", "UpdateUser", "admin")));
            Assert.Equal(new[] { "Li Lei" }, Col(dao.GetList(P("UserName", "li", "Password", "new")).Tables[0], "UserFullName"));

            // Deletes are keyed by UserName, and CheckExists no longer finds the user.
            Assert.Equal(1, dao.Delete(P("UserName", "zhang")));
            Assert.False(dao.CheckExists(P("UserName", "zhang")));
            Assert.True(dao.CheckExists(P("UserName", "li")));
        }

        [Fact]
        public void LoginGivesUserNameAndFullNameOnlyForTheRightPassword()
        {
            AddUsers("zhang", "li");
            MUserInfo dao = new MUserInfo(ConnStr);

            // Login reads the first row of the table. It returns "name:full name", or ":" when the
            // password or the user does not match.
            Assert.Equal("li:Full li", dao.Login(Credentials("li", "pw-li")));
            Assert.Equal(":", dao.Login(Credentials("li", "pw-zhang")));
            Assert.Equal(":", dao.Login(Credentials("nobody", "pw-li")));
        }

        private static DataTable Credentials(string user, string password)
        {
            DataTable table = new DataTable();
            table.Columns.Add("UserName");
            table.Columns.Add("Password");
            table.Rows.Add(user, password);
            return table;
        }
    }
}
