/*
 * Builds and runs SQL over MUpdateManagement rows, where each row records a software version for a
 * FacilityID and ProcessName pair. GetList and GetGridList execute through the inherited
 * DBManager, which only the connection-string constructor assigns here. GetGridList sends two
 * SELECTs in one batch: the latest version for each pair, followed by the full history. The _Add,
 * _Update and _Delete overrides only return statement text for the caller to run, and _Delete
 * removes the row outright.
 */
using System;
using System.Data;
using System.Data.SqlClient ;
using System.Text;
using CommonData;
using System.Web;


namespace SystemDao //数据层封装SystemDao
{
	///<summary>
	///MUpdateManagement
	///警告:此代码是用文件路径预处理器工具生成的。
	///错误维护此类文件通常意味着您会失去所作的任何更改
	///</summary>
	public class MUpdateManagement : BaseDao
	{

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
		public MUpdateManagement()
        {     
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="SqlConnectStr">连接字符串</param>
        public MUpdateManagement(string SqlConnectStr)
        {
            // The parameterless constructor does not set DBManager, so the query methods depend on
            // this constructor or on BaseDao having set it.
            DBManager = new DataBaseManager( SqlConnectStr );
        }
        #endregion

        #region 函数


        /// <summary>
        /// 获得MUpdateManagement的列表
        /// </summary>
        /// <param name="sql">过滤条件</param>
        /// <returns>MUpdateManagement列表</returns>
        public DataSet GetList(string sql)
        {
            StringBuilder SQLText = new StringBuilder();
            SQLText.AppendLine(" SELECT  ");
            SQLText.AppendLine(" [FacilityID] ");
            SQLText.AppendLine(" ,[ProcessName] ");
            SQLText.AppendLine(" ,[UpdatetVersion] ");
            SQLText.AppendLine(" ,[Memo] ");
            SQLText.AppendLine(" ,[GUID] ");
            SQLText.AppendLine(" ,[SoftWareName] ");
            SQLText.AppendLine(" FROM [dbo].[MUpdateManagement] ");
            // The fragment is appended right after FROM and must carry its own WHERE clause; an
            // empty string returns all rows.
            SQLText.AppendLine(sql);
            return DBManager.ExecuteDataSet(SQLText.ToString());
        }


        /// <summary>
        /// 获得MUpdateManagement的列表
        /// </summary>
        /// <param name="sql">过滤条件</param>
        /// <returns>MUpdateManagement列表</returns>
        public DataSet GetGridList(string sql)
        {
            // The batch holds two SELECT statements, so the DataSet comes back with two tables:
            // first the latest version per pair, then every row.
            StringBuilder SQLText = new StringBuilder();
            SQLText.AppendLine(" SELECT ");
            SQLText.AppendLine(" d.[GUID]  ");
            SQLText.AppendLine(" ,c.[FacilityID]  ");
            SQLText.AppendLine(" ,c.[ProcessName]  ");
            SQLText.AppendLine(" ,d.[SoftWareName] ");
            SQLText.AppendLine(" ,isnull(c.[UpdatetVersion],'当前无可用版本') as [UpdatetVersion]  ");
            SQLText.AppendLine(" from ( ");
            SQLText.AppendLine(" 	SELECT   ");
            SQLText.AppendLine(" 	distinct   ");
            SQLText.AppendLine(" 	a.[FacilityID] ");
            SQLText.AppendLine(" 	,a.[ProcessName] ");
            // For each distinct FacilityID and ProcessName pair, this picks the UpdatetVersion of
            // the row with the newest UpdateTime. For example, v1 at t1 and v2 at a later t2 give
            // v2.
            SQLText.AppendLine(" 	,(Select top 1 b.[UpdatetVersion] from [MUpdateManagement] as b where a.[FacilityID] = b.[FacilityID] and a.[ProcessName] = b.[ProcessName] order by b.[UpdateTime] desc) as [UpdatetVersion] ");
            SQLText.AppendLine(" 	FROM [MUpdateManagement] as a  ");
            SQLText.AppendLine(" 	Where 1=1  ");
            // The same caller fragment is inserted here, inside the subquery after Where 1=1, and
            // again in the second SELECT. It must begin with AND and use column names that resolve
            // in both places.
            SQLText.AppendLine(sql);
            SQLText.AppendLine(" ) as c ");
            // The left join goes back to the table to fetch the GUID and SoftWareName of the row
            // holding the latest version. If that version is null, the join finds no row, d's
            // columns are null, and isnull shows the 'no version currently available' text
            // instead. Several rows sharing that version produce several output rows.
            SQLText.AppendLine(" left join [MUpdateManagement] as d  ");
            SQLText.AppendLine(" on c.[FacilityID] = d.[FacilityID]   ");
            SQLText.AppendLine(" and c.[ProcessName] = d.[ProcessName]   ");
            SQLText.AppendLine(" and c.[UpdatetVersion] = d.[UpdatetVersion] ");
            SQLText.AppendLine(" order by c.[FacilityID],c.[ProcessName] ");
            SQLText.AppendLine("  ");
            SQLText.AppendLine(" SELECT  ");
            SQLText.AppendLine(" [FacilityID] ");
            SQLText.AppendLine(" ,[ProcessName] ");
            SQLText.AppendLine(" ,[UpdatetVersion] ");
            SQLText.AppendLine(" ,[UpdateTime] ");
            SQLText.AppendLine(" ,[Memo] ");
            SQLText.AppendLine(" ,[GUID] ");
            SQLText.AppendLine(" ,[SoftWareName] ");
            SQLText.AppendLine(" FROM [dbo].[MUpdateManagement] ");
            SQLText.AppendLine(" where ");
            SQLText.AppendLine(" 1=1 ");
            SQLText.AppendLine(sql);
            // The second table lists the full history, grouped by facility and process, with the
            // newest entry first.
            SQLText.AppendLine(" order by [FacilityID],[ProcessName] asc,[UpdateTime] desc ");

            return DBManager.ExecuteDataSet(SQLText.ToString());
        }


        /// <summary>
        /// 获得MUpdateManagement的列表
        /// </summary>
        /// <param name="Param">入力参数</param>
        /// <returns>MUpdateManagement列表</returns>
        public DataSet GetList(WorkParameters Param)
        {
            StringBuilder SQLText = new StringBuilder();
            SQLText.AppendLine(" SELECT  ");
            SQLText.AppendLine(" [FacilityID] ");
            SQLText.AppendLine(" ,[ProcessName] ");
            SQLText.AppendLine(" ,[UpdatetVersion] ");
            SQLText.AppendLine(" ,[Memo] ");
            SQLText.AppendLine(" ,[GUID] ");
            SQLText.AppendLine(" ,[SoftWareName] ");
            SQLText.AppendLine(" FROM [dbo].[MUpdateManagement] ");
            SQLText.AppendLine(" where 1=1 ");
            // Unlike the update and delete statements, GUID is compared here without conversion to
            // nvarchar.
            if(Param.Contains("GUID")) SQLText.AppendLine(" and [GUID] = " + Param.GetSqlParam("GUID")); 
            if(Param.Contains("FacilityID")) SQLText.AppendLine(" and [FacilityID] = " + Param.GetSqlParam("FacilityID")); 
            if(Param.Contains("ProcessName")) SQLText.AppendLine(" and [ProcessName] = " + Param.GetSqlParam("ProcessName")); 
            if(Param.Contains("SortColumn"))
            {
                // Any "]" in the sort column is doubled so the name stays inside one bracketed
                // identifier. The direction is desc only when the trimmed SortType equals "desc"
                // in any case; otherwise it is asc.
                SQLText.Append(" order by [" + (Param.GetParam("SortColumn") ?? "").Replace("]", "]]") + "] " + (string.Equals((Param.GetParam("SortType") ?? "").Trim(), "desc", StringComparison.OrdinalIgnoreCase) ? "desc" : "asc"));
            }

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
            SQLText.AppendLine(" INSERT INTO [MUpdateManagement] ");
            SQLText.AppendLine(" ( ");
            // Every column is optional, but FacilityID is the only entry written without a leading
            // comma, so FacilityID must be present for both lists to begin with a value rather
            // than a comma.
            if(Param.Contains("FacilityID"))SQLText.AppendLine("  [FacilityID] ");
            if(Param.Contains("ProcessName"))SQLText.AppendLine(" , [ProcessName] ");
            if(Param.Contains("UpdatetVersion"))SQLText.AppendLine(" , [UpdatetVersion] ");
            if(Param.Contains("Memo"))SQLText.AppendLine(" , [Memo] ");
            if(Param.Contains("CreateUser"))SQLText.AppendLine(" , [CreateUser] ");
            if(Param.Contains("UpdateUser"))SQLText.AppendLine(" , [UpdateUser] ");
            // Unlike MManagementBody, the GUID here comes from Param when given; without it, the
            // column is left out of the INSERT.
            if(Param.Contains("GUID"))SQLText.AppendLine(" , [GUID] ");
            if(Param.Contains("SoftWareName"))SQLText.AppendLine(" , [SoftWareName] ");
            SQLText.AppendLine(" ) ");
            SQLText.AppendLine(" VALUES ");
            SQLText.AppendLine(" ( ");
            if(Param.Contains("FacilityID"))SQLText.AppendLine("  " + Param.GetSqlParam("FacilityID"));
            if(Param.Contains("ProcessName"))SQLText.AppendLine(" , " + Param.GetSqlParam("ProcessName"));
            if(Param.Contains("UpdatetVersion"))SQLText.AppendLine(" , " + Param.GetSqlParam("UpdatetVersion"));
            if(Param.Contains("Memo"))SQLText.AppendLine(" , " + Param.GetSqlParam("Memo"));
            // The CreateUser and UpdateUser keys only switch their columns on; both values are
            // read from "User".
            if(Param.Contains("CreateUser"))SQLText.AppendLine(" , " + Param.GetSqlParam("User"));
            if(Param.Contains("UpdateUser"))SQLText.AppendLine(" , " + Param.GetSqlParam("User"));
            if(Param.Contains("GUID"))SQLText.AppendLine(" , " + Param.GetSqlParam("GUID"));
            if(Param.Contains("SoftWareName"))SQLText.AppendLine(" , " + Param.GetSqlParam("SoftWareName"));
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
            SQLText.AppendLine(" UPDATE [MUpdateManagement] ");
            SQLText.AppendLine(" SET  ");
            SQLText.AppendLine(" [UpdateTime] =  getdate()");
            // UpdateTime and UpdateUser are always set, so Param must carry "User". The other
            // columns change only when their keys are present.
            SQLText.AppendLine(" ,[UpdateUser] =  " + Param.GetSqlParam("User"));
            if(Param.Contains("FacilityID"))SQLText.AppendLine(" ,[FacilityID] =  " + Param.GetSqlParam("FacilityID"));
            if(Param.Contains("ProcessName"))SQLText.AppendLine(" ,[ProcessName] =  " + Param.GetSqlParam("ProcessName"));
            if(Param.Contains("UpdatetVersion"))SQLText.AppendLine(" ,[UpdatetVersion] =  " + Param.GetSqlParam("UpdatetVersion"));
            if(Param.Contains("Memo"))SQLText.AppendLine(" ,[Memo] =  " + Param.GetSqlParam("Memo"));
            if(Param.Contains("SoftWareName"))SQLText.AppendLine(" ,[SoftWareName] =  " + Param.GetSqlParam("SoftWareName"));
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
            // A physical delete, matched on the GUID's nvarchar(40) text, unlike the soft delete
            // used for management bodies.
            SQLText.AppendLine(" Delete From [MUpdateManagement] ");
            SQLText.AppendLine(" WHERE  ");
            SQLText.AppendLine(" convert(nvarchar(40),[GUID]) =  " + Param.GetSqlParam("GUID"));
            return SQLText.ToString();
        }

        #endregion

	}
}
