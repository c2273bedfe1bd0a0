/*
 * Manages which modules each user group may use through MUserGroupRelateModule rows, one per
 * GroupID and ModuleID pair. _Add and _Update take comma-separated module id lists and expand them
 * into several statements in one returned batch string, which the caller runs. The two permission
 * queries join modules through group links and group membership to MUserView. In this way they
 * answer which modules a given user can reach. Queries execute through the inherited DBManager,
 * which this constructor assigns.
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
	///MUserGroupRelateModule
	///警告:此代码是用文件路径预处理器工具生成的。
	///错误维护此类文件通常意味着您会失去所作的任何更改
	///</summary>
	public class MUserGroupRelateModule : BaseDao
	{

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
		public MUserGroupRelateModule()
        {     
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="SqlConnectStr">连接字符串</param>
        public MUserGroupRelateModule(string SqlConnectStr)
        {
            // The parameterless constructor leaves DBManager to BaseDao, so the query methods need
            // this constructor or a DBManager set elsewhere.
            DBManager = new DataBaseManager( SqlConnectStr );
        }
        #endregion

        #region 函数


        /// <summary>
        /// 获得MUserGroupRelateModule的列表
        /// </summary>
        /// <param name="sql">过滤条件</param>
        /// <returns>MUserGroupRelateModule列表</returns>
        public DataSet GetList(string sql)
        {
            StringBuilder SQLText = new StringBuilder();
            SQLText.AppendLine(" SELECT  ");
            SQLText.AppendLine(" [GUID] ");
            SQLText.AppendLine(" ,[GroupID] ");
            SQLText.AppendLine(" ,[ModuleID] ");
            SQLText.AppendLine(" FROM [dbo].[MUserGroupRelateModule] ");
            // The fragment follows FROM unchanged and must supply its own WHERE clause.
            SQLText.AppendLine(sql);
            return DBManager.ExecuteDataSet(SQLText.ToString());
        }


        /// <summary>
        /// 获得MUserGroupRelateModule的列表
        /// </summary>
        /// <param name="Param">入力参数</param>
        /// <returns>MUserGroupRelateModule列表</returns>
        public DataSet GetList(WorkParameters Param)
        {
            StringBuilder SQLText = new StringBuilder();
            SQLText.AppendLine(" SELECT  ");
            SQLText.AppendLine(" [GUID] ");
            SQLText.AppendLine(" ,[GroupID] ");
            SQLText.AppendLine(" ,[ModuleID] ");
            SQLText.AppendLine(" FROM [dbo].[MUserGroupRelateModule]");
            SQLText.AppendLine(" where 1=1 ");
            if(Param.Contains("GUID")) SQLText.AppendLine(" and [GUID] = " + Param.GetSqlParam("GUID")); 
            if(Param.Contains("GroupID")) SQLText.AppendLine(" and [GroupID] = " + Param.GetSqlParam("GroupID")); 
            if(Param.Contains("ModuleID")) SQLText.AppendLine(" and [ModuleID] = " + Param.GetSqlParam("ModuleID")); 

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

            // ModuleID is a comma-separated list. If GetParam returns null, Split throws
            // NullReferenceException.
            string[] moduleID = Param.GetParam("ModuleID").Split(',');
                        
            // Each element produces its own INSERT, all concatenated into one batch. "m1,m2"
            // yields two INSERTs, and, unlike _Update, empty elements are not skipped, so "m1,"
            // also inserts an empty ModuleID.
            for (int i = 0; i < moduleID.Length; i++)
            {
                SQLText.AppendLine(" INSERT INTO [MUserGroupRelateModule] ");
                SQLText.AppendLine(" ( ");
                SQLText.AppendLine(" [GroupID] ");
                SQLText.AppendLine(" ,[ModuleID] ");
                SQLText.AppendLine(" ,[CreateUser]");
                SQLText.AppendLine(" ) ");
                SQLText.AppendLine(" VALUES ");
                SQLText.AppendLine(" ( ");
                SQLText.AppendLine(" " + Param.GetSqlParam("GroupID"));
                // Each module id passes through Function.Quote and is placed between single
                // quotes, because it comes from the split string rather than from GetSqlParam.
                SQLText.AppendLine(" ,'" + Function.Quote(moduleID[i]) + "'");
                SQLText.AppendLine(" ," + Param.GetSqlParam("CreateUser"));
                SQLText.AppendLine(" ) ");
            }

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

            string deleteSql = "";
            string[] deleteModuleID = Param.GetParam("DeleteModuleID").Split(',');
            for (int i = 0; i < deleteModuleID.Length; i++)
            {
                // This builds a quoted IN list: "x,y" becomes 'x','y'. An empty DeleteModuleID
                // splits to one empty element and gives '', which matches only rows whose ModuleID
                // is an empty string.
                deleteSql += deleteSql.Length > 0 ? ",'" + Function.Quote(deleteModuleID[i]) + "'" : "'" + Function.Quote(deleteModuleID[i]) + "'";
            }
            // The DELETE is emitted before the INSERTs, so a module named in both DeleteModuleID
            // and ModuleID ends up linked after the batch runs.
            SQLText.AppendLine(" DELETE FROM [MUserGroupRelateModule] ");
            SQLText.AppendLine(" WHERE [GroupID] = " + Param.GetSqlParam("GroupID"));
            SQLText.AppendLine(" AND [ModuleID] in (" + deleteSql + ")");

            string[] moduleID = Param.GetParam("ModuleID").Split(',');
            for (int i = 0; i < moduleID.Length; i++)
            {
                // Empty elements are skipped, so an empty ModuleID or a trailing comma adds no
                // INSERT.
                if (moduleID[i] != "") 
                {
                    SQLText.AppendLine(" INSERT INTO [MUserGroupRelateModule] ");
                    SQLText.AppendLine(" ( ");
                    SQLText.AppendLine(" [GroupID] ");
                    SQLText.AppendLine(" ,[ModuleID] ");
                    SQLText.AppendLine(" ,[CreateUser]");
                    SQLText.AppendLine(" ) ");
                    SQLText.AppendLine(" VALUES ");
                    SQLText.AppendLine(" ( ");
                    SQLText.AppendLine(" " + Param.GetSqlParam("GroupID"));
                    SQLText.AppendLine(" ,'" + Function.Quote(moduleID[i]) + "'");
                    SQLText.AppendLine(" ," + Param.GetSqlParam("CreateUser"));
                    SQLText.AppendLine(" ) ");
                }
            }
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
            SQLText.AppendLine(" delete from [MUserGroupRelateModule] ");
            SQLText.AppendLine(" where ");
            // This deletes a single link by its GUID text, whereas _Update removes links by
            // GroupID and module list.
            SQLText.AppendLine(" convert(nvarchar(40),[GUID]) = " + Param.GetSqlParam("GUID"));
            return SQLText.ToString();
        }

        /// <summary>
        /// 获得显示菜单
        /// </summary>

        public DataSet GetCanSeeMenu(WorkParameters p)
        {
            StringBuilder SQLText = new StringBuilder();

            SQLText.AppendLine(" SELECT ");
            SQLText.AppendLine(" a.[GUID] ");
            SQLText.AppendLine(" ,a.[ModuleNumber] ");
            SQLText.AppendLine(" ,a.[ModuleName] ");
            SQLText.AppendLine(" ,a.[ParentID] ");
            SQLText.AppendLine(" ,a.[ModuleType] ");
            SQLText.AppendLine(" ,e.[UserFullName] ");

            // The inner joins follow module to group link, group, membership and user. A module
            // granted through more than one group for the same user appears once per path, because
            // there is no DISTINCT.
            SQLText.AppendLine(" FROM [dbo].[MModule] a");
            SQLText.AppendLine(" INNER JOIN [dbo].[MUserGroupRelateModule] b");
            SQLText.AppendLine(" ON a.[GUID]=b.[ModuleID]");
            SQLText.AppendLine(" INNER JOIN [dbo].[MUserGroup] c");
            SQLText.AppendLine(" ON b.[GroupID]=c.[GUID]");
            SQLText.AppendLine(" INNER JOIN [dbo].[MUserGroupDetail] d");
            SQLText.AppendLine(" ON d.[GroupID]=c.[GUID] ");
            SQLText.AppendLine(" INNER JOIN [dbo].[MUserView] e");
            SQLText.AppendLine(" ON d.[UserName]=e.[UserName] ");

            SQLText.AppendLine(" where 1=1 ");
            // Each filter is optional; with none, every module reachable by any user through any
            // group is returned.
            if (p.Contains("UserName")) SQLText.AppendLine(" and e.UserName=" + p.GetSqlParam("UserName"));
            if (p.Contains("ModuleType")) SQLText.AppendLine(" and a.ModuleType=" + p.GetSqlParam("ModuleType"));
            if (p.Contains("ModuleNumber")) SQLText.AppendLine(" and a.ModuleNumber=" + p.GetSqlParam("ModuleNumber"));

            return DBManager.ExecuteDataSet(SQLText.ToString());
        }



        /// <summary>
        /// 根据不同条件获得功能权限
        /// </summary>
        /// <param name="Param">入力参数</param>
        /// <returns>权限信息</returns>
        public DataSet GetPermissionByCondition(WorkParameters Param)
        {
            StringBuilder SQLText = new StringBuilder();
            SQLText.AppendLine(" SELECT ");
            SQLText.AppendLine(" a.[GUID] ");
            SQLText.AppendLine(" ,a.[ModuleNumber] ");
            SQLText.AppendLine(" ,a.[ModuleName] ");
            SQLText.AppendLine(" ,a.[ParentID] ");
            SQLText.AppendLine(" ,a.[ModuleType] ");
            SQLText.AppendLine(" FROM [dbo].[MModule] a");
            SQLText.AppendLine(" INNER JOIN [dbo].[MUserGroupRelateModule] b");
            SQLText.AppendLine(" ON a.[GUID]=b.[ModuleID]");
            SQLText.AppendLine(" INNER JOIN [dbo].[MUserGroup] c");
            SQLText.AppendLine(" ON b.[GroupID]=c.[GUID]");
            SQLText.AppendLine(" INNER JOIN [dbo].[MUserGroupDetail] d");
            SQLText.AppendLine(" ON d.[GroupID]=c.[GUID] ");
            SQLText.AppendLine(" INNER JOIN [dbo].[MModule] e");
            // Joining each module's ParentID text to the GUID of another MModule row excludes
            // modules with no matching parent. It also lets ParentNumber filter on the parent's
            // ModuleNumber.
            SQLText.AppendLine("  ON a.[ParentID]=convert( nvarchar(50),e.[GUID])");
            SQLText.AppendLine(" INNER JOIN [dbo].[MUserView] f");
            SQLText.AppendLine(" ON d.[UserName]=f.[UserName] ");
            SQLText.AppendLine(" WHERE 1=1 ");
                        
            // The "UserID" key is matched against MUserView's UserName, so it must hold a login
            // name.
            if (Param.Contains("UserID")) SQLText.AppendLine(" AND f.UserName=" + Param.GetSqlParam("UserID"));
            if (Param.Contains("ModuleName")) SQLText.AppendLine(" AND a.ModuleName=" + Param.GetSqlParam("ModuleName"));
            if (Param.Contains("ParentID")) SQLText.AppendLine(" AND a.ParentID=" + Param.GetSqlParam("ParentID"));
            if (Param.Contains("ParentNumber")) SQLText.AppendLine(" AND e.ModuleNumber=" + Param.GetSqlParam("ParentNumber"));
            

            return DBManager.ExecuteDataSet(SQLText.ToString());
        }

        #endregion

	}
}
