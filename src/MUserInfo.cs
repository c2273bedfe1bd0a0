/*
 * Handles user accounts. Reads go through the MUserView view, while _Add, _Update and _Delete
 * return statements aimed at the MUserInfo table without executing them. Login turns a one-row
 * DataTable of credentials into a WorkParameters lookup and returns the matched user as
 * "UserName:UserFullName". CheckExists reports whether a user name is present.
 */
using System;
using System.Data;
using CommonData;

namespace SystemDao
{
    /// <summary>
    /// 用户信息表
    /// </summary>
    public class MUserInfo : BaseDao
    {
        public MUserInfo()
        { }

        public MUserInfo(string SqlConnectStr)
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
            stbSql.AppendLine(" [UserName] ");
            stbSql.AppendLine(" ,[UserFullName] ");
            stbSql.AppendLine(" ,[Password] ");
            stbSql.AppendLine(" ,[CardSNR] ");
            stbSql.AppendLine(" ,[UserType] ");
            stbSql.AppendLine(" FROM [dbo].[MUserView] ");
            // The fragment is appended directly after FROM, so it must carry its own WHERE; an
            // empty string returns every user.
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
            stbSql.AppendLine(" [UserName] ");
            stbSql.AppendLine(" ,[UserFullName] ");
            stbSql.AppendLine(" ,[Password] ");
            stbSql.AppendLine(" ,[CardSNR] ");
            stbSql.AppendLine(" ,[UserType] ");
            stbSql.AppendLine(" FROM [dbo].[MUserView] ");
            stbSql.AppendLine(" where 1=1 ");

            // UserName and Password are exact matches; the keys starting with L below are prefix
            // matches.
            if (Param.Contains("UserName"))
                stbSql.AppendLine(" and [UserName] = " + Param.GetSqlParam("UserName"));

            if (Param.Contains("Password"))
                stbSql.AppendLine(" and [Password] = " + Param.GetSqlParam("Password"));

            // The value goes through Quote and is wrapped as N'value%', so "ad" matches "admin".
            if (Param.Contains("LUserName"))
                stbSql.AppendLine(" and [UserName] like N'" + CommonData.Function.Quote(Param.GetParam("LUserName")) + "%'");

            if (Param.Contains("LUserFullName"))
                stbSql.AppendLine(" and [UserFullName] like N'" + CommonData.Function.Quote(Param.GetParam("LUserFullName")) + "%'");

            if (Param.Contains("SortColumn"))
            {
                // The column is bracketed with any ']' doubled, and only a SortType that trims and
                // upper-cases to DESC sorts descending.
                stbSql.Append(" order by [" + ("" + Param.GetParam("SortColumn")).Replace("]", "]]") + "] " + (("" + Param.GetParam("SortType")).Trim().ToUpper() == "DESC" ? "DESC" : "ASC"));
            }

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

            // Writes go to the base table, while the GetList queries read MUserView.
            stbSql.AppendLine(" INSERT INTO [MUserInfo] ");
            stbSql.AppendLine(" ( ");
            stbSql.AppendLine(" [UserName] ");
            stbSql.AppendLine(" ,[UserFullName] ");
            stbSql.AppendLine(" ,[Password]");
            stbSql.AppendLine(" ,[CreateUser]");

            stbSql.AppendLine(" ) ");
            stbSql.AppendLine(" VALUES ");
            stbSql.AppendLine(" ( ");
            stbSql.AppendLine("  " + Param.GetSqlParam("UserName"));
            stbSql.AppendLine(" , " + Param.GetNullSqlParam("UserFullName"));
            stbSql.AppendLine(" , " + Param.GetSqlParam("Password"));
            stbSql.AppendLine(" , " + Param.GetSqlParam("CreateUser"));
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

            stbSql.AppendLine(" UPDATE [MUserInfo] ");
            stbSql.AppendLine(" SET  ");
            // UpdateTime is set on every update, so the SET list is never empty and the optional
            // clauses can start with a comma.
            stbSql.AppendLine(" [UpdateTime] = getdate()");
            if (Param.Contains("UserName"))
                stbSql.AppendLine(" ,[UserName] =  " + Param.GetSqlParam("UserName"));
            if (Param.Contains("UserFullName"))
                stbSql.AppendLine(" ,[UserFullName] =  " + Param.GetSqlParam("UserFullName"));

