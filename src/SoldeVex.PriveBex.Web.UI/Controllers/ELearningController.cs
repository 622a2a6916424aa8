/*
 * Serves the e-learning pages and relays posted form requests to the WorkFlow web service. The
 * page actions only return their views. The three Get actions build a query string from form
 * fields plus the session token, then forward it through SOAHelper.InvokeWebService to the service
 * at the WebServiceApiUrl2 address. The two SetParam actions copy posted fields into session state
 * for a later request to read.
 */
using System;
using System.Web;
using System.Web.Mvc;
using SoldeVex.PriveBex.Common;
using SoldeVex.PriveBex.Core.Application;
using SoldeVex.PriveBex.Core.Application.Message;
using SoldeVex.PriveBex.Web.BusinessComponent;
using SoldeVex.PriveBex.Web.Util;
using SoldeVex.PriveBex.Data.Element;
using SoldeVex.PriveBex.Core.ExportImportExcel;
using System.Web.UI.WebControls;
using System.Configuration;


namespace SoldeVex.PriveBex.Web.UI.Controllers
{
    public class ELearningController : BaseAuthController
    {

        public ActionResult Index()
        {
            return View();
        }

        public ActionResult Materi()
        {
            string token = SessionConfig.Token;

            return View();
        }

        public ActionResult MateriMultimedia()
        {
            string token = SessionConfig.Token;

            return View();
        }

        public ActionResult MateriSc()
        {
            string token = SessionConfig.Token;

            return View();
        }

        public ActionResult Exam()
        {
            return View();
        }


        [HttpPost]
        public ActionResult GetAllHeader(FormCollection form)
        {
            string token = SessionConfig.Token;
            string serviceName = "WorkFlow.asmx";
            string methodName = "GetELearningCourseHeader";
            // Form values are appended as posted, without URL encoding, so a value containing '&'
            // or '=' is split by the receiving side into extra parameters.
            string sb = "ObjectID=" + form["ObjectID"] +
                    "&TrainingEvent=" + form["TrainingEvent"] +
                    "&Token=" + token +
                    "&OutputType=JSON";

            // Json wraps the service result in a JsonResult, and that JsonResult is serialized
            // again below, so the client finds the service result under the outer object's Data
            // property.
            JsonResult jr = Json(SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + serviceName, methodName, sb));

            return Json(jr, JsonRequestBehavior.AllowGet);

        }

        [HttpPost]
        public ActionResult GetELearningCourseDetail(FormCollection form)
        {
            string token = SessionConfig.Token;
            string serviceName = "WorkFlow.asmx";
            string methodName = "GetELearningCourseDetail";

            // Uses the same nesting and lack of encoding as GetAllHeader; the request is keyed by
            // Course and TrainingType instead of ObjectID and TrainingEvent.
            string sb = "Course=" + form["Course"] + "&TrainingType=" + form["TrainingType"] + "&Token=" + token + "&OutputType=JSON";
            JsonResult jr = Json(SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + serviceName, methodName, sb));

            return Json(jr, JsonRequestBehavior.AllowGet);

        }

        [HttpPost]
        public ActionResult GetExamQuestion(FormCollection form)
        {
            string token = SessionConfig.Token;
            string serviceName = "WorkFlow.asmx";
            string methodName = "GetExamQuestion";
            // Number, Course, Event and ObjectID are read from the form; a field that was not
            // posted is null and concatenates as an empty value.
            string sb = "Number=" + form["Number"] +
                     "&Course=" + form["Course"] +
                     "&Event=" + form["Event"] +
                     "&ObjectID=" + form["ObjectID"] +
                     "&Token=" + token +
                     "&OutputType=JSON";

            JsonResult jr = Json(SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + serviceName, methodName, sb));

            return Json(jr, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult SetParamELearningMateri(FormCollection form)
        {
            SolreraResult mr = new SolreraResult();

            string token = SessionConfig.Token;

            // Both values are kept in session rather than returned, so a later request in the same
            // session can read them; each call overwrites the previous pair.
            Session["FileType"] = form["FileType"];
            Session["FileData"] = form["FileData"];

            return Json(mr, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult SetParamELearningExam(FormCollection form)
        {
            SolreraResult mr = new SolreraResult();

            string token = SessionConfig.Token;


            // Stores the course and object ID under the keys Course and Objectid for a later
            // request; the response is a newly constructed SolreraResult that carries nothing from
            // this call.
            Session["Course"] = form["Course"];
            Session["Objectid"] = form["ObjectID"];


            return Json(mr, JsonRequestBehavior.AllowGet);
        }




    }
}
