using System.Data.SqlClient;
using System.Data;

namespace Com.MideRo.DAL
{
    //工具类(直接调用，无需声明对象)
    public class SqlHelper
    {
        #region 私有方法(辅助方法)
        
        static readonly string strcon = "server=.;database=MideRoPermit;uid=sa;pwd=<DB_PASSWORD>";
        static SqlConnection con = null;
        static SqlCommand cmd = null;
        //打开数据库
        static void Open()
        {
            con = new SqlConnection(strcon);
            con.Open();
        }
        //关闭数据库
        static void Close()
        {
            con.Close();
        }
        //命令预处理
        static void PreparedCommand(string sql, params SqlParameter[] sqlparameters)
        {
            // Every call opens a new connection and overwrites the shared con and cmd fields, so
            // Close only affects the most recent connection.
            Open();
            cmd = new SqlCommand(sql, con);
            cmd.Parameters.Clear();
            // A null or empty parameter array is allowed and runs the SQL with no parameters.
            if (sqlparameters != null && sqlparameters.Length > 0)
            {
                foreach (SqlParameter para in sqlparameters)
                {
                    // An SqlParameter can belong to only one command's collection at a time, so
                    // callers build new parameter objects for each call instead of reusing them.
                    cmd.Parameters.Add(para);
                }
            }
        }

        #endregion
           #region 公共方法(外部调用)
        //查询方法
        public static DataTable ExecuteQuery(string sql, params SqlParameter[] sqlparameters)
        {
            PreparedCommand(sql, sqlparameters);
            DataTable table = new DataTable();
            SqlDataAdapter sda = new SqlDataAdapter(cmd);
            sda.Fill(table);
            Close();
            return table;
        }

      
        //增删改
        public static void ExecuteNonQuery(string sql, params SqlParameter[] sqlparameters)
        {
            PreparedCommand(sql, sqlparameters);
            cmd.ExecuteNonQuery();
            Close();
        }

        //查询结果集（返回数据读取器）
        public static SqlDataReader ExecuteReader(string sql, params SqlParameter[] sqlparameters)
        {
            PreparedCommand(sql, sqlparameters);
            //约定：执行返回结果集的命令时必须声明关闭操作将与之连接的连接对象
            SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection);
            return reader;      
        }

        #endregion


    }
}