            if (Param.Contains("Password"))
                stbSql.AppendLine(" ,[Password] = " + Param.GetSqlParam("Password"));

            if (Param.Contains("UpdateUser"))
                stbSql.AppendLine(" ,[UpdateUser] = " + Param.GetSqlParam("UpdateUser"));

            stbSql.AppendLine(" WHERE  ");
            // UserName both selects the row here and is assigned in SET above, so it is written
            // back with the same value; this method cannot rename a user.
            stbSql.AppendLine(" [UserName] =  " + Param.GetSqlParam("UserName"));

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

            // A hard delete of every row with the given UserName.
            stbSql.AppendLine(" delete from [MUserInfo] ");
            stbSql.AppendLine(" where ");
            stbSql.AppendLine(" [UserName] = " + Param.GetSqlParam("UserName"));

            return stbSql.ToString();
        }

        /// <summary>
        /// 获取登录信息
        /// </summary>
        /// <param name="dtParam">传入参数dt</param>
        /// <returns></returns>
        public string Login(DataTable dtParam)
        {
            WorkParameters Param = new WorkParameters();
            // Only the first row of dtParam is read. It must have at least one row with UserName
            // and Password columns, or the indexers throw.
            Param.SetParam("UserName", dtParam.Rows[0]["UserName"].ToString());
            Param.SetParam("Password", dtParam.Rows[0]["Password"].ToString());
            string num = "";
            string fullname = "";
            System.Text.StringBuilder stbSql = new System.Text.StringBuilder();

            stbSql.AppendLine(" SELECT  ");
            stbSql.AppendLine(" [UserName] ");
            stbSql.AppendLine(" ,[UserFullName] ");
            stbSql.AppendLine(" ,[Password] ");
            stbSql.AppendLine(" ,[CardSNR] ");
            stbSql.AppendLine(" ,[UserType] ");
            // Unlike the other queries, the view here is named with a three-part name, which fixes
            // the database it is read from.
            stbSql.AppendLine(" FROM [zfweb].[dbo].[MUserView] ");
            stbSql.AppendLine(" where 1=1 ");

            if (Param.Contains("UserName"))
                stbSql.AppendLine(" and [UserName]=" + Param.GetSqlParam("UserName"));
            if (Param.Contains("Password"))
                stbSql.AppendLine(" AND [Password]=" + Param.GetSqlParam("Password"));
            // CardSNR is never set on Param above, so this branch adds no filter in this method.
            if (Param.Contains("CardSNR"))
                stbSql.AppendLine(" and [CardSNR]=" + Param.GetSqlParam("CardSNR"));
            DataSet ds = DBManager.ExecuteDataSet(stbSql.ToString());
            // The first matching row supplies the result: a match gives output such as "u1:Name1",
            // while no match leaves both parts empty and returns ":".
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                DataRow dr = ds.Tables[0].Rows[0];
                num = dr["UserName"].ToString();
                fullname = dr["UserFullName"].ToString();
            }
            return num + ":" + fullname;
        }
        /// <summary>
        /// 判断账户是否存在
        /// </summary>
        /// <param name="Param">账户名</param>
        /// <returns>账户存在返回true，否则返回false</returns>
        public bool CheckExists(WorkParameters Param)
        {
            System.Text.StringBuilder stbSql = new System.Text.StringBuilder();
            stbSql.AppendLine(" SELECT ");
            stbSql.AppendLine(" [UserName] ");
            stbSql.AppendLine(" ,[UserFullName] ");
            stbSql.AppendLine(" ,[Password] ");
            stbSql.AppendLine(" ,[CardSNR] ");
            stbSql.AppendLine(" ,[UserType] ");
            stbSql.AppendLine(" FROM [dbo].[MUserView]");
            // Returns true when at least one row of MUserView has the given UserName; the password
            // is not checked.
            stbSql.AppendLine(" WHERE [UserName]=" + Param.GetSqlParam("UserName"));

            DataSet ds = DBManager.ExecuteDataSet(stbSql.ToString());
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
