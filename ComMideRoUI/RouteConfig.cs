/*
 * Builds the MVC route table. Routes are tried in order, so the two specific routes must come
 * before the catch-all Default route.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

namespace Com.MideRo.UI
{
    public class RouteConfig
    {
        public static void RegisterRoutes(RouteCollection routes)
        {
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");


            // Maps Role/PermitRole/abc to PermitRole with rid "abc", the name its parameter binds
            // to; under Default the value would arrive as id and rid would be null.
            routes.MapRoute(
                "PermitRole",
                "Role/PermitRole/{rid}",
                new {controller="Role",action="PermitRole",rid=UrlParameter.Optional}
            );


            routes.MapRoute(
                 "RemoveAction",
                 "Action/DelAction/{aid}",
                 new { controller = "Action", action = "DelAction", aid = UrlParameter.Optional }
             );


            routes.MapRoute(
                "Default", // 路由名称
                "{controller}/{action}/{id}", // 带有参数的 URL
                new { controller = "Home", action = "Index", id = UrlParameter.Optional } // 参数默认值
    
            );

         
        }
    }
}
