/*
 * Builds and runs SQL Server queries over the MManagementBody table and nearby department,
 * work-center and node-relation tables. The list and lookup methods send their SQL text to
 * DBManager and return the DataSet it produces. The _Add, _Update and _Delete overrides do not
 * touch the database; they only return a statement string, so the code that calls them decides
 * when it runs. Every query goes through the DBManager field inherited from BaseDao, which only
 * the connection-string constructor assigns here. Several lookups add an Icon column, 'LightStar'
 * or 'BlackStar', to mark rows linked to a given id and sort those rows first.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using CommonData;
using System.Web;


namespace SystemDao //数据层封装SystemDao
{
    ///<summary>
    ///MManagementBody
    ///警告:此代码是用文件路径预处理器工具生成的。
    ///错误维护此类文件通常意味着您会失去所作的任何更改
    ///</summary>
    public class MManagementBody : BaseDao
    {

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public MManagementBody()
        {
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="SqlConnectStr">连接字符串</param>
        public MManagementBody(string SqlConnectStr)
        {
            // This is the only place in this class that sets DBManager; the parameterless
            // constructor leaves it to whatever BaseDao provides, and every query method depends
            // on it.
            DBManager = new DataBaseManager(SqlConnectStr);
        }
        #endregion

        #region 函数


        /// <summary>
        /// 获得MManagementBody的列表
        /// </summary>
        /// <param name="sql">过滤条件</param>
        /// <returns>MManagementBody列表</returns>
        public DataSet GetList(string sql)
        {
            StringBuilder SQLText = new StringBuilder();
            SQLText.AppendLine(" SELECT  ");
            SQLText.AppendLine(" [GUID] ");
            SQLText.AppendLine(" ,[ManagementBodyName] ");
            SQLText.AppendLine(" ,[ManagementBodyNumber] ");
            SQLText.AppendLine(" FROM [dbo].[MManagementBody] ");
            // The caller's fragment is appended unchanged right after the FROM clause, so it must
            // supply its own WHERE, ORDER BY or other clause; an empty string returns every row,
            // including rows whose ValidFlag is not '1'.
            SQLText.AppendLine(sql);
            return DBManager.ExecuteDataSet(SQLText.ToString());
        }


        /// <summary>
        /// 获得MManagementBody的列表
        /// </summary>
        /// <param name="sql">过滤条件</param>
        /// <returns>MManagementBody列表</returns>
        public DataSet GetGridList(string sql)
        {
            StringBuilder SQLText = new StringBuilder();
            SQLText.AppendLine(" SELECT  ");
            SQLText.AppendLine(" [GUID] ");
            SQLText.AppendLine(" ,[ManagementBodyName] ");
            SQLText.AppendLine(" ,[ManagementBodyNumber] ");
            SQLText.AppendLine(" FROM [dbo].[MManagementBody] ");
            // The WHERE ValidFlag = '1' filter is fixed here, so the caller's fragment must begin
            // with AND (or be empty). Its ORDER BY by name is appended after the fragment, so the
            // fragment must not add its own ordering.
            SQLText.AppendLine(" where ");
            SQLText.AppendLine(" [ValidFlag] = '1' ");
            SQLText.AppendLine(sql);
            SQLText.AppendLine(" order by [ManagementBodyName] ");
            return DBManager.ExecuteDataSet(SQLText.ToString());
        }



        /// <summary>
        /// 获得MManagementBody的列表
        /// </summary>
        /// <param name="Param">入力参数</param>
        /// <returns>MManagementBody列表</returns>
        public DataSet GetList(WorkParameters Param)
        {
            StringBuilder SQLText = new StringBuilder();
            SQLText.AppendLine(" SELECT  ");
            SQLText.AppendLine(" [GUID] ");
            SQLText.AppendLine(" ,[ManagementBodyName] ");
            SQLText.AppendLine(" ,[ManagementBodyNumber] ");
            SQLText.AppendLine(" FROM [dbo].[MManagementBody] ");
            SQLText.AppendLine(" where 1=1 ");
            // Converting GUID to nvarchar(40) makes the column compare as text against the value
            // GetSqlParam produces.
            if (Param.Contains("GUID")) SQLText.AppendLine(" and convert(nvarchar(40),[GUID]) = " + Param.GetSqlParam("GUID"));
            if (Param.Contains("ValidFlag")) SQLText.AppendLine(" and [ValidFlag] = " + Param.GetSqlParam("ValidFlag"));
            // The name filter is a prefix match: Function.Quote's output goes between N' and %'.
            // For example, "Ab" becomes like N'Ab%'.
            if (Param.Contains("LManagementBodyName")) SQLText.AppendLine(" and [ManagementBodyName] like N'" + Function.Quote(Param.GetParam("LManagementBodyName")) + "%'");
            if (Param.Contains("SortColumn"))
            {
                // The sort column is wrapped in brackets, and any "]" is doubled so the name stays
                // inside one bracketed identifier: "Na]me" becomes [Na]]me]. SortType is trimmed
                // and compared without regard to case, so " DESC " gives desc, while a missing
                // value or any other value gives asc.
                SQLText.Append(" order by [" + (Param.GetParam("SortColumn") ?? "").Replace("]", "]]") + "] " + (string.Equals((Param.GetParam("SortType") ?? "").Trim(), "desc", StringComparison.OrdinalIgnoreCase) ? "desc" : "asc"));
            }

            return DBManager.ExecuteDataSet(SQLText.ToString());
        }



        /// <summary>
        /// 获得部门列表
        /// </summary>
        /// <param name="id">协力商GUID</param>
        /// <returns>部门列表</returns>
        public DataSet GetDepartmentList(string id)
        {
            StringBuilder SQLText = new StringBuilder();
            SQLText.AppendLine(" select ");
            SQLText.AppendLine(" t.[GUID] ");
            SQLText.AppendLine(" ,t.[DepartmentName] ");
            SQLText.AppendLine(" ,t.[DepartmentNumber] ");
            SQLText.AppendLine(" ,t.[ValidFlag] ");
            // The Icon column is 'BlackStar' when a department has no valid MNodeRelate row
            // linking it to id, and 'LightStar' otherwise.
            SQLText.AppendLine(" ,case t.[Count] ");
            SQLText.AppendLine(" when '0' then 'BlackStar' ");
            SQLText.AppendLine(" else 'LightStar' end as [Icon] ");
            SQLText.AppendLine(" from ( ");
            SQLText.AppendLine(" SELECT  ");
            SQLText.AppendLine(" a.[GUID] ");
            SQLText.AppendLine(" ,a.[DepartmentName] ");
            SQLText.AppendLine(" ,a.[DepartmentNumber] ");
            SQLText.AppendLine(" ,a.[ValidFlag] ");
            SQLText.AppendLine(" ,(Select count(1) from dbo.MNodeRelate ");
            SQLText.AppendLine(" where ");
            // In this lookup, id is the NodeID and the department is the ParentNodeID.
            // GetWorkCenterList uses the opposite direction.
            SQLText.AppendLine(" NodeID='" + Function.Quote(id) + "' and [ParentNodeID] = a.[GUID] and [ValidFlag] = '1') as [Count] ");
            SQLText.AppendLine(" FROM [dbo].[MDepartment] as a ");
            SQLText.AppendLine(" ) as t ");
            SQLText.AppendLine(" where ");
            SQLText.AppendLine(" t.[ValidFlag] = '1' ");
            // Sorting by Count descending puts the linked departments first, then orders by name
            // within each group.
            SQLText.AppendLine(" order by t.[Count] desc,[DepartmentName] ");
            
            return DBManager.ExecuteDataSet(SQLText.ToString());
        }



        /// <summary>
        /// 获得工作中心列表
        /// </summary>
        /// <returns>工作中心列表</returns>
        public DataSet GetWorkCenterList(string id)
        {
            StringBuilder SQLText = new StringBuilder();
            SQLText.AppendLine(" select ");
            SQLText.AppendLine(" t.[GUID] ");
            SQLText.AppendLine(" ,t.[WorkCenterName] ");
            SQLText.AppendLine(" ,t.[WorkCenterNumber] ");
            SQLText.AppendLine(" ,t.[ValidFlag] ");
            SQLText.AppendLine(" ,case t.[Count] ");
            SQLText.AppendLine(" when '0' then 'BlackStar' ");
            SQLText.AppendLine(" else 'LightStar' end as [Icon] ");
            SQLText.AppendLine(" from ( ");
            SQLText.AppendLine(" SELECT  ");
            SQLText.AppendLine(" a.[GUID] ");
            SQLText.AppendLine(" ,a.[WorkCenterName] ");
            SQLText.AppendLine(" ,a.[WorkCenterNumber] ");
            SQLText.AppendLine(" ,a.[ValidFlag] ");
            SQLText.AppendLine(" ,(Select count(1) from dbo.MNodeRelate ");
            SQLText.AppendLine(" where ");
            // Here the work center is the NodeID and id is the ParentNodeID. Count counts valid
            // links from this work center to id.
            SQLText.AppendLine(" NodeID=a.[GUID] and [ParentNodeID] = '" + Function.Quote(id) + "' and [ValidFlag] = '1') as [Count] ");
            SQLText.AppendLine(" ,(Select count(1) from dbo.MNodeRelate  ");
            SQLText.AppendLine(" where  ");
            // EctCount counts valid links from the work center to any parent other than id.
            SQLText.AppendLine(" NodeID=a.[GUID] and [ParentNodeID] <> '" + Function.Quote(id) + "' and [ValidFlag] = '1') as [EctCount]  ");
            SQLText.AppendLine(" FROM [dbo].[MWorkCenter] as a ");
            SQLText.AppendLine(" ) as t ");
            SQLText.AppendLine(" where ");
            SQLText.AppendLine(" t.[ValidFlag] = '1' ");
            // Keeping only EctCount = 0 hides work centers that are already linked to another
            // parent. For example, work center W linked to P2 gets EctCount 1 and is excluded; W
            // linked only to id gets Count 1, EctCount 0 and shows as LightStar; W with no links
            // gets Count 0 and shows as BlackStar.
            SQLText.AppendLine(" and t.[EctCount] = 0 ");
            SQLText.AppendLine(" order by t.[Count] desc,[WorkCenterName] ");
            
            return DBManager.ExecuteDataSet(SQLText.ToString());
        }


        /// <summary>
        /// 新增
        /// </summary>
        /// <param name="Param">入力参数</param>
        /// <returns>Insert语句</returns>
        public override string _Add(WorkParameters Param)
        {
            StringBuilder SQLText = new StringBuilder();
            SQLText.AppendLine(" INSERT INTO [MManagementBody] ");
            SQLText.AppendLine(" ( ");
            SQLText.AppendLine("  [GUID] ");
            SQLText.AppendLine(" , [ManagementBodyName] ");
            SQLText.AppendLine(" , [ManagementBodyNumber] ");
            // Each optional column is added under the same Contains check as its value at the
            // matching place in VALUES, which keeps the two lists the same length and order.
            if (Param.Contains("CreateUser")) SQLText.AppendLine(" , [CreateUser] ");
            if (Param.Contains("UpdateUser")) SQLText.AppendLine(" , [UpdateUser] ");
            SQLText.AppendLine(" ) ");
            SQLText.AppendLine(" VALUES ");
            SQLText.AppendLine(" ( ");
            // newid() generates the GUID in the database, so any GUID in Param is ignored on
            // insert.
            SQLText.AppendLine("  newid()");
            SQLText.AppendLine(" , " + Param.GetSqlParam("ManagementBodyName"));
            SQLText.AppendLine(" , " + Param.GetSqlParam("ManagementBodyNumber"));
            // The CreateUser and UpdateUser keys only decide whether each column is included; both
            // values come from the "User" key.
            if (Param.Contains("CreateUser")) SQLText.AppendLine(" , " + Param.GetSqlParam("User"));
            if (Param.Contains("UpdateUser")) SQLText.AppendLine(" , " + Param.GetSqlParam("User"));
            SQLText.AppendLine(" ) ");
            return SQLText.ToString();
        }



        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="Param">入力参数</param>
        /// <returns>Update语句</returns>
        public override string _Update(WorkParameters Param)
        {
            StringBuilder SQLText = new StringBuilder();
            SQLText.AppendLine(" UPDATE [MManagementBody] ");
            SQLText.AppendLine(" SET  ");
            SQLText.AppendLine(" [UpdateTime] =  getdate()");
            // UpdateTime and UpdateUser are written on every update, so Param needs a "User" entry
            // even when no other column changes.
            SQLText.AppendLine(" ,[UpdateUser] =  " + Param.GetSqlParam("User"));
            if (Param.Contains("ManagementBodyName")) SQLText.AppendLine(" ,[ManagementBodyName] =  " + Param.GetSqlParam("ManagementBodyName"));
            if (Param.Contains("ManagementBodyNumber")) SQLText.AppendLine(" ,[ManagementBodyNumber] =  " + Param.GetSqlParam("ManagementBodyNumber"));
            // TargetManagementBodyGUID goes through GetNullSqlParam, unlike the other columns,
            // which use GetSqlParam.
            if (Param.Contains("TargetManagementBodyGUID")) SQLText.AppendLine(" ,[TargetManagementBodyGUID] =  " + Param.GetNullSqlParam("TargetManagementBodyGUID"));
            if (Param.Contains("ValidFlag")) SQLText.AppendLine(" ,[ValidFlag] =  " + Param.GetSqlParam("ValidFlag"));
            SQLText.AppendLine(" WHERE  ");
            SQLText.AppendLine(" convert(nvarchar(40),[GUID]) =  " + Param.GetSqlParam("GUID"));
            return SQLText.ToString();
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="Param">入力参数</param>
        /// <returns>Delete语句</returns>
        public override string _Delete(WorkParameters Param)
        {
            StringBuilder SQLText = new StringBuilder();
            SQLText.AppendLine(" UPDATE [MManagementBody] ");
            SQLText.AppendLine(" SET  ");
            SQLText.AppendLine(" [UpdateTime] =  getdate()");
            if (Param.Contains("User")) SQLText.AppendLine(" ,[UpdateUser] =  " + Param.GetSqlParam("User"));
            // Delete is a soft delete: it sets ValidFlag to '0' and keeps the row. GetGridList and
            // GetTargetManagementBody then stop returning it, because both filter on ValidFlag =
            // '1'.
            SQLText.AppendLine(" ,[ValidFlag] = '0' ");
            SQLText.AppendLine(" WHERE  ");
            SQLText.AppendLine(" convert(nvarchar(40),[GUID]) =  " + Param.GetSqlParam("GUID"));
            return SQLText.ToString();
        }


        /// <summary>
        /// 获得<移出对象>
        /// </summary>
        /// <param name="id">管理组织GUID</param>
        /// <returns>管理组织列表</returns>
        public DataSet GetTargetManagementBody(string id)
        {
            StringBuilder SQLText = new StringBuilder();
            SQLText.AppendLine(" SELECT  ");
            SQLText.AppendLine(" a.[GUID] ");
            SQLText.AppendLine(" ,a.[ManagementBodyName] ");
            SQLText.AppendLine(" ,a.[ManagementBodyNumber] ");
            // For each valid body a, this counts rows b whose GUID text equals id and whose
            // TargetManagementBodyGUID points at a. A non-zero count marks a as id's current
            // target with 'LightStar'.
            SQLText.AppendLine(" ,case (select count(1) from [dbo].[MManagementBody] as b where convert(nvarchar(50),b.[GUID])='" + Function.Quote(id) + "' and b.[TargetManagementBodyGUID] = a.[GUID]) ");
            SQLText.AppendLine(" when '0' then 'BlackStar'  ");
            SQLText.AppendLine(" else 'LightStar' end as [Icon]  ");
            SQLText.AppendLine(" FROM [dbo].[MManagementBody] as a ");
            SQLText.AppendLine(" where ");
            SQLText.AppendLine(" a.[ValidFlag]='1' ");
            // The ORDER BY repeats the subquery instead of sorting on Icon, so rows are ranked by
            // the numeric count: the target body comes first, then the rest by name.
            SQLText.AppendLine(" order by (select count(1) from [dbo].[MManagementBody] as b where convert(nvarchar(50),b.[GUID])='"+Function.Quote(id)+"' and b.[TargetManagementBodyGUID] = a.[GUID]) desc,a.[ManagementBodyName] ");
            return DBManager.ExecuteDataSet(SQLText.ToString());
        }
        #endregion
    }
}
