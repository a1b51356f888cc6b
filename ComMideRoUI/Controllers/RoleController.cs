/*
 * Manages roles and which actions each role may use. It lists roles as total/rows JSON and saves
 * posted roles. PermitRole loads every action, the role's current actions and the role id into
 * ViewBag for its view. PermitRoleAction saves a role-action pair read from the aid and RId form
 * fields. Each successful save returns a script that closes the parent window's dialog, and each
 * failure returns the error text.
 */
using Com.MideRo.BLL;
using Com.MideRo.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Mvc;

namespace Com.MideRo.UI.Controllers
{
    public class RoleController : Controller
    {
        B_Permit permitBLL = new B_Permit();
        //
        // GET: /Role/

        public ActionResult Index()
        {
            return View();
        }

        [HttpPost]
        public ActionResult LoadRoleData()
        {
            // A null result becomes an empty list, giving total 0 rather than a null reference on
            // Count.
            var list = this.permitBLL.GetAllRoleList() ?? new List<M_MideRo_Role>();
            var res = new
            {
                total = list.Count,
                rows=list
            };
            // No AllowGet is passed, so Json would refuse a GET request; the HttpPost attribute
            // already keeps GETs out.
            return Json(res);
        }

        [HttpGet]
        public ActionResult AddRole()
        {
            return View();
        }


        [HttpPost]
        public ActionResult AddRole(M_MideRo_Role role)
        {
            try
            {
                this.permitBLL.AddRole(role);

                StringBuilder builder=new StringBuilder();
                builder.Append(@"
                    <script>    

                        parent.$(""#dialog"").dialog(""close"");
                   
                    </script>
                ");
                return Content(builder.ToString());
             
            }
            catch (Exception ex)
            {
                return Content("添加失败:" +ex.Message);

            }

          
        }

        [HttpGet]
        public ActionResult PermitRole(string rid)
        {
            ViewBag.ActionList = this.permitBLL.GetAllActionList();
            ViewBag.RoleActionList = this.permitBLL.GetRoleActionList(rid);
            ViewBag.RId = rid;
            return View();
        }

        [HttpPost]
        public ActionResult PermitRoleAction()
        {
          
            // Both ids are read straight from the posted form, with no model binding, so the field
            // names aid and RId must match what the page sends.
            String aid= Request.Form["aid"];


            String rid = Request.Form["RId"];

            try
            {
                this.permitBLL.AddRoleAction(aid,rid);

                StringBuilder builder = new StringBuilder();
                builder.Append(@"
                    <script>    

                        parent.$(""#dialog"").dialog(""close"");
                   
                    </script>
                ");
                return Content(builder.ToString());
             

            }
            catch (Exception ex)
            {
                return Content("添加失败:" + ex.Message);

            }


        }
    }
}
