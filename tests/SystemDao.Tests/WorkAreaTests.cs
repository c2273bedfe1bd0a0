/*
 * Tests work areas and work centers, which are listed, filtered, updated, soft-deleted and
 * restored by ValidFlag. The product and relation tests insert raw rows and check that related
 * items come first, marked "LightStar", and unrelated valid items follow, marked "BlackStar".
 * Items tied to another parent, or with no valid row, are left out.
 */
using System;
using System.Data;
using Xunit;

namespace SystemDao.Tests
{
    public class WorkAreaTests : DbTest
    {
        [Fact]
        public void WorkAreasAreListedFilteredUpdatedAndSoftDeleted()
        {
            MWorkArea dao = new MWorkArea(ConnStr);
            // Areas are added out of order, so the ordered list below shows the query sorts by
            // number.
            foreach (string n in new[] { "2", "1", "3" }) Assert.Equal(1, dao.Add(P("WorkAreaName", "Area " + n, "WorkAreaNumber", "A0" + n, "User", "admin")));
            DataTable all = dao.GetList(" order by [WorkAreaNumber]").Tables[0];
            Assert.Equal(new[] { "Area 1", "Area 2", "Area 3" }, Col(all, "WorkAreaName"));
            string area1 = (string)all.Rows[0]["GUID"], area2 = (string)all.Rows[1]["GUID"];

            // The number changes along with the name, from A01 to A10.
            Assert.Equal(1, dao.Update(P("GUID", area1, "User", "admin", "WorkAreaName", "Area 1a", "WorkAreaNumber", "A10")));
            Assert.Equal(1, dao.Delete(P("GUID", area2, "User", "admin")));
            Assert.Equal(new[] { "Area 1a", "Area 3" }, Col(dao.GetGridList("").Tables[0], "WorkAreaName"));
            Assert.Equal(new[] { "Area 3", "Area 1a" }, Col(dao.GetList(P("ValidFlag", "1", "LWorkAreaName", "Area", "SortColumn", "WorkAreaName", "SortType", "desc")).Tables[0], "WorkAreaName"));
            // The soft-deleted area is still read back with ValidFlag "0" and keeps its number.
            Assert.Equal(new[] { "A02" }, Col(dao.GetList(P("GUID", area2, "ValidFlag", "0")).Tables[0], "WorkAreaNumber"));
        }

        [Fact]
        public void ProductsAreNamedAndMarkedByOrganization()
        {
            string org = Guid.NewGuid().ToString();
            Insert("tb_productInformation", "allPartNum", "P-100", "chnName", "螺栓");
            Insert("tb_productInformation", "allPartNum", "P-200", "chnName", "螺母");
            // P-100 has two valid templates. P-300 has only an invalid one and no product row.
            Insert("MProductBarcodeTemplate", "ProductID", "P-100", "ValidFlag", "1");
            Insert("MProductBarcodeTemplate", "ProductID", "P-100", "ValidFlag", "1");
            Insert("MProductBarcodeTemplate", "ProductID", "P-200", "ValidFlag", "1");
            Insert("MProductBarcodeTemplate", "ProductID", "P-300", "ValidFlag", "0");
            Insert("DOrganizationProduct", "OrgGUID", org, "ProductID", "P-200", "ValidFlag", "1");
            Insert("DOrganizationProduct", "OrgGUID", Guid.NewGuid().ToString(), "ProductID", "P-100", "ValidFlag", "1");
            MWorkArea dao = new MWorkArea(ConnStr);

            // The product's chnName is returned as ProductName.
            Assert.Equal(new[] { "螺栓" }, Col(dao.GetProductInfo(P("ProductID", "P-100")).Tables[0], "ProductName"));
            // Each product with a valid template appears once, although P-100 has two templates.
            // P-200, linked to org, comes first. P-100 is linked only to another organization and
            // is listed unmarked. P-300 is left out.
            DataTable products = dao.GetProductList(org).Tables[0];
            Assert.Equal(new[] { "P-200", "P-100" }, Col(products, "ProductID"));
            Assert.Equal(new[] { "螺母", "螺栓" }, Col(products, "ProductName"));
            Assert.Equal(new[] { "LightStar", "BlackStar" }, Col(products, "Icon"));
        }

