/*
 * Runs the management-body data access class against a database. Bodies are added, listed through
 * grid and filter queries, renamed, soft-deleted and restored. Relation rows then link a body to
 * departments, work centers and a target body, and the tests check how each related list orders
 * and marks its rows. Every body is created through AddBody, which pairs Add with a GetList
 * lookup, because the tests need the GUID that the database assigns.
 */
using System;
using System.Data;
using Xunit;

namespace SystemDao.Tests
{
    public class MManagementBodyTests : DbTest
    {
        /// <summary>
        /// Add hands back no key, so the row is found again by its number. Numbers must therefore
        /// be unique within a test, or Rows[0] may be another body. The number is pasted into the
        /// filter text and must not contain a quote.
        /// </summary>
        private string AddBody(MManagementBody dao, string name, string number)
        {
            dao.Add(P("ManagementBodyName", name, "ManagementBodyNumber", number, "CreateUser", "1", "UpdateUser", "1", "User", "admin"));
            return (string)dao.GetList(" where [ManagementBodyNumber] = '" + number + "'").Tables[0].Rows[0]["GUID"];
        }

        [Fact]
        public void BodiesAreListedFilteredUpdatedAndSoftDeleted()
        {
            MManagementBody dao = new MManagementBody(ConnStr);
            // B is inserted before A, so the ascending grid order asserted below comes from the
            // query and not from insertion order.
            string b = AddBody(dao, "Body B", "MB02");
            string a = AddBody(dao, "Body A", "MB01");
            AddBody(dao, "Other", "MB03");

            Assert.Equal(new[] { "Body A", "Body B", "Other" }, Col(dao.GetGridList("").Tables[0], "ManagementBodyName"));
            // The name filter keeps the two names containing "Body" and drops "Other". The sort
            // keys then reverse them to B, A.
            Assert.Equal(new[] { "Body B", "Body A" }, Col(dao.GetList(P("LManagementBodyName", "Body", "SortColumn", "ManagementBodyName", "SortType", "desc")).Tables[0], "ManagementBodyName"));

            Assert.Equal(1, dao.Update(P("GUID", a, "User", "admin", "ManagementBodyName", "Body A1", "TargetManagementBodyGUID", b)));
            Assert.Equal(new[] { "Body A1" }, Col(dao.GetList(P("GUID", a)).Tables[0], "ManagementBodyName"));

            // The delete is soft. B leaves the grid, but a ValidFlag "0" query still returns it.
            Assert.Equal(1, dao.Delete(P("GUID", b, "User", "admin")));
            Assert.Equal(new[] { "Body A1", "Other" }, Col(dao.GetGridList("").Tables[0], "ManagementBodyName"));
            Assert.Equal(new[] { "Body B" }, Col(dao.GetList(P("ValidFlag", "0")).Tables[0], "ManagementBodyName"));

            // Setting ValidFlag back to "1" restores B, so the grid condition counts all three
            // again. That condition starts with "and", not "where".
            dao.Update(P("GUID", b, "User", "admin", "ValidFlag", "1"));
            Assert.Equal(3, dao.GetGridList(" and [ManagementBodyNumber] like 'MB%'").Tables[0].Rows.Count);
        }

        [Fact]
        public void DepartmentsWorkCentersAndTargetsAreMarkedByTheirRelations()
        {
            MManagementBody dao = new MManagementBody(ConnStr);
            string body = AddBody(dao, "Body A", "MB01");
            string target = AddBody(dao, "Body T", "MB02");
            AddBody(dao, "Body C", "MB03");
            dao.Update(P("GUID", body, "User", "admin", "TargetManagementBodyGUID", target));
            string[] depts = { Guid.NewGuid().ToString(), Guid.NewGuid().ToString(), Guid.NewGuid().ToString() };
            Insert("MDepartment", "GUID", depts[0], "DepartmentName", "Assembly", "DepartmentNumber", "D1", "ValidFlag", "1");
            Insert("MDepartment", "GUID", depts[1], "DepartmentName", "Welding", "DepartmentNumber", "D2", "ValidFlag", "1");
            Insert("MDepartment", "GUID", depts[2], "DepartmentName", "Closed", "DepartmentNumber", "D3", "ValidFlag", "0");
            // This relation row has the body as NodeID and the department as ParentNodeID. Work
            // centers below are linked the other way round, as NodeID under the body.
            Insert("MNodeRelate", "NodeID", body, "ParentNodeID", depts[1], "ValidFlag", "1");
            MWorkCenter centers = new MWorkCenter(ConnStr);
            foreach (string name in new[] { "WC1", "WC2", "WC3" }) centers.Add(P("WorkCenterName", name, "WorkCenterNumber", name));
            DataTable wc = centers.GetList(" order by [WorkCenterName]").Tables[0];
            Insert("MNodeRelate", "NodeID", (string)wc.Rows[1]["GUID"], "ParentNodeID", body, "ValidFlag", "1");
            // WC3 hangs under the target body, not under body, so it must appear as unrelated in
            // body's list.
            Insert("MNodeRelate", "NodeID", (string)wc.Rows[2]["GUID"], "ParentNodeID", target, "ValidFlag", "1");

            // Related rows come first as LightStar, then the other valid rows as BlackStar. The
            // department "Closed" has ValidFlag "0" and is left out.
            DataTable departments = dao.GetDepartmentList(body).Tables[0];
            Assert.Equal(new[] { "Welding", "Assembly" }, Col(departments, "DepartmentName"));
            Assert.Equal(new[] { "LightStar", "BlackStar" }, Col(departments, "Icon"));
            DataTable workCenters = dao.GetWorkCenterList(body).Tables[0];
            Assert.Equal(new[] { "WC2", "WC1" }, Col(workCenters, "WorkCenterName"));
            Assert.Equal(new[] { "LightStar", "BlackStar" }, Col(workCenters, "Icon"));
            // The chosen target comes first and is marked. The body itself and Body C follow as
            // unmarked candidates.
            DataTable targets = dao.GetTargetManagementBody(body).Tables[0];
            Assert.Equal(new[] { "Body T", "Body A", "Body C" }, Col(targets, "ManagementBodyName"));
            Assert.Equal(new[] { "LightStar", "BlackStar", "BlackStar" }, Col(targets, "Icon"));
        }
    }
}
