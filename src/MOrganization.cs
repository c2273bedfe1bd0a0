/*
 * Reads and writes the MOrganization rows, which form a parent/child hierarchy through ParentID
 * and GUID. The _Add, _Update and _Delete overrides only build and return SQL text and do not
 * execute it. GetList, BuildTree, CopyAdd and GetAllOrganizationAndOther run their queries through
 * the inherited DBManager. Hierarchy work loads the valid rows once and then recurses over them in
 * memory. deleteDetail appends soft-delete statements for every descendant, BindChild flattens the
 * tree into display order with name prefixes, and CopyDetail appends insert statements for copied
 * descendants, which CopyAdd runs as one batch.
 */
using System;
using System.Data;
using CommonData;

namespace SystemDao
{
    /// <summary>
    /// 组织表
    /// </summary>
    public class MOrganization:BaseDao
    {
        public MOrganization()
        { }

        /// <summary>
        /// Binds the inherited DBManager to the given connection string; the parameterless
        /// constructor does not set DBManager in this class.
        /// </summary>
        public MOrganization(string SqlConnectStr)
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
            stbSql.AppendLine(" * ");
            stbSql.AppendLine(" FROM [dbo].[MOrganization] WHERE 1=1");
            // The caller's fragment is appended after WHERE 1=1, so it must begin with AND, as
            // BuildTree's " and [ValidFlag]=1" does; an empty fragment returns every row,
            // soft-deleted ones included.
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
            stbSql.AppendLine(" * ");
            stbSql.AppendLine(" FROM [dbo].[MOrganization] ");
            stbSql.AppendLine(" where 1=1 ");

            // Each filter is added only when its key is present, and the 1=1 base lets every one
            // of them start with AND.
            if (Param.Contains("GUID"))
                stbSql.AppendLine(" and [GUID] = " + Param.GetSqlParam("GUID")); 
            
            // Prefix match: the raw value is passed through Quote and wrapped as N'value%', so
            // "Sales" matches "Sales East" but not "East Sales".
            if (Param.Contains("LOrganizationName"))
                stbSql.AppendLine(" and [OrganizationName] like N'" + CommonData.Function.Quote(Param.GetParam("LOrganizationName")) + "%'");

            // This filter excludes rows whose OrganizationNumber equals the given value, using <>
            // rather than =.
            if (Param.Contains("LOrganizationNumber"))
                stbSql.AppendLine(" and [OrganizationNumber] <> " + Param.GetSqlParam("LOrganizationNumber"));

