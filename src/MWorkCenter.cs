/*
 * Reads and writes the MWorkCenter table, and reads how its rows link to management bodies, assets
 * and production lines through MNodeRelate. Each Get method builds a T-SQL string in a
 * StringBuilder and runs it through DBManager.ExecuteDataSet, returning a DataSet. The overrides
 * _Add, _Update and _Delete only build and return statement text and run nothing themselves.
 * Deletion is a soft delete that sets ValidFlag to '0', and most reads filter on ValidFlag = '1',
 * so a deleted row stays in the table but drops out of those lists.
 */
using System;
using System.Data;
using System.Text;
using CommonData;

namespace SystemDao
{
    public class MWorkCenter : BaseDao
    {
        /// <summary>
        /// Assigns no DBManager here; the Get methods call DBManager, while _Add, _Update and
        /// _Delete only build strings and do not touch it.
        /// </summary>
        public MWorkCenter()
		{

		}
        public MWorkCenter(String SqlConnectStr)
        {
            //构造连接串对象
            this.DBManager = new DataBaseManager(SqlConnectStr);
        }
        /// <summary>
        /// The caller's fragment is appended straight after the FROM clause with no WHERE of its
        /// own, so it must supply the whole condition (starting with "where") or be empty; no
        /// ValidFlag filter is applied.
        /// </summary>
        public DataSet GetList(String sql)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(" SELECT  ");
            strSql.AppendLine(" [GUID] ");
            strSql.AppendLine(" ,[WorkCenterName] ");
            strSql.AppendLine(" ,[WorkCenterNumber] ");
            strSql.AppendLine(" FROM [dbo].[MWorkCenter] ");
            strSql.AppendLine(sql);

            return DBManager.ExecuteDataSet(strSql.ToString());
        }

        /// <summary>
        /// Only valid rows are returned, and the caller's fragment lands after "[ValidFlag] = '1'"
        /// and before the ORDER BY, so it must start with "and" or be empty, and must not carry its
        /// own ordering.
        /// </summary>
        public DataSet GetGridList(String sql)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(" SELECT  ");
            strSql.AppendLine(" [GUID] ");
            strSql.AppendLine(" ,[WorkCenterName] ");
            strSql.AppendLine(" ,[WorkCenterNumber] ");
            strSql.AppendLine(" FROM [dbo].[MWorkCenter] ");
            strSql.AppendLine(" where ");
            strSql.AppendLine(" [ValidFlag] = '1' ");
            strSql.AppendLine(sql);
            strSql.AppendLine(" order by [WorkCenterName] ");

