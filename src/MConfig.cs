/*
 * Builds and runs SQL for the MConfig table of name and value settings. Both GetList overloads
 * send a SELECT through the DBManager held by BaseDao and return the resulting DataSet. One
 * overload takes a raw clause, and the other builds filters and a sort order from WorkParameters.
 * _Add, _Update and _Delete only return statement text and leave running it to their caller. The
 * constructor that takes a connection string creates the DataBaseManager, while the parameterless
 * one sets none here.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using CommonData;

namespace SystemDao
{
    public class MConfig : BaseDao
    {
        public MConfig()
        {
        }

        public MConfig(string SqlConnectStr)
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
            // The sql text is appended directly after the FROM line, so it must be a complete
            // WHERE and/or ORDER BY clause; an empty string returns every row.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(" SELECT  ");
            sb.AppendLine(" [GUID] ");
            sb.AppendLine(" ,[ConfigName] ");
            sb.AppendLine(" ,[ConfigValue] ");
            sb.AppendLine(" FROM [dbo].[MConfig] ");
            sb.AppendLine(sql);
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
            sb.AppendLine(" [GUID] ");
            sb.AppendLine(" ,[ConfigName] ");
            sb.AppendLine(" ,[ConfigValue] ");
            sb.AppendLine(" FROM [dbo].[MConfig] ");
            // "where 1=1" is always true, so each optional filter below can begin with "and"
            // whichever filters are present.
            sb.AppendLine(" where 1=1 ");
            if (Param.Contains("GUID")) sb.AppendLine(" and [GUID] = " + Param.GetSqlParam("GUID"));
            // The name and value filters are prefix matches.
            if (Param.Contains("LConfigName")) sb.AppendLine(" and [ConfigName] like N'" + Function.Quote(Param.GetParam("LConfigName")) + "%'");
            if (Param.Contains("LConfigValue")) sb.AppendLine(" and [ConfigValue] like N'" + Function.Quote(Param.GetParam("LConfigValue")) + "%'");
            // The column name is wrapped in brackets with any "]" doubled. SortType counts only
            // when it equals "desc" in any letter case; any other value, or none, sorts ascending.
            if (Param.Contains("SortColumn"))
            {
                string sortType = Param.GetParam("SortType");
                sb.Append(" order by [" + Param.GetParam("SortColumn").Replace("]", "]]") + "] " + (string.Equals(sortType, "desc", StringComparison.OrdinalIgnoreCase) ? "desc" : "asc"));
            }

            return this.DBManager.ExecuteDataSet(sb.ToString());
        }

        #endregion

        /// <summary>
        /// Returns the INSERT text without running it. All three values are read with GetSqlParam
        /// without a Contains check, and GUID is not written.
        /// </summary>
        public override string _Add(WorkParameters Param)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(" INSERT INTO [MConfig] ");
            sb.AppendLine(" ( ");
            sb.AppendLine(" [ConfigName] ");
            sb.AppendLine(" ,[ConfigValue] ");
            sb.AppendLine(" ,[CreateUser]");
            sb.AppendLine(" ) ");
            sb.AppendLine(" VALUES ");
            sb.AppendLine(" ( ");
            sb.AppendLine(" " + Param.GetSqlParam("ConfigName"));
            sb.AppendLine(" , " + Param.GetSqlParam("ConfigValue"));
            sb.AppendLine(" , " + Param.GetSqlParam("CreateUser"));
            sb.AppendLine(" ) ");
            return sb.ToString();
        }

        public override string _Update(WorkParameters Param)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(" UPDATE [MConfig] ");
            sb.AppendLine(" SET  ");
            // Assigning GUID to itself changes nothing, but it gives the SET list a first item so
            // each optional column after it can start with a comma. UpdateTime is refreshed on
            // every update.
            sb.AppendLine(" [GUID] =  [GUID] ");
            sb.AppendLine(" ,[UpdateTime]= getdate()");
            if (Param.Contains("ConfigName")) sb.AppendLine(" ,[ConfigName] =  " + Param.GetSqlParam("ConfigName"));
            if (Param.Contains("ConfigValue")) sb.AppendLine(" ,[ConfigValue] =  " + Param.GetSqlParam("ConfigValue"));
            if (Param.Contains("UpdateUser")) sb.AppendLine(" ,[UpdateUser] = " + Param.GetSqlParam("UpdateUser"));
            sb.AppendLine(" WHERE  ");
            // The row is found by comparing GUID, converted to nvarchar(40) text, with the
            // parameter.
            sb.AppendLine(" convert(nvarchar(40),[GUID]) =  " + Param.GetSqlParam("GUID"));
            return sb.ToString();
        }

        public override string _Delete(WorkParameters Param)
        {
            StringBuilder sb = new StringBuilder();            
            sb.AppendLine(" delete from [MConfig] ");
            sb.AppendLine(" where ");
            // Deletes the one row whose GUID, as text, matches the parameter; the statement is
            // returned, not run.
            sb.AppendLine(" convert(nvarchar(40),[GUID]) = " + Param.GetSqlParam("GUID"));
            return sb.ToString();
        }

    }
}