        [Fact]
        public void WorkCentersAreListedFilteredUpdatedAndSoftDeleted()
        {
            MWorkCenter dao = new MWorkCenter(ConnStr);
            foreach (string n in new[] { "2", "1", "3" }) Assert.Equal(1, dao.Add(P("WorkCenterName", "Center " + n, "WorkCenterNumber", "C0" + n, "CreateUser", "1", "UpdateUser", "1", "User", "admin")));
            DataTable all = dao.GetList(" where [WorkCenterNumber] like 'C%' order by [WorkCenterNumber]").Tables[0];
            Assert.Equal(new[] { "Center 1", "Center 2", "Center 3" }, Col(all, "WorkCenterName"));
            string center1 = (string)all.Rows[0]["GUID"], center2 = (string)all.Rows[1]["GUID"];

            Assert.Equal(1, dao.Update(P("GUID", center1, "User", "admin", "WorkCenterName", "Center 1a")));
            Assert.Equal(1, dao.Delete(P("GUID", center2, "User", "admin")));
            Assert.Equal(new[] { "Center 1a", "Center 3" }, Col(dao.GetGridList("").Tables[0], "WorkCenterName"));
            Assert.Equal(new[] { "Center 3", "Center 1a" }, Col(dao.GetList(P("ValidFlag", "1", "LWorkCenterName", "Center", "SortColumn", "WorkCenterName", "SortType", "DESC")).Tables[0], "WorkCenterName"));
            // Setting ValidFlag to "1" brings the deleted center back.
            dao.Update(P("GUID", center2, "User", "admin", "ValidFlag", "1"));
            Assert.Equal(new[] { "C02" }, Col(dao.GetList(P("GUID", center2, "ValidFlag", "1")).Tables[0], "WorkCenterNumber"));
        }

        [Fact]
        public void BodiesAssetsAndLinesAreMarkedByTheirRelationsToAWorkCenter()
        {
            // Neither GUID is added as a work center; the relation rows alone decide the lists.
            string center = Guid.NewGuid().ToString(), elsewhere = Guid.NewGuid().ToString();
            MManagementBody bodies = new MManagementBody(ConnStr);
            foreach (string name in new[] { "Body A", "Body B" }) bodies.Add(P("ManagementBodyName", name, "ManagementBodyNumber", name));
            string bodyB = (string)bodies.GetList(" where [ManagementBodyName] = 'Body B'").Tables[0].Rows[0]["GUID"];
            // Here the center is the NodeID under the body. Assets and lines below are NodeIDs
            // under the center.
            Insert("MNodeRelate", "NodeID", center, "ParentNodeID", bodyB, "ValidFlag", "1");
            // Entries 0 to 2 hold asset GUIDs, and entries 3 to 5 hold line GUIDs.
            string[] ids = new string[6];
            for (int i = 0; i < 3; i++)
            {
                Insert("DAsset", "GUID", ids[i] = Guid.NewGuid().ToString(), "AssetBarcode", "AS-" + i, "AssetName", "Asset " + i, "ValidFlag", "1");
                Insert("MProductionLine", "GUID", ids[i + 3] = Guid.NewGuid().ToString(), "LineNumber", "L" + i, "LineName", "Line " + i, "ValidFlag", "1");
            }
            foreach (int i in new[] { 1, 4 }) Insert("MNodeRelate", "NodeID", ids[i], "ParentNodeID", center, "ValidFlag", "1");
            foreach (int i in new[] { 2, 5 }) Insert("MNodeRelate", "NodeID", ids[i], "ParentNodeID", elsewhere, "ValidFlag", "1");
            // Asset 0's link is invalid, so it should count as unlinked.
            Insert("MNodeRelate", "NodeID", ids[0], "ParentNodeID", center, "ValidFlag", "0");
            MWorkCenter dao = new MWorkCenter(ConnStr);

            DataTable list = dao.GetManagementBodyList(center).Tables[0];
            Assert.Equal(new[] { "Body B", "Body A" }, Col(list, "ManagementBodyName"));
            Assert.Equal(new[] { "LightStar", "BlackStar" }, Col(list, "Icon"));
            // AS-2 belongs to another parent and is left out. AS-0's invalid link leaves it listed
            // as unlinked.
            list = dao.GetAssetList(center).Tables[0];
            Assert.Equal(new[] { "AS-1", "AS-0" }, Col(list, "AssetBarcode"));
            Assert.Equal(new[] { "LightStar", "BlackStar" }, Col(list, "Icon"));
            list = dao.GetProductionLineList(center).Tables[0];
            Assert.Equal(new[] { "Line 1", "Line 0" }, Col(list, "LineName"));
            Assert.Equal(new[] { "LightStar", "BlackStar" }, Col(list, "Icon"));
        }
    }
}
