/*
 * Reads and writes MWorkArea rows and looks up product data. Queries run through the inherited
 * DBManager: GetGridList lists only valid areas, and GetList filters by parameters. GetProductInfo
 * and GetProductList read product names from a table in another database. _Add, _Update and
 * _Delete return SQL text without executing it, and deletion only clears ValidFlag.
 */
using System;
using System.Data;
using CommonData;

namespace SystemDao
{
	/// <summary>
	/// 加工区表
	/// </summary>
	public class MWorkArea:BaseDao
    {
        public MWorkArea()
        { }

        public MWorkArea(string SqlConnectStr)
        {
            // Binds the inherited DBManager to the given connection string.
            DBManager = new DataBaseManager(SqlConnectStr);
        }

        /// <summary>
        /// 查询所有数据
        /// </summary>
        /// <param name="sql"></param>
        /// <returns>数据集</returns>
        public System.Data.DataSet GetList(string sql)
        {
            System.Text.StringBuilder stbSql = new System.Text.StringBuilder();

            stbSql.AppendLine(" SELECT  ");
            stbSql.AppendLine(" [GUID] ");
            stbSql.AppendLine(" ,[WorkAreaName] ");
            stbSql.AppendLine(" ,[WorkAreaNumber] ");
            stbSql.AppendLine(" FROM [dbo].[MWorkArea] ");
            // No WHERE is written, so the fragment supplies its own; inactive rows are included.
            stbSql.AppendLine(sql);

            return DBManager.ExecuteDataSet(stbSql.ToString());
        }

        /// <summary>
        /// 查询所有有效数据
        /// </summary>
        /// <param name="sql"></param>
        /// <returns>数据集</returns>
        public System.Data.DataSet GetGridList(string sql)
        {
            System.Text.StringBuilder stbSql = new System.Text.StringBuilder();

            stbSql.AppendLine(" SELECT  ");
            stbSql.AppendLine(" [GUID] ");
            stbSql.AppendLine(" ,[WorkAreaName] ");
            stbSql.AppendLine(" ,[WorkAreaNumber] ");
            stbSql.AppendLine(" FROM [dbo].[MWorkArea] ");
            stbSql.AppendLine(" where ");
            // Only rows with ValidFlag '1' are returned. The fragment follows this condition, so
            // it must start with AND, and it cannot add an ORDER BY because ordering by
            // WorkAreaName is appended after it.
            stbSql.AppendLine(" [ValidFlag] = '1' ");
            stbSql.AppendLine(sql);
            stbSql.AppendLine(" order by [WorkAreaName] ");

            return DBManager.ExecuteDataSet(stbSql.ToString());
        }

