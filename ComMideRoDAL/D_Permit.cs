/*
 * Reads and writes the permission tables (actions, roles and the role–action link table) through
 * SqlHelper's static methods. Each method runs one fixed SQL statement with typed parameters and
 * returns a DataTable or nothing. Each call opens and closes its own connection, so clearing a
 * role's links and adding new ones are separate statements unless the caller wraps them in
 * SqlHelper.ExecuteTransaction.
 */
using System.Linq;
using Com.MideRo.Model;
using System.Data.SqlClient;
using System.Data;

namespace Com.MideRo.DAL
{
    //D:DataAccessLayer(数据访问层)
    public class D_Permit
    {
    
        /// <summary>
        /// The newest actions come first, because rows are sorted by descending AId.
        /// </summary>
        static readonly string selectAllActionSql = "select * from MideRo_Action order by AId Desc";
        public DataTable SelectAllAction()
        {
            return SqlHelper.ExecuteQuery(selectAllActionSql);
        }
        /// <summary>
        /// There is no column list, so the two values fill the table's columns in their declared
        /// order.
        /// </summary>
        static readonly string addActionSql = "insert into MideRo_Action values(@AName,@AValue)";
        public void AddAction(M_MideRo_Action action)
        {
            SqlParameter[] sqlparameters = 
            {
                new SqlParameter("@AName",SqlDbType.VarChar,50)
                ,new SqlParameter("@AValue",SqlDbType.VarChar,50)
            };
            // The parameters are matched to the statement by name, so the array order only has to
            // match these index assignments.
            sqlparameters[0].Value = action.AName;
            sqlparameters[1].Value = action.AValue;
            SqlHelper.ExecuteNonQuery(addActionSql, sqlparameters);
        }
        /// <summary>
        /// The newest roles come first, because rows are sorted by descending RId.
        /// </summary>
        static readonly string selectAllRoleSql = "select * from MideRo_Role order by RId Desc";
        public DataTable SelectAllRole()
        {
            return SqlHelper.ExecuteQuery(selectAllRoleSql);
        }
        /// <summary>
        /// The single value fills the table's columns by position, as in addActionSql.
        /// </summary>
        static readonly string addRoleSql = "insert into MideRo_Role values(@RName)";
        public void AddRole(M_MideRo_Role role)
        {
            SqlParameter para = new SqlParameter("@RName",SqlDbType.VarChar,50);
            para.Value = role.RName;
            SqlParameter[] sqlparameters = { para };
            SqlHelper.ExecuteNonQuery(addRoleSql, sqlparameters);
        }

        /// <summary>
        /// This returns only actions linked to the role through MideRo_Role_Action; a role with
        /// no links gives an empty table.
        /// </summary>
        static readonly string selectRoleActionSql = "select a.* from MideRo_Action as a join MideRo_Role_Action as b on a.AId = b.AId where b.RId=@RId";
        public DataTable SelectRoleAction(string rid)
        {
            SqlParameter para = new SqlParameter("@RId",SqlDbType.Int,4);
            // The string is converted to Int when the command runs, so a non-numeric rid fails at
            // execution, not here. A missing rid is sent as NULL and matches no row.
            para.Value = (object)rid ?? System.DBNull.Value;
            SqlParameter[] sqlparameters = { para };
            // Each returned row has only the action columns, because the query selects a.*.
            return SqlHelper.ExecuteQuery(selectRoleActionSql, sqlparameters);
        }

    
        static readonly string deleteRoleActionSql = "delete from MideRo_Role_Action where RId=@RId";
        /// <summary>
        /// This removes every link for the role but leaves the role and its actions in place; a
        /// role with no links deletes nothing.
        /// </summary>
        public void DeleteRoleAction(string rid)
        {
            SqlParameter para = new SqlParameter("@RId", SqlDbType.Int, 4);
            // The string is converted to Int only when the command runs.
            para.Value = rid;
            SqlParameter[] sqlparameters = { para };
            SqlHelper.ExecuteNonQuery(deleteRoleActionSql, sqlparameters);
        }

        static readonly string addRoleActionSql = "insert into MideRo_Role_Action values(@RId,@AId)";
        public void AddRoleAction(string aid, string rid)
        {
            SqlParameter[] sqlparameters = 
            {
                 new SqlParameter("@RId",SqlDbType.Int,4)
                  ,new SqlParameter("@AId",SqlDbType.Int,4)
                   
            };
            sqlparameters[0].Value = rid;
            sqlparameters[1].Value = aid;
            SqlHelper.ExecuteNonQuery(addRoleActionSql, sqlparameters);
        
        }
    }
}