            if (Param.Contains("SortColumn"))
            {
                // The column name is wrapped in brackets with any ']' doubled. The direction is
                // DESC only when SortType, trimmed and upper-cased, equals DESC: " desc " gives
                // DESC, while a missing SortType becomes an empty string through "" + and gives
                // ASC.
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

            stbSql.AppendLine(" INSERT INTO [MOrganization] ");
            stbSql.AppendLine(" ( ");
            stbSql.AppendLine(" [OrganizationName] ");
            stbSql.AppendLine(" ,[OrganizationNumber] ");
            stbSql.AppendLine(" ,[ParentID]");
            stbSql.AppendLine(" ,[CreateUser]");
            stbSql.AppendLine(" ,[IsWorkCenter]");
            stbSql.AppendLine(" ,[IsManagementBody]");
            stbSql.AppendLine(" ,[IsLand]");

            // The optional GUID column and its value are added under the same condition and in the
            // same position, so the column list and the VALUES list stay aligned.
            if (Param.Contains("GUID"))
            {
                stbSql.AppendLine(" ,[GUID] ");
            }
            stbSql.AppendLine(" ) ");
            stbSql.AppendLine(" VALUES ");
            stbSql.AppendLine(" ( ");
            stbSql.AppendLine(" " + Param.GetSqlParam("OrganizationName"));
            stbSql.AppendLine(" , " + Param.GetNullSqlParam("OrganizationNumber"));
            stbSql.AppendLine(" , " + Param.GetSqlParam("ParentID"));
            stbSql.AppendLine(" , " + Param.GetSqlParam("CreateUser"));
            stbSql.AppendLine(" , " + Param.GetSqlParam("IsWorkCenter"));
            stbSql.AppendLine(" , " + Param.GetSqlParam("IsManagementBody"));
            stbSql.AppendLine(" , " + Param.GetSqlParam("IsLand"));

            if (Param.Contains("GUID"))
            {
                stbSql.AppendLine(" , " + Param.GetSqlParam("GUID"));
            }
            stbSql.AppendLine(" ) ");

            // The statement is only returned; nothing is executed here.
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

            stbSql.AppendLine(" UPDATE [MOrganization] ");
            stbSql.AppendLine(" SET  ");
            // This no-op assignment keeps the SET list non-empty, so every later clause can start
            // with a comma; UpdateTime is refreshed on every update.
            stbSql.AppendLine(" [GUID] =  [GUID] "); 

            stbSql.AppendLine(" ,[UpdateTime]= getdate()");
            
            if (Param.Contains("OrganizationName"))
                stbSql.AppendLine(" ,[OrganizationName] =  " + Param.GetSqlParam("OrganizationName")); 

            if (Param.Contains("OrganizationNumber"))
                stbSql.AppendLine(" ,[OrganizationNumber] =  " + Param.GetSqlParam("OrganizationNumber")); 

            if (Param.Contains("ParentID"))
                stbSql.AppendLine(" ,[ParentID] = " + Param.GetSqlParam("ParentID"));

            if (Param.Contains("UpdateUser"))
                stbSql.AppendLine(" ,[UpdateUser] = " + Param.GetSqlParam("UpdateUser"));
            if (Param.Contains("IsWorkCenter"))
                stbSql.AppendLine(" ,[IsWorkCenter] =" + Param.GetSqlParam("IsWorkCenter"));
            if (Param.Contains("IsManagementBody"))
                stbSql.AppendLine(" ,[IsManagementBody] =" + Param.GetSqlParam("IsManagementBody"));
            if (Param.Contains("IsLand"))
                stbSql.AppendLine(" ,[IsLand] = " + Param.GetSqlParam("IsLand"));

            stbSql.AppendLine(" WHERE  ");
            // The row is chosen by comparing GUID, converted to nvarchar(40), with the GUID
            // parameter, so the id is matched as text.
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
            // The GUID parameter may hold several ids joined by commas: "a,b" yields two UPDATE
            // statements. Rows are soft-deleted by setting ValidFlag to 0, and only the listed ids
            // are touched; descendants are handled by deleteDetail.
            string[] arrGuid = Param.GetParam("GUID").Split(',');
            foreach (string guid in arrGuid)
            {
                stbSql.AppendLine(" UPDATE [MOrganization] ");
                stbSql.AppendLine(" SET ValidFlag=0 ");
                stbSql.AppendLine(" where ");
                stbSql.AppendLine(" convert(nvarchar(40),[GUID]) = '" + CommonData.Function.Quote(guid) + "'");
            }
            return stbSql.ToString();
        }
        /// <summary>
        /// 删除下级
        /// </summary>
        /// <param name="dtall">所有部门</param>
        /// <param name="pid">上级部门</param>
        /// <param name="sb">删除语句</param>
        public void deleteDetail(DataTable dtall, string pid, ref System.Text.StringBuilder sb)
        {
            // Recurses depth-first. For each row whose ParentID equals pid, it appends a
            // soft-delete statement and then visits that row's children, so pid itself is not
            // included. With rows A→B→C, calling it with A's GUID appends B and then C. The
            // ParentID links are expected to form a tree.
            DataRow[] drs = dtall.Select("ParentID='" + pid + "'");
            foreach (DataRow dr in drs)
            {
                sb.AppendLine(" UPDATE [MOrganization] ");
                sb.AppendLine(" SET ValidFlag=0 ");
                sb.AppendLine(" where ");
                sb.AppendLine(" convert(nvarchar(40),[GUID]) = '" + dr["GUID"].ToString() + "'");
                deleteDetail(dtall, dr["GUID"].ToString(), ref sb);
            }
        }

        /// <summary>
        /// 生成树型结构数据集
        /// </summary>
        /// <param name="perfix"></param>
        /// <returns></returns>
        public DataTable BuildTree(string perfix = "--")
        {
            // Only valid rows are loaded, so soft-deleted organizations drop out, and their
            // still-valid children cannot be reached from any root.
            DataSet ds = GetList(" and [ValidFlag]=1");
            DataTable dtAll = new DataTable();
            DataTable dtTree = new DataTable();
            if (ds != null && ds.Tables.Count > 0)
            {
                dtAll = ds.Tables[0];
                // Clone copies the schema only, so the tree starts empty with the same columns; if
                // no table comes back, an empty table without columns is returned.
                dtTree = dtAll.Clone();
                if (dtAll != null)
                {
                    DataView dv = new DataView(dtAll);
                    // Rows whose ParentID equals an empty string are treated as the top level.
                    dv.RowFilter = "ParentID=''";
                    DataTable dtOrder = dv.ToTable();
                    foreach (DataRow dr in dtOrder.Rows)
                    {
                        string level = "";
                        // Each root is added unprefixed and is followed at once by its whole
                        // subtree, which gives pre-order display order.
                        dtTree.Rows.Add(dr.ItemArray);
                        BindChild(dtAll, ref dtTree, dr["GUID"].ToString(), level, perfix);
                    }
                }
            }
            return dtTree;
            
        }

