using System;

namespace CommonData
{
    /// <summary>
    /// Base class of the DAOs. A DAO returns the SQL text of an insert, update or delete from
    /// _Add, _Update and _Delete; Add, Update and Delete run that text.
    /// </summary>
    public abstract class BaseDao
    {
        /// <summary>
        /// The database the DAO runs its SQL on.
        /// </summary>
        public DataBaseManager DBManager { get; set; }

        /// <summary>
        /// 新增
        /// </summary>
        /// <param name="Param">入力参数</param>
        /// <returns>Insert语句</returns>
        public virtual string _Add(WorkParameters Param)
        {
            throw new NotSupportedException(GetType().Name + " has no insert.");
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="Param">入力参数</param>
        /// <returns>Update语句</returns>
        public virtual string _Update(WorkParameters Param)
        {
            throw new NotSupportedException(GetType().Name + " has no update.");
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="Param">入力参数</param>
        /// <returns>Delete语句</returns>
        public virtual string _Delete(WorkParameters Param)
        {
            throw new NotSupportedException(GetType().Name + " has no delete.");
        }

        /// <summary>
        /// Runs the SQL text of _Add.
        /// </summary>
        /// <param name="Param">入力参数</param>
        /// <returns>the rows affected</returns>
        public int Add(WorkParameters Param)
        {
            return DBManager.ExecuteNonQuery(_Add(Param));
        }

        /// <summary>
        /// Runs the SQL text of _Update.
        /// </summary>
        /// <param name="Param">入力参数</param>
        /// <returns>the rows affected</returns>
        public int Update(WorkParameters Param)
        {
            return DBManager.ExecuteNonQuery(_Update(Param));
        }

        /// <summary>
        /// Runs the SQL text of _Delete.
        /// </summary>
        /// <param name="Param">入力参数</param>
        /// <returns>the rows affected</returns>
        public int Delete(WorkParameters Param)
        {
            return DBManager.ExecuteNonQuery(_Delete(Param));
        }
    }
}
