/*
 * Serves the action-management pages. It renders the index and add-form views, saves a posted
 * action through its B_Permit instance, and returns all actions as JSON with a total and rows. A
 * successful add returns a script that closes the dialog in the parent window, so the form is
 * expected to run inside a frame. A failure returns the error text instead.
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
    public class ActionController : Controller
    {
        B_Permit permitBLL = new B_Permit();

        //
        // GET: /Action/

        public ActionResult Index()
        {
            return View();
        }

        [HttpGet]
        public ActionResult AddAction()
        {
            return View();
        }

        [HttpPost]
        public ActionResult AddAction(M_MideRo_Action actionInfo)
        {
            try
            {
                this.permitBLL.AddAction(actionInfo);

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


        [HttpPost]
        public ActionResult LoadActionData()
        {
            // A null list from the BLL becomes empty, so the JSON still carries total 0 and an
            // empty rows array.
            var list = this.permitBLL.GetAllActionList() ?? new List<M_MideRo_Action>();
            var res = new 
            {
                total = list.Count,
                rows = list
            };
            return Json(res,JsonRequestBehavior.AllowGet);
        }

        public ActionResult DelAction(String aid)
        {
            return Content(HttpUtility.HtmlEncode(aid));
        }
    }
}
