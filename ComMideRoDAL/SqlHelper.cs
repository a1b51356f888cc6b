/*
 * Runs SQL against one fixed database through static methods that keep their connection, command
 * and transaction in per-thread fields. Each query or non-query opens a connection, builds the
 * command, executes it and closes the connection in a finally block. ExecuteTransaction sets tran,
 * so Open and Close skip their work and every command inside work shares one connection and
 * transaction. The work is committed only if it returns normally. ExecuteReader leaves the
 * connection open until the caller closes the returned reader.
 */
using System;
using System.Data.SqlClient;
using System.Data;

namespace Com.MideRo.DAL
{
    //工具类(直接调用，无需声明对象)
    public class SqlHelper
    {
        #region 私有方法(辅助方法)
        
        static readonly string strcon = "server=.;database=MideRoPermit;uid=sa;pwd=<DB_PASSWORD>";
        /// <summary>
        /// ThreadStatic fields start as null on every thread, so each thread builds its own
        /// objects.
        /// </summary>
        [ThreadStatic] static SqlConnection con = null;
        [ThreadStatic] static SqlCommand cmd = null;
        [ThreadStatic] static SqlTransaction tran = null;
        //打开数据库(事务中沿用事务的连接)
        static void Open()
        {
            if (tran != null)
                return;
            con = new SqlConnection(strcon);
            con.Open();
        }
        //关闭数据库
        static void Close()
        {
            // While a transaction is running, the connection stays open for later commands;
            // ExecuteTransaction closes it after clearing tran.
            if (tran == null)
                con.Close();
        }
        //命令预处理
        static void PrepareCommand(string sql, params SqlParameter[] sqlparameters)
        {
            // Every call opens a new connection (inside a transaction, reuses its connection) in
            // this thread's own con and cmd fields, so concurrent requests never share them.
            Open();
            // Passing tran is needed because SqlClient rejects a command on a connection that has
            // a pending transaction unless the command carries it.
            cmd = new SqlCommand(sql, con, tran);
            cmd.Parameters.Clear();
            if (sqlparameters != null && sqlparameters.Length > 0)
            {
                foreach (SqlParameter para in sqlparameters)
                {
                    // A SqlParameter can belong to only one command's collection, so callers must
                    // build new parameter objects for each call.
                    cmd.Parameters.Add(para);
                }
            }
        }

        #endregion
           #region 公共方法(外部调用)
        //查询方法
        public static DataTable ExecuteQuery(string sql, params SqlParameter[] sqlparameters)
        {
            PrepareCommand(sql, sqlparameters);
            DataTable table = new DataTable();
            // Fill leaves an already-open connection open, so the finally block below has to close
            // it.
            SqlDataAdapter sda = new SqlDataAdapter(cmd);
            try
            {
                sda.Fill(table);
            }
            finally
            {
                Close();
            }
            return table;
        }

      
        //增删改
        public static void ExecuteNonQuery(string sql, params SqlParameter[] sqlparameters)
        {
            PrepareCommand(sql, sqlparameters);
            try
            {
                cmd.ExecuteNonQuery();
            }
            finally
            {
                Close();
            }
        }

        //事务：work中的增删改共用一个连接，全部成功才提交，否则回滚
        public static void ExecuteTransaction(Action work)
        {
            // Open runs before tran is set, so it always creates a fresh connection here.
            Open();
            try
            {
                // If work throws, Commit is skipped and disposing the uncommitted transaction
                // rolls it back.
                using (tran = con.BeginTransaction())
                {
                    work();
                    tran.Commit();
                }
            }
            finally
            {
                // tran has to be null before Close, or Close would leave the connection open.
                tran = null;
                Close();
            }
        }

        //查询结果集（返回数据读取器）
        public static SqlDataReader ExecuteReader(string sql, params SqlParameter[] sqlparameters)
        {
            PrepareCommand(sql, sqlparameters);
            //约定：执行返回结果集的命令时必须声明关闭操作将与之连接的连接对象
            try
            {
                // With CloseConnection, closing the reader also closes con, so the caller must
                // close or dispose the reader.
                return cmd.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch
            {
                // No reader exists to close the connection when execution fails, so it is closed
                // here before rethrowing.
                Close();
                throw;
            }
        }

        #endregion


    }
}
