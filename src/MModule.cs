/*
 * Reads and writes the MModule table, whose rows form a tree: ParentID holds a parent's GUID, and
 * BuildTree treats an empty ParentID as a root. GetList reads rows, and BuildTree walks type '0'
 * rows from the roots to list them in tree order with indented names. _Delete, CopyAdd and
 * CopyUpdate each load the whole table once with GetList("") and recurse over it in memory by
 * ParentID, appending one statement per descendant so one batch covers the subtree. _Add, _Update
 * and _Delete return text for the caller to run, while CopyAdd and CopyUpdate run their batch
 * themselves.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using CommonData;

namespace SystemDao
{
    public class MModule : BaseDao
    {
        public MModule()
        {
        }

        public MModule(string SqlConnectStr)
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
            // Unlike the filtered overload, this one also returns SystemType. The sql text follows
            // FROM directly, so an empty string returns all modules.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(" SELECT  ");
            sb.AppendLine(" [GUID] ");
            sb.AppendLine(" ,[ModuleName] ");
            sb.AppendLine(" ,[ModuleNumber] ");
            sb.AppendLine(" ,[ModuleType] ");
            sb.AppendLine(" ,[ParentID]");
            sb.AppendLine(" ,[SystemType]");
            sb.AppendLine(" FROM [dbo].[MModule] ");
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
            sb.AppendLine(" ,[ModuleName] ");
            sb.AppendLine(" ,[ModuleNumber] ");
            sb.AppendLine(" ,[ModuleType] ");
            sb.AppendLine(" ,[ParentID] ");
            sb.AppendLine(" FROM [dbo].[MModule] ");
            sb.AppendLine(" where 1=1 ");
            if (Param.Contains("GUID")) sb.AppendLine(" and [GUID] = " + Param.GetSqlParam("GUID"));
            if (Param.Contains("LModuleName")) sb.AppendLine(" and [ModuleName] like N'" + Function.Quote(Param.GetParam("LModuleName")) + "%'");
            // LModuleNumber excludes the module with that number (not equal) rather than matching
            // a prefix.
            if (Param.Contains("LModuleNumber")) sb.AppendLine(" and [ModuleNumber] <> " + Param.GetSqlParam("LModuleNumber"));
            if (Param.Contains("SortColumn"))
            {
                string sortType = Param.GetParam("SortType");
                sb.Append(" order by [" + Param.GetParam("SortColumn").Replace("]", "]]") + "] " + (string.Equals(sortType, "desc", StringComparison.OrdinalIgnoreCase) ? "desc" : "asc"));
            }

            #region 取得子模块数据

            // A second SELECT in the same batch gives the DataSet a second table. It holds the
            // type '1' children of every module that passes the same GUID, name and number filters
            // as the first table. The sort order above applies only to the first table.
            sb.AppendLine(" SELECT ");
            sb.AppendLine(" b.[GUID] ");
            sb.AppendLine(" ,b.[ModuleName] ");
            sb.AppendLine(" ,b.[ModuleNumber] ");
            sb.AppendLine(" ,b.[ModuleType] ");
            sb.AppendLine(" ,b.[ParentID] ");
            sb.AppendLine(" FROM [dbo].[MModule] a INNER JOIN [dbo].[MModule] b ON a.GUID=b.ParentID");
            sb.AppendLine(" where b.[ModuleType]='1' ");

            if (Param.Contains("GUID")) sb.AppendLine(" and a.[GUID] = " + Param.GetSqlParam("GUID"));
            if (Param.Contains("LModuleName")) sb.AppendLine(" and a.[ModuleName] like N'" + Function.Quote(Param.GetParam("LModuleName")) + "%'");
            if (Param.Contains("LModuleNumber")) sb.AppendLine(" and a.[ModuleNumber] <> " + Param.GetSqlParam("LModuleNumber"));            

            #endregion
            return this.DBManager.ExecuteDataSet(sb.ToString());
        }

        #endregion

        /// <summary>
        /// ModuleNumber goes through GetNullSqlParam while the other values use GetSqlParam. The
        /// GUID column and its value are added under the same Contains check, so the two lists stay
        /// aligned.
        /// </summary>
        public override string _Add(WorkParameters Param)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(" INSERT INTO [MModule] ");
            sb.AppendLine(" ( ");
            sb.AppendLine(" [ModuleName] ");
            sb.AppendLine(" ,[ModuleNumber] ");
            sb.AppendLine(" ,[ParentID]");
            sb.AppendLine(" ,[ModuleType]");
            sb.AppendLine(" ,[CreateUser]");
            sb.AppendLine(" ,[SystemType]");
            if (Param.Contains("GUID")) sb.AppendLine(" ,[GUID]");
            sb.AppendLine(" ) ");
            sb.AppendLine(" VALUES ");
            sb.AppendLine(" ( ");
            sb.AppendLine(" " + Param.GetSqlParam("ModuleName"));
            sb.AppendLine(" , " + Param.GetNullSqlParam("ModuleNumber"));
            sb.AppendLine(" , " + Param.GetSqlParam("ParentID"));
            sb.AppendLine(" , " + Param.GetSqlParam("ModuleType"));
            sb.AppendLine(" , " + Param.GetSqlParam("CreateUser"));
            sb.AppendLine(" , " + Param.GetSqlParam("SystemType"));
            if (Param.Contains("GUID")) sb.AppendLine(" , " + Param.GetSqlParam("GUID"));
            sb.AppendLine(" ) ");
            return sb.ToString();
        }

        public override string _Update(WorkParameters Param)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(" UPDATE [MModule] ");
            sb.AppendLine(" SET  ");
            // The self-assignment of GUID gives the SET list a first item, so each optional column
            // can lead with a comma. Descendants' numbers are not touched here; CopyUpdate does
            // that.
            sb.AppendLine(" [GUID] =  [GUID] ");
            sb.AppendLine(" ,[UpdateTime] = getdate()");
            if (Param.Contains("ModuleName")) sb.AppendLine(" ,[ModuleName] =  " + Param.GetSqlParam("ModuleName"));
            if (Param.Contains("ModuleNumber")) sb.AppendLine(" ,[ModuleNumber] =  " + Param.GetSqlParam("ModuleNumber"));
            if (Param.Contains("ParentID")) sb.AppendLine(" ,[ParentID] = " + Param.GetSqlParam("ParentID"));
            if (Param.Contains("ModuleType")) sb.AppendLine(" ,[ModuleType] = " + Param.GetSqlParam("ModuleType"));
            if (Param.Contains("UpdateUser")) sb.AppendLine(" ,[UpdateUser] = " + Param.GetSqlParam("UpdateUser"));
            sb.AppendLine(" WHERE  ");
            sb.AppendLine(" convert(nvarchar(40),[GUID]) =  " + Param.GetSqlParam("GUID"));
            return sb.ToString();
        }

        /// <summary>
        /// Only type '0' modules are read, so the tree holds no rows of other types. Each root is
        /// added unchanged, then BindChild adds its descendants depth-first. With the prefix "--",
        /// root A, child B and grandchild C come out as A, --B, ----C. If the query yields no
        /// table, the result is an empty DataTable with no columns.
        /// </summary>
        public DataTable BuildTree(string perfix="--")
        {
            DataSet ds = GetList(" WHERE ModuleType='0'");            
            DataTable dtSource = new DataTable();
            DataTable dtTree = new DataTable();
            if (ds != null && ds.Tables.Count > 0)
            {
                dtSource = ds.Tables[0];
                // Clone copies the columns but no rows, so rows copied by ItemArray fit dtTree's
                // schema.
                dtTree = dtSource.Clone();
                if (dtSource != null)
                {
                    DataView dvTopID = new DataView(dtSource);
                    dvTopID.RowFilter = "ParentID=''";
                    DataTable dtTopID = dvTopID.ToTable();

                    foreach (DataRow row in dtTopID.Rows)
                    {
                        // Roots start at an empty level, so they carry no prefix.
                        string level = "";
                        dtTree.Rows.Add(row.ItemArray);
                        BindChild(dtSource, ref dtTree, row["GUID"].ToString(), level,perfix);
                    }
                }
            }
            return dtTree;                                 
        }
        /// <summary>
        /// Adds the children of parentID, each followed by its own children, indented with one
        /// prefix more than their parent's level.
        /// </summary>
        private void BindChild(DataTable dtall, ref DataTable dtTree, string parentID, string level,string perfix="--")
        {
            DataView dvSource = new DataView(dtall);
            dvSource.RowFilter = "ParentID='" + parentID + "'";
            // The level grows by one prefix only when this parent has children. Strings are passed
            // by value, so siblings and the caller keep their own level.
            if (dvSource.ToTable().Rows.Count > 0)
            {
                level = level + perfix;
            }
            // ToTable returns a new table, so renaming a row below changes only that copy; dtall
            // keeps the original names.
            foreach (DataRow row in dvSource.ToTable().Rows)
            {
                row["ModuleName"] = level + row["ModuleName"].ToString();
                dtTree.Rows.Add(row.ItemArray);
                BindChild(dtall, ref dtTree, row["GUID"].ToString(), level, perfix);
            }            
        }

        /// <summary>
        /// The delete for the chosen module comes first, then deleteDetail appends one delete per
        /// descendant, found in a fresh read of the whole table. The GUID from GetSqlParam has its
        /// apostrophes removed so it can be used in the ParentID filter.
        /// </summary>
        public override string _Delete(WorkParameters Param)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(" delete from [MModule] ");
            sb.AppendLine(" where ");
            sb.AppendLine(" convert(nvarchar(40),[GUID]) = " + Param.GetSqlParam("GUID"));
            DataSet ds = this.GetList("");
            deleteDetail(ds.Tables[0], Param.GetSqlParam("GUID").Replace("'", ""), ref sb);
            return sb.ToString();
        }

        /// <summary>
        /// Depth-first recursion: each child's delete is appended before those of its own children,
        /// and a row with no children adds nothing. Statements go into sb and are not run here.
        /// </summary>
        public void deleteDetail(DataTable dtall, string pid, ref StringBuilder sb)
        {
            DataRow[] rows = dtall.Select("ParentID='" + pid + "'");
            foreach (DataRow row in rows)
            {
                sb.AppendLine(" delete from [MModule] ");
                sb.AppendLine(" where ");
                sb.AppendLine(" convert(nvarchar(40),[GUID]) = '" + row["GUID"].ToString().Replace("'", "''") + "'");
                deleteDetail(dtall, row["GUID"].ToString(), ref sb);
            }            
        }

        /// <summary>
        /// Copies module SGUID and all its descendants, placing the copy under the new GUID given
        /// by the GUID parameter. Name and type come from the source row, while number, parent,
        /// creator (read from CreateUserID) and SystemType come from param. If SGUID matches no
        /// row, nothing is written. The top insert and every descendant insert run as one batch.
        /// </summary>
        public void CopyAdd(WorkParameters param)
        {
            DataSet ds = this.GetList("");
            DataSet dss = this.GetList("WHERE [GUID]=" + param.GetSqlParam("SGUID"));
            if (dss.Tables.Count > 0 && dss.Tables[0].Rows.Count > 0)
            {
                string guid = param.GetSqlParam("GUID").Replace("'", "");
                DataRow row = dss.Tables[0].Rows[0];
                string cmd = "INSERT INTO [MModule]";
                cmd += "(";
                cmd += " [ModuleName] ";
                cmd += " ,[ModuleNumber] ";
                cmd += " ,[ParentID]";
                cmd += " ,[ModuleType]";
                cmd += " ,[CreateUser]";
                cmd += " ,[GUID]";
                cmd += ",[SystemType]";
                cmd += ")";
                cmd += "VALUES";
                cmd += "(";
                cmd += "'" + row["ModuleName"].ToString().Replace("'", "''") + "'";
                cmd += "," + param.GetSqlParam("ModuleNumber");
                cmd += "," + param.GetSqlParam("ParentID");
                cmd += ",'" + row["ModuleType"].ToString().Replace("'", "''") + "'";
                cmd += "," + param.GetSqlParam("CreateUserID");
                cmd += ",'" + guid + "'";
                cmd += "," + param.GetSqlParam("SystemType");
                cmd += ")";
                // The values passed here have their apostrophes removed, because CopyDetail puts
                // its own quotes around each value.
                CopyDetail(ds.Tables[0], param.GetSqlParam("SGUID").Replace("'", ""), guid, ref cmd,param.GetSqlParam("ModuleNumber").Replace("'",""),param.GetSqlParam("CreateUserID").Replace("'",""));
                this.DBManager.ExecuteNonQuery(cmd);
            }
        }
        /// <summary>
        /// Appends an INSERT for each child of pid, placing it under newid with a fresh Guid. It
        /// then recurses with that Guid and the child's rebuilt number, so grandchildren follow the
        /// new parents and numbers. Name, type and SystemType are kept from the copied row.
        /// </summary>
        public void CopyDetail(DataTable dtall, string pid, string newid, ref string sql,string pnumber,string createuser)
        {           
            DataRow[] rows = dtall.Select("ParentID='" + pid + "'");
            foreach (DataRow row in rows)
            {
                string tid = Guid.NewGuid().ToString();
                sql += "INSERT INTO [MModule]";
                sql += "(";
                sql += " [ModuleName] ";
                sql += " ,[ModuleNumber] ";
                sql += " ,[ParentID]";
                sql += " ,[ModuleType]";
                sql += " ,[CreateUser]";
                sql += " ,[GUID]";
                sql += " ,[SystemType]";
                sql += ")";
                sql += "VALUES";
                sql += "(";
                sql += "'" + row["ModuleName"].ToString().Replace("'", "''") + "'";
                string num = row["ModuleNumber"].ToString();
                // Rebuilds a descendant's number by swapping its leading pnumber.Length characters
                // for the new parent number, so a parent renumbered from 0102 to 0305 turns child
                // 010203 into 030503. A number shorter than the parent number, such as the empty
                // number of a button, is kept as it is.
                if (num.Length >= pnumber.Length) num = pnumber + num.Substring(pnumber.Length);
                sql += ",'" + num.Replace("'", "''") + "'";
                sql += ",'" + newid.Replace("'", "''") + "'";
                sql += ",'" + row["ModuleType"].ToString().Replace("'", "''") + "'";
                sql += ",'" + createuser.Replace("'", "''") + "'";
                sql += ",'" + tid + "'";
                sql += ",'" + row["SystemType"].ToString().Replace("'", "''") + "'";
                sql += ")";
                CopyDetail(dtall, row["GUID"].ToString(), tid, ref sql,num,createuser);
            }
        }

        /// <summary>
        /// Unlike _Update, this runs its statement itself, in one batch with an UPDATE for each
        /// descendant that rewrites the start of its ModuleNumber to the new number. On descendants
        /// only ModuleNumber, UpdateTime and UpdateUser change.
        /// </summary>
        public void CopyUpdate(WorkParameters Param)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(" UPDATE [MModule] ");
            sb.AppendLine(" SET  ");
            sb.AppendLine(" [GUID] =  [GUID] ");
            sb.AppendLine(" ,[UpdateTime] = getdate()");
            if (Param.Contains("ModuleName")) sb.AppendLine(" ,[ModuleName] =  " + Param.GetSqlParam("ModuleName"));
            if (Param.Contains("ModuleNumber")) sb.AppendLine(" ,[ModuleNumber] =  " + Param.GetSqlParam("ModuleNumber"));
            if (Param.Contains("ParentID")) sb.AppendLine(" ,[ParentID] = " + Param.GetSqlParam("ParentID"));
            if (Param.Contains("ModuleType")) sb.AppendLine(" ,[ModuleType] = " + Param.GetSqlParam("ModuleType"));
            if (Param.Contains("UpdateUser")) sb.AppendLine(" ,[UpdateUser] = " + Param.GetSqlParam("UpdateUser"));
            sb.AppendLine(" WHERE  ");
            sb.AppendLine(" convert(nvarchar(40),[GUID]) =  " + Param.GetSqlParam("GUID"));
            DataSet ds = this.GetList("");
            CopyUpdateDetail(ds.Tables[0], Param.GetSqlParam("GUID").Replace("'", ""), Param.GetSqlParam("ModuleNumber").Replace("'", ""), ref sb, Param.GetSqlParam("UpdateUser").Replace("'", ""));
            this.DBManager.ExecuteNonQuery(sb.ToString());
        }

        /// <summary>
        /// Recurses with each child's rebuilt number as the next pnumber, so each level's prefix
        /// swap builds on the level above it.
        /// </summary>
        public void CopyUpdateDetail(DataTable dtall, string pid,string pnumber, ref StringBuilder sb,string updateuser)
        {
            DataRow[] rows = dtall.Select("ParentID='" + pid + "'");
            foreach (DataRow row in rows)
            {
                string num = row["ModuleNumber"].ToString();
                // Same prefix swap as in CopyDetail: old parent 01 and new parent 04 turn 0107
                // into 0407, and a number shorter than pnumber is kept as it is.
                if (num.Length >= pnumber.Length) num = pnumber + num.Substring(pnumber.Length);
                sb.AppendLine(" UPDATE [MModule]");
                sb.AppendLine(" SET [ModuleNumber] = '" + num.Replace("'", "''") + "'");
                sb.AppendLine(" ,[UpdateTime]= getdate()");
                sb.AppendLine(" ,[UpdateUser]='" + updateuser.Replace("'", "''") + "'");
                sb.AppendLine(" WHERE [GUID] ='" + row["GUID"].ToString().Replace("'", "''") + "'");
                CopyUpdateDetail(dtall, row["GUID"].ToString(), num, ref sb, updateuser);
            }
        }
    }
}
