/*
 * Reads and writes MSoftWareUpdateConfig, which holds versions of software grouped by ProcessName,
 * with EnableFlag '1' marking a version as enabled. GetGridList returns two tables: the newest
 * enabled version per process, and the full list. Both order versions numerically by turning
 * "1.10" into the hierarchyid "/1/10/". GetList reads rows either by a raw clause or by
 * exact-match filters. _Add, _Update and _Delete return statement text for the caller to run,
 * taking the acting user from the "User" parameter.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using CommonData;

namespace SystemDao
{
    public class MSoftWareUpdateConfig:BaseDao
    {
        public MSoftWareUpdateConfig()
        {
        }

        public MSoftWareUpdateConfig(string SqlConnectStr)
        {
            this.DBManager = new DataBaseManager(SqlConnectStr);
        }

        #region GetList

        /// <summary>
        /// GetList
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public DataSet GetList(string sql)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(" SELECT  ");
            sb.AppendLine(" [ProcessName] ");
            sb.AppendLine(" ,[VersionName] ");
            sb.AppendLine(" ,[UpdatePackage] ");
            sb.AppendLine(" ,[DefaultInstallPath] ");
            sb.AppendLine(" ,[GUID] ");
            sb.AppendLine(" ,[EnableFlag] ");
            sb.AppendLine(" ,[SoftWareName] ");
            // SoftWareNameText joins name and version; for example, "Tool" and "2.1" give "Tool
            // Ver2.1".
            sb.AppendLine(" ,[SoftWareName] + ' Ver' + [VersionName] as [SoftWareNameText] ");
            sb.AppendLine(" FROM [dbo].[MSoftWareUpdateConfig] ");
            sb.AppendLine(sql);
            return this.DBManager.ExecuteDataSet(sb.ToString());
        }

        /// <summary>
        /// GetGridList
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public DataSet GetGridList(string sql)
        {
            // The sql text is inserted into two WHERE clauses, once after EnableFlag = '1' and
            // once after 1=1. It must therefore be a condition that starts with "and"; an empty
            // string applies no filter.
            StringBuilder sb = new StringBuilder();
            #region 获取相关的SQL
            // Derived table a lists each process with at least one enabled row, c pairs each with
            // its top enabled version, and d joins back for that version's GUID and SoftWareName.
            // If several rows share a process and its top version, each appears. When no version
            // comes back, the fixed placeholder text fills VersionName.
            sb.AppendLine(" SELECT ");
            sb.AppendLine(" d.[GUID]  ");
            sb.AppendLine(" ,c.[ProcessName]  ");
            sb.AppendLine(" ,d.[SoftWareName]  ");
            sb.AppendLine(" ,isnull(c.[VersionName],'当前无可用版本') as [VersionName]  ");
            sb.AppendLine(" from ( ");
            sb.AppendLine(" \tSELECT   ");
            sb.AppendLine(" \ta.[ProcessName] ");
            // Versions are compared part by part as numbers (hierarchyid orders "/1/10/" after
            // "/1/9/"), so "10" ranks above "9" and "1.10" above "1.9".
            sb.AppendLine(" \t,(select top 1 e.[VersionName] from [MSoftWareUpdateConfig] as e where e.[ProcessName] = a.[ProcessName] and e.[EnableFlag] = '1' order by hierarchyid::Parse('/' + replace(nullif(e.[VersionName], ''), '.', '/') + '/') desc) as [VersionName] ");
            sb.AppendLine(" \tFROM (  ");
            sb.AppendLine(" \t    select  ");
            sb.AppendLine(" \t    distinct  ");
            sb.AppendLine(" \t    [ProcessName]  ");
            sb.AppendLine(" \t    from [MSoftWareUpdateConfig]  ");
            sb.AppendLine(" \t    where  ");
            sb.AppendLine(" \t    [EnableFlag] = '1'  ");
            sb.AppendLine(sql);
            sb.AppendLine(" \t) as a  ");
            sb.AppendLine(" \tleft join [MSoftWareUpdateConfig] as b  ");
            sb.AppendLine(" \ton a.[ProcessName] = b.[ProcessName]   ");
            sb.AppendLine(" \tand b.[EnableFlag] = '1'   ");
            sb.AppendLine(" \tgroup by a.[ProcessName] ");
            sb.AppendLine(" ) as c ");
            sb.AppendLine(" left join [MSoftWareUpdateConfig] as d  ");
            sb.AppendLine(" on c.[ProcessName] = d.[ProcessName]   ");
            sb.AppendLine(" and c.[VersionName] = d.[VersionName] ");
            sb.AppendLine(" order by c.[ProcessName] ");
            #endregion
            sb.AppendLine("  ");

            // The second table lists every row that passes the filter. EnableFlag is shown as 否
            // for '0' and 是 for '1', and as NULL for any other value.
            sb.AppendLine(" SELECT  ");
            sb.AppendLine(" [GUID] ");
            sb.AppendLine(" ,[ProcessName] ");
            sb.AppendLine(" ,[VersionName] ");
            sb.AppendLine(" ,[DefaultInstallPath] ");
            sb.AppendLine(" ,case [EnableFlag] ");
            sb.AppendLine(" when '0' then '否' ");
            sb.AppendLine(" when '1' then '是' ");
            sb.AppendLine(" end as [EnableFlagText] ");
            sb.AppendLine(" ,[SoftWareName] ");
            sb.AppendLine(" FROM [dbo].[MSoftWareUpdateConfig] ");
            sb.AppendLine(" where ");
            sb.AppendLine(" 1=1 ");
            sb.AppendLine(sql);
            // Sorted by process, then newest version first, using the same numeric hierarchyid
            // key. An empty VersionName becomes NULL and goes last in descending order. Otherwise
            // the version must be numbers joined by dots for hierarchyid::Parse to accept it.
            sb.AppendLine(" order by [ProcessName] asc,hierarchyid::Parse('/' + replace(nullif([VersionName], ''), '.', '/') + '/') desc ");
            return this.DBManager.ExecuteDataSet(sb.ToString());
        }

        /// <summary>
        /// GetList
        /// </summary>
        /// <param name="Param"></param>
        /// <returns></returns>
        public DataSet GetList(WorkParameters Param)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(" SELECT  ");
            sb.AppendLine(" [ProcessName] ");
            sb.AppendLine(" ,[VersionName] ");
            sb.AppendLine(" ,[UpdatePackage] ");
            sb.AppendLine(" ,[DefaultInstallPath] ");
            sb.AppendLine(" ,[GUID] ");
            sb.AppendLine(" ,[EnableFlag] ");
            sb.AppendLine(" ,[SoftWareName] ");
            sb.AppendLine(" FROM [dbo].[MSoftWareUpdateConfig] ");
            // All filters here are exact matches, unlike the prefix filters in the other tables'
            // GetList.
            sb.AppendLine(" where 1=1 ");
            if (Param.Contains("GUID")) sb.AppendLine(" and [GUID] = " + Param.GetSqlParam("GUID"));
            if (Param.Contains("ProcessName")) sb.AppendLine(" and [ProcessName] = " + Param.GetSqlParam("ProcessName"));
            if (Param.Contains("VersionName")) sb.AppendLine(" and [VersionName] = " + Param.GetSqlParam("VersionName"));
            if (Param.Contains("EnableFlag")) sb.AppendLine(" and [EnableFlag] = " + Param.GetSqlParam("EnableFlag"));
            // The column name is bracketed with "]" doubled; only "desc" in any letter case sorts
            // descending, and anything else sorts ascending.
            if (Param.Contains("SortColumn"))
            {
                string sortType = Param.GetParam("SortType");
                sb.Append(" order by [" + Param.GetParam("SortColumn").Replace("]", "]]") + "] " + (string.Equals(sortType, "desc", StringComparison.OrdinalIgnoreCase) ? "desc" : "asc"));
            }
            return this.DBManager.ExecuteDataSet(sb.ToString());
        }

        #endregion

        /// <summary>
        /// Each column and its value are written under the same Contains check, so the two lists
        /// stay the same length. Only ProcessName has no leading comma, so it must be present for
        /// both lists to start without one. CreateUser and UpdateUser only decide whether those
        /// columns are written; both take their value from the "User" parameter.
        /// </summary>
        public override string _Add(WorkParameters Param)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(" INSERT INTO [MSoftWareUpdateConfig] ");
            sb.AppendLine(" ( ");
            if (Param.Contains("ProcessName")) sb.AppendLine("  [ProcessName] ");
            if (Param.Contains("VersionName")) sb.AppendLine(" , [VersionName] ");
            if (Param.Contains("UpdatePackage")) sb.AppendLine(" , [UpdatePackage] ");
            if (Param.Contains("DefaultInstallPath")) sb.AppendLine(" , [DefaultInstallPath] ");
            if (Param.Contains("GUID")) sb.AppendLine(" , [GUID] ");
            if (Param.Contains("SoftWareName")) sb.AppendLine(" , [SoftWareName] ");
            if (Param.Contains("EnableFlag")) sb.AppendLine(" , [EnableFlag] ");
            if (Param.Contains("CreateUser")) sb.AppendLine(" , [CreateUser] ");
            if (Param.Contains("UpdateUser")) sb.AppendLine(" , [UpdateUser] ");
            sb.AppendLine(" ) ");
            sb.AppendLine(" VALUES ");
            sb.AppendLine(" ( ");
            if (Param.Contains("ProcessName")) sb.AppendLine("  " + Param.GetSqlParam("ProcessName"));
            if (Param.Contains("VersionName")) sb.AppendLine(" , " + Param.GetSqlParam("VersionName"));
            if (Param.Contains("UpdatePackage")) sb.AppendLine(" , " + Param.GetSqlParam("UpdatePackage"));
            if (Param.Contains("DefaultInstallPath")) sb.AppendLine(" , " + Param.GetSqlParam("DefaultInstallPath"));
            if (Param.Contains("GUID")) sb.AppendLine(" , " + Param.GetSqlParam("GUID"));
            if (Param.Contains("SoftWareName")) sb.AppendLine(" , " + Param.GetSqlParam("SoftWareName"));
            if (Param.Contains("EnableFlag")) sb.AppendLine(" , " + Param.GetSqlParam("EnableFlag"));
            if (Param.Contains("CreateUser")) sb.AppendLine(" , " + Param.GetSqlParam("User"));
            if (Param.Contains("UpdateUser")) sb.AppendLine(" , " + Param.GetSqlParam("User"));
            sb.AppendLine(" ) ");
            return sb.ToString();
        }

        public override string _Update(WorkParameters Param)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(" UPDATE [MSoftWareUpdateConfig] ");
            sb.AppendLine(" SET  ");
            sb.AppendLine(" [UpdateTime] =  getdate()");
            // UpdateTime and UpdateUser are set on every update, UpdateUser from "User". GUID is
            // never changed and only selects the row.
            sb.AppendLine(" ,[UpdateUser] =  " + Param.GetSqlParam("User"));
            if (Param.Contains("ProcessName")) sb.AppendLine(" ,[ProcessName] =  " + Param.GetSqlParam("ProcessName"));
            if (Param.Contains("VersionName")) sb.AppendLine(" ,[VersionName] =  " + Param.GetSqlParam("VersionName"));
            if (Param.Contains("UpdatePackage")) sb.AppendLine(" ,[UpdatePackage] =  " + Param.GetSqlParam("UpdatePackage"));
            if (Param.Contains("DefaultInstallPath")) sb.AppendLine(" ,[DefaultInstallPath] =  " + Param.GetSqlParam("DefaultInstallPath"));
            if (Param.Contains("EnableFlag")) sb.AppendLine(" ,[EnableFlag] =  " + Param.GetSqlParam("EnableFlag"));
            if (Param.Contains("SoftWareName")) sb.AppendLine(" ,[SoftWareName] =  " + Param.GetSqlParam("SoftWareName"));
            sb.AppendLine(" WHERE  ");
            sb.AppendLine(" convert(nvarchar(40),[GUID]) =  " + Param.GetSqlParam("GUID"));
            return sb.ToString();
        }

        public override string _Delete(WorkParameters Param)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(" Delete From [MSoftWareUpdateConfig] ");
            sb.AppendLine(" WHERE  ");
            // Deletes the one row whose GUID, as nvarchar(40) text, matches; the statement is
            // returned, not run.
            sb.AppendLine(" convert(nvarchar(40),[GUID]) =  " + Param.GetSqlParam("GUID"));
            return sb.ToString();
        }

    }
}