        /// <summary>
        /// 查询所有数据
        /// </summary>
        /// <returns>数据集</returns>
        public System.Data.DataSet GetList(WorkParameters Param)
        {
            System.Text.StringBuilder stbSql = new System.Text.StringBuilder();

            stbSql.AppendLine(" SELECT  ");
            stbSql.AppendLine(" [GUID] ");
            stbSql.AppendLine(" ,[WorkAreaName] ");
            stbSql.AppendLine(" ,[WorkAreaNumber] ");
            stbSql.AppendLine(" FROM [dbo].[MWorkArea] ");
            stbSql.AppendLine(" where 1=1 ");

            if (Param.Contains("GUID"))
                stbSql.AppendLine(" and convert(nvarchar(40),[GUID]) = " + Param.GetSqlParam("GUID"));

            // Unlike GetGridList, inactive rows are returned unless ValidFlag is passed.
            if (Param.Contains("ValidFlag"))
                stbSql.AppendLine(" and [ValidFlag] = " + Param.GetSqlParam("ValidFlag"));

            if (Param.Contains("LWorkAreaName"))
                stbSql.AppendLine(" and [WorkAreaName] like N'" + CommonData.Function.Quote(Param.GetParam("LWorkAreaName")) + "%'");

            if (Param.Contains("SortColumn"))
            {
                // The column is bracketed with any ']' doubled; only a SortType that trims and
                // upper-cases to DESC sorts descending, and anything else sorts ascending.
                stbSql.Append(" order by [" + ("" + Param.GetParam("SortColumn")).Replace("]", "]]") + "] " + (("" + Param.GetParam("SortType")).Trim().ToUpper() == "DESC" ? "DESC" : "ASC"));
            }
            return DBManager.ExecuteDataSet(stbSql.ToString());
        }
        /// <summary>
        /// 获取产品信息
        /// </summary>
        /// <param name="Param">产品编号</param>
        /// <returns>产品名称</returns>
        public System.Data.DataSet GetProductInfo(WorkParameters Param)
        {
            System.Text.StringBuilder stbSql = new System.Text.StringBuilder();

            stbSql.AppendLine(" SELECT  ");
            stbSql.AppendLine(" [chnName] as [ProductName] ");
            // Reads from a table in another database, named by a three-part name, and exposes
            // chnName as ProductName; without ProductID every product name is returned.
            stbSql.AppendLine(" FROM [zfss].[dbo].[tb_productInformation] ");
            stbSql.AppendLine(" where 1=1 ");

            if (Param.Contains("ProductID"))
                stbSql.AppendLine(" and [allPartNum] = " + Param.GetSqlParam("ProductID"));
            return DBManager.ExecuteDataSet(stbSql.ToString());
        }
        public System.Data.DataSet GetProductList(string id)
        {
            System.Text.StringBuilder stbSql = new System.Text.StringBuilder();

            stbSql.AppendLine(" select ");
            // newid() gives each row a fresh GUID on every call, so these ids do not stay the same
            // across calls.
            stbSql.AppendLine(" newid() as [GUID] ");
            stbSql.AppendLine(" ,t.[ProductID] ");
            stbSql.AppendLine(" ,t.[ProductName] ");
            stbSql.AppendLine(" ,case t.[Count] ");
            stbSql.AppendLine(" when '0' then 'BlackStar' ");
            stbSql.AppendLine(" else 'LightStar' end as [Icon] ");
            stbSql.AppendLine(" from ( ");
            stbSql.AppendLine(" SELECT ");
            // DISTINCT collapses templates that share a ProductID, since both subquery columns
            // depend only on ProductID.
            stbSql.AppendLine(" distinct ");
            stbSql.AppendLine(" a.[ProductID] ");
            // ProductName comes from a product-information row whose allPartNum equals the
            // ProductID; if none matches, it is NULL.
            stbSql.AppendLine(" ,(SELECT top 1 [chnName] FROM [zfss].[dbo].[tb_productInformation] where [allPartNum]=a.[ProductID]) as [ProductName] ");
            // Count is the number of valid DOrganizationProduct rows linking this product to the
            // given organization id. The outer query turns a count of 0 into the BlackStar icon
            // and any other count into LightStar, and sorts linked products first.
            stbSql.AppendLine(" ,(Select count(1) from dbo.DOrganizationProduct ");
            stbSql.AppendLine(" where ");
            stbSql.AppendLine(" ProductID=a.[ProductID] and [OrgGUID] = '" + CommonData.Function.Quote(id) + "' and [ValidFlag] = '1') as [Count] ");
            stbSql.AppendLine(" FROM dbo.MProductBarcodeTemplate as a ");
            stbSql.AppendLine(" Where ");
            stbSql.AppendLine(" a.[ValidFlag] = '1' ");
            stbSql.AppendLine(" ) as t ");
            stbSql.AppendLine(" order by t.[Count] desc,[ProductID] ");
            return DBManager.ExecuteDataSet(stbSql.ToString());
        }

