/*
 * Reads and writes group membership rows in MUserGroupDetail, where each row ties a GroupID to a
 * user name. Both list methods join MUserView on that user name, so membership rows with no
 * matching MUserView user are dropped from results. Reads execute through the inherited DBManager.
 * _Add and _Delete only return SQL text for the caller to run.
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
	///MUserGroupDetail
	///警告:此代码是用文件路径预处理器工具生成的。
	///错误维护此类文件通常意味着您会失去所作的任何更改
	///</summary>
	public class MUserGroupDetail : BaseDao
	{

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
		public MUserGroupDetail()
        {     
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="SqlConnectStr">连接字符串</param>
        public MUserGroupDetail(string SqlConnectStr)
        {
            // Only this constructor assigns DBManager here; the list methods need it set before
            // they run.
            DBManager = new DataBaseManager( SqlConnectStr );
        }
        #endregion

        #region 函数


        /// <summary>
        /// 获得MUserGroupDetail的列表
        /// </summary>
        /// <param name="sql">过滤条件</param>
        /// <returns>MUserGroupDetail列表</returns>
        public DataSet GetList(string sql)
        {
            StringBuilder SQLText = new StringBuilder();
            SQLText.AppendLine(" SELECT  ");
            SQLText.AppendLine(" a.[GUID] ");
            SQLText.AppendLine(" ,a.[GroupID] ");
            // The member's stored user name comes back as UserID, and b.UserName holds the same
            // value because the join matches on it.
            SQLText.AppendLine(" ,a.[UserName] as [UserID]");
            SQLText.AppendLine(" ,b.[UserName]");
            SQLText.AppendLine(" ,b.[UserFullName]");
            SQLText.AppendLine(" FROM [dbo].[MUserGroupDetail] a");
            SQLText.AppendLine(" INNER JOIN [dbo].[MUserView] b ON a.[UserName]=b.[UserName]");
            // The fragment follows the join directly, so it must begin with WHERE (or ORDER BY),
            // and it may refer to the aliases a and b.
            SQLText.AppendLine(sql);
            return DBManager.ExecuteDataSet(SQLText.ToString());
        }


        /// <summary>
        /// 获得MUserGroupDetail的列表
        /// </summary>
        /// <param name="Param">入力参数</param>
        /// <returns>MUserGroupDetail列表</returns>
        public DataSet GetList(WorkParameters Param)
        {
            StringBuilder SQLText = new StringBuilder();
            SQLText.AppendLine(" SELECT  ");
            SQLText.AppendLine(" a.[GUID] ");
            SQLText.AppendLine(" ,a.[GroupID] ");
            SQLText.AppendLine(" ,a.[UserName] as [UserID]");
            SQLText.AppendLine(" ,b.[UserName] ");
            SQLText.AppendLine(" ,b.[UserFullName]");
            SQLText.AppendLine(" FROM [dbo].[MUserGroupDetail] a");
            SQLText.AppendLine(" INNER JOIN [dbo].[MUserView] b ON a.[UserName]=b.[UserName]");
            SQLText.AppendLine(" where 1=1 ");
            if(Param.Contains("GUID")) SQLText.AppendLine(" and a.[GUID] = " + Param.GetSqlParam("GUID")); 
            // Filters use alias a because MUserView b also has columns to compare against.
            if(Param.Contains("GroupID")) SQLText.AppendLine(" and a.[GroupID] =" + Param.GetSqlParam("GroupID")); 
            if(Param.Contains("SortColumn"))
            {
                // The sort column is bracketed with any "]" doubled, and the direction is desc
                // only for a trimmed, case-insensitive "desc".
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
            SQLText.AppendLine(" INSERT INTO [MUserGroupDetail] ");
            SQLText.AppendLine(" ( ");
            SQLText.AppendLine(" [GroupID] ");
            SQLText.AppendLine(" ,[UserName]");
            SQLText.AppendLine(" ,[CreateUser]");
            SQLText.AppendLine(" ) ");
            SQLText.AppendLine(" VALUES ");
            SQLText.AppendLine(" ( ");
            SQLText.AppendLine(" " + Param.GetNullSqlParam("GroupID"));          
            // The "UserID" key is written into the UserName column. GroupID and UserID go through
            // GetNullSqlParam, while CreateUser uses GetSqlParam with its own key rather than
            // "User".
            SQLText.AppendLine(" ," + Param.GetNullSqlParam("UserID"));            
            SQLText.AppendLine(" ," + Param.GetSqlParam("CreateUser")); 
            SQLText.AppendLine(" ) ");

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
            SQLText.AppendLine(" delete from [MUserGroupDetail] ");
            SQLText.AppendLine(" where ");
            // A physical delete of one membership row, matched on the GUID converted to
            // nvarchar(40) text.
            SQLText.AppendLine(" convert(nvarchar(40),[GUID]) = " + Param.GetSqlParam("GUID"));
            return SQLText.ToString();
        }

        #endregion

	}
}
