using System;
using System.Collections.Generic;
using System.Data;


namespace Com.MideRo.BLL
{
    /// <summary>
    /// 权限逻辑类
    /// </summary>
    public class B_Permit
    {
        /// <summary>
        /// 权限数据层
        /// </summary>
        private DAL.D_Permit permitDAL = new DAL.D_Permit();

        /// <summary>
        /// 获取全部权限点
        /// </summary>
        /// <returns></returns>
        public List<Model.M_MideRo_Action> GetAllActionList()
        {
            // Stays null when the table is null or has no rows, so callers must check for null
            // rather than an empty list.
            List<Model.M_MideRo_Action> actionList = null;
            DataTable dt = permitDAL.SelectAllAction();
            if (dt != null && dt.Rows.Count > 0)
            {
                actionList = new List<Model.M_MideRo_Action>();
                Model.M_MideRo_Action action = null;
                foreach (DataRow dr in dt.Rows)
                {
                    action = new Model.M_MideRo_Action();
                    action.AId = Convert.ToInt32(dr["AId"]);
                    action.AName = dr["AName"].ToString();
                    action.AValue = dr["AValue"].ToString();
                    actionList.Add(action);
                }
            }
            return actionList;
        }

        /// <summary>
        /// 获取角色列表
        /// </summary>
        /// <returns></returns>
        public List<Model.M_MideRo_Role> GetAllRoleList()
        {
            // Null, not an empty list, when no roles are found.
            List<Model.M_MideRo_Role> roleList = null;
            DataTable dt = permitDAL.SelectAllRole();
            if (dt != null && dt.Rows.Count > 0)
            {
                roleList = new List<Model.M_MideRo_Role>();
                Model.M_MideRo_Role role = null;
                foreach (DataRow dr in dt.Rows)
                {
                    role = new Model.M_MideRo_Role();
                    role.RId = Convert.ToInt32(dr["RId"]);
                    role.RName = dr["RName"].ToString();
                    roleList.Add(role);
                }
            }
            return roleList;
        }

        /// <summary>
        /// 获取角色权限
        /// </summary>
        /// <param name="rid"></param>
        /// <returns></returns>
        public List<int> GetRoleActionList(string rid)
        {
            // Null when the role has no permissions; every AId must convert to an int or
            // Convert.ToInt32 throws.
            List<int> aidList = null;
            DataTable dt = permitDAL.SelectRoleAction(rid);
            if (dt != null && dt.Rows.Count > 0)
            {
                aidList = new List<int>();
                foreach (DataRow dr in dt.Rows)
                {
                    aidList.Add(Convert.ToInt32(dr["AId"]));
                }
            }
            return aidList;
        }

        /// <summary>
        /// 添加权限点
        /// </summary>
        /// <param name="action"></param>
        public void AddAction(Model.M_MideRo_Action action)
        {
            permitDAL.AddAction(action);
        }

        /// <summary>
        /// 添加角色
        /// </summary>
        /// <param name="role"></param>
        public void AddRole(Model.M_MideRo_Role role)
        {
            permitDAL.AddRole(role);
        }

        /// <summary>
        /// 为角色添加权限
        /// </summary>
        /// <param name="aids"></param>
        public void AddRoleAction(string aids, string rid)
        {
            // Existing permissions for the role are deleted before the new ids are added, so the
            // call replaces the whole set rather than merging; all of it is one transaction, so a
            // failure partway through leaves the role's permissions as they were.
            DAL.SqlHelper.ExecuteTransaction(() =>
            {
                permitDAL.DeleteRoleAction(rid);
                // Each piece between commas is passed on unchanged: spaces are not trimmed, duplicates
                // are not removed, and an empty string or a trailing comma yields an empty id. A null
                // aids throws, and the delete is rolled back.
                foreach (string aid in aids.Split(','))
                {
                    permitDAL.AddRoleAction(aid, rid);
                }
            });
        }
    }
}