        /// <summary>
        /// 新增
        /// </summary>
        /// <param name="Param">参数</param>
        /// <returns></returns>
        public override string _Add(CommonData.WorkParameters Param)
        {
            System.Text.StringBuilder stbSql = new System.Text.StringBuilder();

            stbSql.AppendLine(" INSERT INTO [MWorkArea] ");
            stbSql.AppendLine(" ( ");
            stbSql.AppendLine("  [GUID] ");
            stbSql.AppendLine(" , [WorkAreaName] ");
            stbSql.AppendLine(" , [WorkAreaNumber] ");
            // The User value fills both CreateUser and UpdateUser. The column checks and the value
            // checks use the same key in the same order, so the two lists stay aligned.
            if (Param.Contains("User"))
                stbSql.AppendLine(" , [CreateUser] ");
            if (Param.Contains("User"))
                stbSql.AppendLine(" , [UpdateUser] ");
            stbSql.AppendLine(" ) ");
            stbSql.AppendLine(" VALUES ");
            stbSql.AppendLine(" ( ");
            // The GUID is generated by the database with newid(), so any GUID in Param is ignored.
            stbSql.AppendLine("  newid()");
            stbSql.AppendLine(" , " + Param.GetSqlParam("WorkAreaName"));
            stbSql.AppendLine(" , " + Param.GetSqlParam("WorkAreaNumber"));
            if (Param.Contains("User"))
                stbSql.AppendLine(" , " +Param.GetSqlParam("User"));
            if (Param.Contains("User"))
                stbSql.AppendLine(" , " +Param.GetSqlParam("User"));
            stbSql.AppendLine(" ) ");

            return stbSql.ToString();
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="Param">参数</param>
        /// <returns></returns>
        public override string _Update(CommonData.WorkParameters Param)
        {
            System.Text.StringBuilder stbSql = new System.Text.StringBuilder();

            stbSql.AppendLine(" UPDATE [MWorkArea] ");
            stbSql.AppendLine(" SET  ");
            stbSql.AppendLine(" [UpdateTime] =  getdate()");
            // UpdateUser is written on every update from the User key, whether or not that key is
            // present.
            stbSql.AppendLine(" ,[UpdateUser] =  " + Param.GetSqlParam("User"));

            if (Param.Contains("WorkAreaName"))
                stbSql.AppendLine(" ,[WorkAreaName] =  " + Param.GetSqlParam("WorkAreaName"));
            if (Param.Contains("WorkAreaNumber"))
                stbSql.AppendLine(" ,[WorkAreaNumber] =  " + Param.GetSqlParam("WorkAreaNumber"));
            // Setting ValidFlag here can also restore a row that _Delete has flagged invalid.
            if (Param.Contains("ValidFlag"))
                stbSql.AppendLine(" ,[ValidFlag] =  " + Param.GetSqlParam("ValidFlag"));

            stbSql.AppendLine(" WHERE  ");
            stbSql.AppendLine(" convert(nvarchar(40),[GUID]) =  " + Param.GetSqlParam("GUID"));

            return stbSql.ToString();
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="Param">参数</param>
        /// <returns></returns>
        public override string _Delete(CommonData.WorkParameters Param)
        {
            System.Text.StringBuilder stbSql = new System.Text.StringBuilder();

            stbSql.AppendLine(" UPDATE [MWorkArea] ");
            stbSql.AppendLine(" SET  ");
            stbSql.AppendLine(" [UpdateTime] =  getdate()");
            if (Param.Contains("User"))
                stbSql.AppendLine(" ,[UpdateUser] =  " + Param.GetSqlParam("User"));

                // This line is outside the if above, so ValidFlag is cleared on every call whether
                // or not User is given; the row is kept and only flagged invalid.
                stbSql.AppendLine(" ,[ValidFlag] = '0' ");


            stbSql.AppendLine(" WHERE  ");
            // The row is matched by GUID converted to nvarchar(40), compared as text with the GUID
            // parameter.
            stbSql.AppendLine(" convert(nvarchar(40),[GUID]) =  " + Param.GetSqlParam("GUID"));

            return stbSql.ToString();
        }

    }
}