        /// <summary>
        /// 生成子
        /// </summary>
        /// <param name="dtall"></param>
        /// <param name="dtTree"></param>
        /// <param name="parentID"></param>
        /// <param name="level"></param>
        /// <param name="perfix"></param>
        private void BindChild(DataTable dtall, ref DataTable dtTree, string parentID, string level, string perfix = "--")
        {
            // Each ToTable call builds a new table. Renaming dr below therefore changes only the
            // copy added to dtTree and leaves dtall's names unprefixed for deeper calls.
            DataView dv = new DataView(dtall);
            dv.RowFilter = "ParentID='" + parentID + "'";
            if (dv.ToTable().Rows.Count > 0)
            {
                // The prefix grows once per level, and only when children exist. With "--", a
                // child shows as "--B" and a grandchild as "----C".
                level += perfix;
            }
            foreach (DataRow dr in dv.ToTable().Rows)
            {
                dr["OrganizationName"] = level + dr["OrganizationName"].ToString();
                dtTree.Rows.Add(dr.ItemArray);
                BindChild(dtall, ref dtTree, dr["GUID"].ToString(), level, perfix);
            }
        }

        /// <summary>
        /// 复制部门
        /// </summary>
        /// <param name="param"></param>
        public void CopyAdd(CommonData.WorkParameters param)
        {
            // All valid rows are loaded up front so that CopyDetail can walk the source subtree in
            // memory.
            DataSet dsAll = GetList(" and [ValidFlag]=1");

            DataSet ds = GetList("and [GUID]=" + param.GetSqlParam("SGUID"));
            // If SGUID matches no row, nothing is written.
            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count>0)
            {
                // Quote characters are stripped from the GetSqlParam result, so the bare id can be
                // re-wrapped in quotes here and passed to CopyDetail.
                string newid = param.GetSqlParam("GUID").Replace("'", "");
                DataRow dr = ds.Tables[0].Rows[0];
                string sql = "INSERT INTO [MOrganization]";
                sql += "(";
                sql += " [OrganizationName] ";
                sql += " ,[ParentID]";
                sql += " ,[CreateUser]";
                sql += " ,[GUID]";
                sql += ")";
                sql += "VALUES";
                sql += "(";
                // Only the name is copied from the source row. ParentID comes from the parameters
                // and CreateUser from CreateUserID, and the flag columns and OrganizationNumber
                // are not written.
                sql +="'"+ CommonData.Function.Quote(dr["OrganizationName"].ToString())+"'";
                sql+="," + param.GetSqlParam("ParentID");
                sql+="," + param.GetSqlParam("CreateUserID");
                sql += ",'" + newid + "'";
                sql += ")";
                // Descendant inserts are appended to the same string after the copy of the source
                // row, and the whole batch runs in a single ExecuteNonQuery call.
                CopyDetail(dsAll.Tables[0], param.GetSqlParam("SGUID").Replace("'", ""), newid, ref sql,param.GetSqlParam("CreateUserID").Replace("'",""));
                DBManager.ExecuteNonQuery(sql);
            }
        }

        /// <summary>
        /// 复制子部门
        /// </summary>
        /// <param name="dtall"></param>
        /// <param name="pid"></param>
        /// <param name="newid"></param>
        /// <param name="sql"></param>
        public void CopyDetail(DataTable dtall, string pid, string newid,ref string sql,string createuser)
        {
            // For each child of pid in the old tree, a fresh GUID is generated and the copy is
            // inserted under newid, which is the copy of its parent. The recursion then pairs the
            // child's old GUID with its new one. Copying A as A' with child B gives B' under A',
            // and B's children go under B'.
            DataRow[] drs = dtall.Select("ParentID='" + pid + "'");
            foreach (DataRow dr in drs)
            {
                string tempid = Guid.NewGuid().ToString();
                sql += "INSERT INTO [MOrganization]";
                sql += "(";
                sql += " [OrganizationName] ";
                sql += " ,[ParentID]";
                sql += " ,[CreateUser]";
                sql += " ,[GUID]";
                sql += ")";
                sql += "VALUES";
                sql += "(";
                sql += "'" + CommonData.Function.Quote(dr["OrganizationName"].ToString()) + "'";
                sql += ",'" + newid + "'";
                sql += ",'" + createuser + "'";
                sql += ",'" + tempid + "'";
                sql += ")";

                CopyDetail(dtall, dr["GUID"].ToString(), tempid, ref sql,createuser);
            }
        }

