/*
 * Builds SQL for the MUserGroup table. Both GetList overloads run their queries through the
 * inherited DBManager, while _Add, _Update and _Delete only return statement text without
 * executing it. The parameter-driven GetList also returns each group's member user names from
 * MUserGroupDetail as a second table in the same data set.
 */
using System;
using System.Data;
using CommonData;

namespace SystemDao
{
    /// <summary>
    /// 用户组表
    /// </summary>
    public class MUserGroup:BaseDao
    {
        public MUserGroup()
        { }

        /// <summary>
        /// Binds the inherited DBManager to the given connection string.
        /// </summary>
        public MUserGroup(string SqlConnectStr)
        {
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
            stbSql.AppendLine(" ,[GroupFullName] ");
            stbSql.AppendLine(" FROM [dbo].[MUserGroup] ");
            // No WHERE is written here, so the fragment must supply its own; an empty fragment
            // returns every group.
            stbSql.AppendLine(sql);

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
            stbSql.AppendLine(" ,[GroupFullName] ");
            stbSql.AppendLine(" FROM [dbo].[MUserGroup] ");
            stbSql.AppendLine(" where 1=1 ");

            if (Param.Contains("GUID"))
                stbSql.AppendLine(" and [GUID] = " + Param.GetSqlParam("GUID"));
            
            if (Param.Contains("LUserFullName"))
                stbSql.AppendLine(" and [GroupFullName] like " + Param.GetSqlParam("LUserFullName"));

            if (Param.Contains("SortColumn"))
            {
                // The ORDER BY sorts only the first query. The direction is DESC only when
                // SortType, trimmed and upper-cased, equals DESC; otherwise it is ASC.
                stbSql.Append(" order by [" + ("" + Param.GetParam("SortColumn")).Replace("]", "]]") + "] " + (("" + Param.GetParam("SortType")).Trim().ToUpper() == "DESC" ? "DESC" : "ASC"));
            }

            // This second SELECT runs in the same batch, so the returned DataSet holds two tables:
            // groups first, then membership rows with UserName exposed as UserID.
            stbSql.AppendLine(" SELECT ");
            stbSql.AppendLine(" [GroupID] ");
            stbSql.AppendLine(" ,[UserName] as [UserID]");
            stbSql.AppendLine(" FROM [dbo].[MUserGroupDetail] INNER JOIN [dbo].[MUserGroup] ON [dbo].[MUserGroupDetail].GroupID=[dbo].[MUserGroup].GUID");
            // This query has no WHERE, so these filters are attached to the join's ON condition
            // with AND, narrowing which detail rows are joined.
            if (Param.Contains("GUID"))
                stbSql.AppendLine(" and [dbo].[MUserGroup].[GUID] = " + Param.GetSqlParam("GUID"));
            
            if (Param.Contains("LUserFullName"))
                stbSql.AppendLine(" and [GroupFullName] like " + Param.GetSqlParam("LUserFullName"));   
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

            stbSql.AppendLine(" INSERT INTO [MUserGroup] ");
            stbSql.AppendLine(" ( ");
            stbSql.AppendLine(" [GroupFullName] ");
            stbSql.AppendLine(" ,[CreateUser]");
            stbSql.AppendLine(" ) ");
            stbSql.AppendLine(" VALUES ");
            stbSql.AppendLine(" ( ");
            // Only GroupFullName and CreateUser are written; no GUID column is part of this
            // insert.
            stbSql.AppendLine(" " + Param.GetNullSqlParam("GroupFullName"));
            stbSql.AppendLine(" ," + Param.GetSqlParam("CreateUser"));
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

            stbSql.AppendLine(" UPDATE [MUserGroup] ");
            stbSql.AppendLine(" SET  ");
            // This no-op assignment keeps the SET list non-empty, so each optional clause can
            // start with a comma; UpdateTime is set on every update.
            stbSql.AppendLine(" [GUID] =  [GUID] ");
            
            stbSql.AppendLine(" ,[UpdateTime] = getdate()");
            if (Param.Contains("GroupFullName"))
                stbSql.AppendLine(" ,[GroupFullName] =  " + Param.GetSqlParam("GroupFullName"));

            if (Param.Contains("UpdateUser"))
                stbSql.AppendLine(" ,[UpdateUser] = " + Param.GetSqlParam("UpdateUser"));

            stbSql.AppendLine(" WHERE  ");
            // The row is chosen by matching GUID, converted to nvarchar(40), against the GUID
            // parameter as text.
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

            // A hard delete that removes the group row outright; this statement does not touch
            // MUserGroupDetail.
            stbSql.AppendLine(" delete from [MUserGroup] ");
            stbSql.AppendLine(" where ");
            stbSql.AppendLine(" convert(nvarchar(40),[GUID]) = " + Param.GetSqlParam("GUID"));

            return stbSql.ToString();
        }
    }
}