            return DBManager.ExecuteDataSet(strSql.ToString());
        }

        public DataSet GetList(WorkParameters Param)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(" SELECT  ");
            strSql.AppendLine(" [GUID] ");
            strSql.AppendLine(" ,[WorkCenterName] ");
            strSql.AppendLine(" ,[WorkCenterNumber] ");
            strSql.AppendLine(" FROM [dbo].[MWorkCenter] ");
            // "1=1" lets every optional filter below begin with "and", whichever of them are
            // present.
            strSql.AppendLine(" where 1=1 ");

            if (Param.Contains("GUID"))
                strSql.AppendLine(" and convert(nvarchar(40),[GUID]) = " + Param.GetSqlParam("GUID"));

            if (Param.Contains("ValidFlag"))
                strSql.AppendLine(" and [ValidFlag] = " + Param.GetSqlParam("ValidFlag"));

            if (Param.Contains("LWorkCenterName"))
                strSql.AppendLine(" and [WorkCenterName] like N'" + Function.Quote(Param.GetParam("LWorkCenterName")) + "%'");

            if (Param.Contains("SortColumn"))
            {
                // Doubling "]" keeps the name inside one bracketed identifier, so "a]b" becomes
                // "[a]]b]". A null value yields the empty identifier "[]".
                string sortColumn = (Param.GetParam("SortColumn") ?? "").Replace("]", "]]");
                // Only a trimmed, case-insensitive "desc" sorts descending; "DESC " gives desc,
                // while "down", empty or a missing SortType all give asc.
                string sortType = String.Equals((Param.GetParam("SortType") ?? "").Trim(), "desc", StringComparison.OrdinalIgnoreCase) ? "desc" : "asc";
                strSql.Append(" order by [" + sortColumn + "] " + sortType);
            }

            return DBManager.ExecuteDataSet(strSql.ToString());
        }

        public DataSet GetManagementBodyList(string id)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(" select ");
            strSql.AppendLine(" t.[GUID] ");
            strSql.AppendLine(" ,t.[ManagementBodyName] ");
            strSql.AppendLine(" ,t.[ManagementBodyNumber] ");
            strSql.AppendLine(" ,t.[ValidFlag] ");
            // Count is the number of valid MNodeRelate rows with id as NodeID and this body as
            // ParentNodeID; 0 gives the BlackStar icon and any other count gives LightStar.
            strSql.AppendLine(" ,case t.[Count] ");
            strSql.AppendLine(" when '0' then 'BlackStar' ");
            strSql.AppendLine(" else 'LightStar' end as [Icon] ");
            strSql.AppendLine(" from ( ");
            strSql.AppendLine(" SELECT  ");
            strSql.AppendLine(" a.[GUID] ");
            strSql.AppendLine(" ,a.[ManagementBodyName] ");
            strSql.AppendLine(" ,a.[ManagementBodyNumber] ");
            strSql.AppendLine(" ,a.[ValidFlag] ");
            strSql.AppendLine(" ,(Select count(1) from dbo.MNodeRelate ");
            strSql.AppendLine(" where ");
            strSql.AppendLine(" NodeID='" + Function.Quote(id) + "' and [ParentNodeID] = a.[GUID] and [ValidFlag] = '1') as [Count] ");
            strSql.AppendLine(" FROM [dbo].[MManagementBody] as a ");
            strSql.AppendLine(" ) as t ");
            strSql.AppendLine(" where ");
            strSql.AppendLine(" t.[ValidFlag] = '1' ");
            // Linked bodies come first because Count desc puts every nonzero count ahead of 0,
            // then names break ties.
            strSql.AppendLine(" order by t.[Count] desc,[ManagementBodyName] ");

            return DBManager.ExecuteDataSet(strSql.ToString());
        }

        public DataSet GetAssetList(string id)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(" select ");
            strSql.AppendLine(" t.[GUID] ");
            strSql.AppendLine(" ,t.[AssetBarcode] ");
            strSql.AppendLine(" ,t.[AssetName] ");
            strSql.AppendLine(" ,t.[ValidFlag] ");
            strSql.AppendLine(" ,case t.[Count] ");
            strSql.AppendLine(" when '0' then 'BlackStar' ");
            strSql.AppendLine(" else 'LightStar' end as [Icon] ");
            strSql.AppendLine(" from ( ");
            strSql.AppendLine(" SELECT  ");
            strSql.AppendLine(" a.[GUID] ");
            strSql.AppendLine(" ,a.[AssetBarcode] ");
            strSql.AppendLine(" ,a.[AssetName] ");
            strSql.AppendLine(" ,a.[ValidFlag] ");
            strSql.AppendLine(" ,(Select count(1) from dbo.MNodeRelate ");
            strSql.AppendLine(" where ");
            // The link direction is reversed from GetManagementBodyList: here the asset is NodeID
            // and id is ParentNodeID.
            strSql.AppendLine(" NodeID=a.[GUID] and [ParentNodeID] = '" + Function.Quote(id) + "' and [ValidFlag] = '1') as [Count] ");
            strSql.AppendLine(" ,(Select count(1) from dbo.MNodeRelate  ");
            strSql.AppendLine(" where  ");
            // EctCount counts the asset's valid links to any parent other than id.
            strSql.AppendLine(" NodeID=a.[GUID] and [ParentNodeID] <> '" + Function.Quote(id) + "' and [ValidFlag] = '1') as [EctCount]  ");
            strSql.AppendLine(" FROM [dbo].[DAsset] as a ");
            strSql.AppendLine(" ) as t ");
            strSql.AppendLine(" where ");
            strSql.AppendLine(" t.[ValidFlag] = '1' ");
            // Keeping only EctCount = 0 hides assets already linked elsewhere. An asset linked to
            // id and to one other parent has EctCount 1 and is dropped; an unlinked asset has
            // Count 0 and EctCount 0 and shows with BlackStar.
            strSql.AppendLine(" and t.[EctCount] = 0 ");
            strSql.AppendLine(" order by t.[Count] desc,[AssetBarcode] ");

            return DBManager.ExecuteDataSet(strSql.ToString());
        }

        public DataSet GetProductionLineList(string id)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(" select ");
            strSql.AppendLine(" t.[GUID] ");
            strSql.AppendLine(" ,t.[LineNumber] ");
            strSql.AppendLine(" ,t.[LineName] ");
            strSql.AppendLine(" ,t.[ValidFlag] ");
            strSql.AppendLine(" ,case t.[Count] ");
            strSql.AppendLine(" when '0' then 'BlackStar' ");
            strSql.AppendLine(" else 'LightStar' end as [Icon] ");
            strSql.AppendLine(" from ( ");
            strSql.AppendLine(" SELECT  ");
            strSql.AppendLine(" a.[GUID] ");
            strSql.AppendLine(" ,a.[LineNumber] ");
            strSql.AppendLine(" ,a.[LineName] ");
            strSql.AppendLine(" ,a.[ValidFlag] ");
            strSql.AppendLine(" ,(Select count(1) from dbo.MNodeRelate ");
            strSql.AppendLine(" where ");
            // Same pattern as GetAssetList, applied to production lines: Count is links under id,
            // EctCount links under any other parent.
            strSql.AppendLine(" NodeID=a.[GUID] and [ParentNodeID] = '" + Function.Quote(id) + "' and [ValidFlag] = '1') as [Count] ");
            strSql.AppendLine(" ,(Select count(1) from dbo.MNodeRelate  ");
            strSql.AppendLine(" where  ");
            strSql.AppendLine(" NodeID=a.[GUID] and [ParentNodeID] <> '" + Function.Quote(id) + "' and [ValidFlag] = '1') as [EctCount]  ");
            strSql.AppendLine(" FROM [dbo].[MProductionLine] as a ");
            strSql.AppendLine(" ) as t ");
            strSql.AppendLine(" where ");
            strSql.AppendLine(" t.[ValidFlag] = '1' ");
            // A line already linked under another parent is left out, so the list offers only
            // lines that are free or already under id.
            strSql.AppendLine(" and t.[EctCount] = 0 ");
            strSql.AppendLine(" order by t.[Count] desc,[LineNumber] ");

            return DBManager.ExecuteDataSet(strSql.ToString());
        }

        /// <summary>
        /// Returns INSERT text without running it. The column list and VALUES list are built by
        /// matching conditionals in the same order, so any column added to one must be added to the
        /// other at the same place.
        /// </summary>
        public override string _Add(WorkParameters Param)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(" INSERT INTO [MWorkCenter] ");
            strSql.AppendLine(" ( ");
            strSql.AppendLine("  [GUID] ");
            strSql.AppendLine(" , [WorkCenterName] ");
            strSql.AppendLine(" , [WorkCenterNumber] ");
            // CreateUser and UpdateUser act only as switches; their own values are never read, and
            // both columns take the value of the "User" parameter.
            if (Param.Contains("CreateUser"))
                strSql.AppendLine(" , [CreateUser] ");
            if (Param.Contains("UpdateUser"))
                strSql.AppendLine(" , [UpdateUser] ");
            strSql.AppendLine(" ) ");
            strSql.AppendLine(" VALUES ");
            strSql.AppendLine(" ( ");
            // The GUID is generated by SQL Server with newid(), so any GUID in Param is ignored on
            // insert.
            strSql.AppendLine("  newid()");
            strSql.AppendLine(" , " + Param.GetSqlParam("WorkCenterName"));
            strSql.AppendLine(" , " + Param.GetSqlParam("WorkCenterNumber"));
            if (Param.Contains("CreateUser"))
                strSql.AppendLine(" , " + Param.GetSqlParam("User"));
            if (Param.Contains("UpdateUser"))
                strSql.AppendLine(" , " + Param.GetSqlParam("User"));
            strSql.AppendLine(" ) ");

            return strSql.ToString();
        }

        /// <summary>
        /// Always stamps UpdateTime and UpdateUser, so "User" is read unconditionally here, unlike
        /// in _Delete. Name, number and ValidFlag change only when their keys are present.
        /// </summary>
        public override string _Update(WorkParameters Param)
        {
            StringBuilder strSql = new StringBuilder();

            strSql.AppendLine(" UPDATE [MWorkCenter] ");
            strSql.AppendLine(" SET  ");
            strSql.AppendLine(" [UpdateTime] =  getdate()");
            strSql.AppendLine(" ,[UpdateUser] =  " + Param.GetSqlParam("User"));
            if (Param.Contains("WorkCenterName"))
                strSql.AppendLine(" ,[WorkCenterName] =  " + Param.GetSqlParam("WorkCenterName"));
            if (Param.Contains("WorkCenterNumber"))
                strSql.AppendLine(" ,[WorkCenterNumber] =  " + Param.GetSqlParam("WorkCenterNumber"));
            if (Param.Contains("ValidFlag"))
                strSql.AppendLine(" ,[ValidFlag] =  " + Param.GetSqlParam("ValidFlag"));
            strSql.AppendLine(" WHERE  ");
            // Every row whose GUID text equals the given value is updated; the value comes from
            // GetSqlParam and is appended as returned.
            strSql.AppendLine(" convert(nvarchar(40),[GUID]) =  " + Param.GetSqlParam("GUID"));

            return strSql.ToString();
        }

        /// <summary>
        /// Soft delete: the row is kept and ValidFlag becomes '0', which removes it from the reads
        /// that filter on ValidFlag = '1'.
        /// </summary>
        public override string _Delete(WorkParameters Param)
        {
            StringBuilder strSql = new StringBuilder();

            strSql.AppendLine(" UPDATE [MWorkCenter] ");
            strSql.AppendLine(" SET  ");
            strSql.AppendLine(" [UpdateTime] =  getdate()");
            // UpdateUser is set only when "User" is given; otherwise that column keeps its earlier
            // value while UpdateTime is still refreshed.
            if (Param.Contains("User"))
                strSql.AppendLine(" ,[UpdateUser] =  " + Param.GetSqlParam("User"));
            strSql.AppendLine(" ,[ValidFlag] = '0' ");
            strSql.AppendLine(" WHERE  ");
            strSql.AppendLine(" convert(nvarchar(40),[GUID]) =  " + Param.GetSqlParam("GUID"));

            return strSql.ToString();
        }
    }
}