        public System.Data.DataTable GetAllOrganizationAndOther()
        {
            System.Text.StringBuilder stbSql = new System.Text.StringBuilder();

            // Every SELECT yields the same nine columns, so UNION ALL can stack them. Ids are
            // turned into lower-cased nvarchar text, so GUID, DepotID, LineID and SeqID can be
            // compared as strings across the sources.
            stbSql.AppendLine("SELECT OrganizationName as Name,LOWER(convert(nvarchar(40),GUID)) as GUID,LOWER(convert(nvarchar(40),ParentID)) as DepotID,'' as LineID,'' as SeqID,'' as AssetID,'0' as NodeType,'D00' as NodeType2,'folder.gif' as Icon FROM MOrganization Where ValidFlag=1 AND IsWorkCenter=0 AND IsManagementBody=0 AND IsLand=0");

            stbSql.AppendLine("UNION ALL");

            // Organizations are split by flag: D00 when none of the three flags is set, D01 for
            // management bodies, D02 for work centers and D03 for land. A row with more than one
            // flag set appears once per matching branch.
            stbSql.AppendLine("SELECT OrganizationName as Name,LOWER(convert(nvarchar(40),GUID)) as GUID,LOWER(convert(nvarchar(40),ParentID)) as DepotID,'' as LineID,'' as SeqID,'' as AssetID,'0' as NodeType,'D01' as NodeType2,'journal.gif' as Icon FROM MOrganization Where ValidFlag=1 AND IsManagementBody=1");

            stbSql.AppendLine("UNION ALL");

            stbSql.AppendLine("SELECT OrganizationName as Name,LOWER(convert(nvarchar(40),GUID)) as GUID,LOWER(convert(nvarchar(40),ParentID)) as DepotID,'' as LineID,'' as SeqID,'' as AssetID,'0' as NodeType,'D02' as NodeType2,'margin_flag.gif' as Icon FROM MOrganization Where ValidFlag=1 AND IsWorkCenter=1");

            stbSql.AppendLine("UNION ALL");

            stbSql.AppendLine("SELECT OrganizationName as Name,LOWER(convert(nvarchar(40),GUID)) as GUID,LOWER(convert(nvarchar(40),ParentID)) as DepotID,'' as LineID,'' as SeqID,'' as AssetID,'0' as NodeType,'D03' as NodeType2,'notes.gif' as Icon FROM MOrganization Where ValidFlag=1 AND IsLand=1");

            stbSql.AppendLine("UNION ALL");

            stbSql.AppendLine("SELECT LineName as Name,LOWER(convert(nvarchar(40),GUID)) as GUID,LOWER(convert(nvarchar(40),DepotID)) as DepotID,'' as LineID,'' as SeqID,'' as AssetID,'1' as NodeType,'1' as NodeType2,'tasks.gif' as Icon FROM MProductionLine Where ValidFlag=1");

            stbSql.AppendLine("UNION ALL");

            // Sequences take their DepotID from the joined production line, and only rows where
            // both the sequence and the line are valid are kept.
            stbSql.AppendLine("SELECT a.SequenceName as Name,LOWER(convert(nvarchar(40),a.GUID)) as GUID,LOWER(convert(nvarchar(40),b.DepotID)) as DepotID,a.LineID,'' as SeqID,'' as AssetID,'2' as NodeType,'2' as NodeType2,'margin_down.gif' as Icon FROM MSequence a INNER JOIN MProductionLine b ON a.LineID=convert(nvarchar(40),b.GUID) Where a.ValidFlag=1 and b.ValidFlag=1");

            stbSql.AppendLine("UNION ALL");

            // Assets use OrganizeID as DepotID and carry line, sequence and parent-asset ids; a
            // NULL ParentAssetID becomes an empty string.
            stbSql.AppendLine("SELECT AssetBarcode as Name,LOWER(convert(nvarchar(40),AssetID)) as GUID,LOWER(convert(nvarchar(40),OrganizeID)) as DepotID,LOWER(convert(nvarchar(40),ProductLine)) as LineID,LOWER(convert(nvarchar(40),SeqID)) as SeqID,ISNULL(LOWER(convert(nvarchar(40),ParentAssetID)),'') as AssetID,'3' as NodeType,'3' as NodeType2,'junk.gif' as Icon FROM DAsset Where ValidFlag=1");

            // Only the first table of the result is returned.
            return DBManager.ExecuteDataSet(stbSql.ToString()).Tables[0];
        }

    }
}
