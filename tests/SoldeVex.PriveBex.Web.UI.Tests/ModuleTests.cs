/*
 * Drives the site's module controllers end to end through Site, which builds each controller over
 * a request, form and session held in memory, and reads the JSON answers with BrowserJson. Each
 * test posts FormCollection values the way the browser grids send them, mostly JSON row arrays in
 * a single field. It then checks the counts, echoed rows or computed totals that come back. Keys
 * are fresh GUID strings from NewId, so rows saved by one run cannot match another run's lookups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using SoldeVex.PriveBex.Core.Application.Message;
using SoldeVex.PriveBex.Web.UI.Controllers;
using Xunit;

namespace SoldeVex.PriveBex.Web.UI.Tests
{
    public class ModuleTests
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so every call yields a key no
        /// earlier run has used.
        /// </summary>
        private static string NewId()
        {
            return Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// Save and delete each report two rows because the header and its one cost line are
        /// counted together.
        /// </summary>
        [Fact]
        public void TravelIsSavedDeletedAndItsCostTotalled()
        {
            var id = NewId();
            var devt = new Site().Controller<DevtController>();

            // Both fields are JSON arrays carried as strings, and the shared TravelID ties the
            // cost row to its header.
            var saved = devt.SaveTravelMaintenance(new FormCollection { { "header", "[{\"TravelID\":\"" + id + "\",\"Destination\":\"Jakarta\"}]" }, { "cost", "[{\"TravelID\":\"" + id + "\",\"Amount\":\"150\"}]" } });
            var deleted = devt.DeleteTravelMaintenance(new FormCollection { { "header", "[{\"TravelID\":\"" + id + "\"}]" } });
            // The cost calculation uses only the CostData rows and does not depend on the travel
            // saved above.
            var cost = new Site().Controller<TravelController>().GetCalculatedCostTravel(new FormCollection { { "CostData", "[{\"Amount\":150,\"Qty\":2},{\"Amount\":40}]" } });

            Assert.Equal("2 row(s) saved in Travel", BrowserJson.Text(saved));
            // Index 1 is the cost row, and its Amount is still the string "150" it was posted as.
            Assert.Equal(new Dictionary<string, object> { { "TravelID", id }, { "Amount", "150" } }, BrowserJson.Rows(saved)[1]);
            Assert.Equal("2 row(s) deleted from Travel", BrowserJson.Text(deleted));
            // The expected 340 is 150 × 2 plus 40, so a row without Qty is counted once.
            Assert.Equal(340, BrowserJson.Read(cost)["data"]["TotalCost"]);
        }

        [Fact]
        public void LoanIsSavedWithItsPaymentsAndDeleted()
        {
            var id = NewId();
            var devt = new Site().Controller<DevtController>();

            // The posted "action" of "0" goes with the header and payment rows to the same save
            // call.
            var saved = devt.SaveLoanMaintenance(new FormCollection { { "header", "[{\"LoanID\":\"" + id + "\",\"EmployeeID\":\"E7\"}]" }, { "payment", "[{\"LoanID\":\"" + id + "\",\"Amount\":\"500\"}]" }, { "action", "0" } });
            var deleted = devt.DeleteLoanMaintenance(new FormCollection { { "header", "[{\"LoanID\":\"" + id + "\"}]" } });

            Assert.Equal("2 row(s) saved in Loan", BrowserJson.Text(saved));
            Assert.Equal("2 row(s) deleted from Loan", BrowserJson.Text(deleted));
            // The delete answer carries the removed rows as well as the count, and index 1 is the
            // payment row.
            Assert.Equal(new Dictionary<string, object> { { "LoanID", id }, { "Amount", "500" } }, BrowserJson.Rows(deleted)[1]);
        }

        [Fact]
        public void MedicalClaimIsSavedCalculatedAndDeleted()
        {
            var id = NewId();
            var devt = new Site().Controller<DevtController>();

            var saved = devt.SaveClaimMedical(new FormCollection { { "header", "[{\"ClaimID\":\"" + id + "\"}]" }, { "detail", "[{\"ClaimID\":\"" + id + "\",\"Amount\":\"75\"}]" }, { "action", "0" } });
            var medical = new Site().Controller<MedicalController>();
            // Only one claim key is sent in data, yet two rows are expected back with the new
            // status, the same count the save reported.
            var status = medical.MassUpdateClaimStatus(new FormCollection { { "ClaimStatus", "PAID & CLOSED" }, { "data", "[{\"ClaimID\":\"" + id + "\"}]" } });
            // With no data field there is nothing to update, and the answer is expected to report
            // failure.
            var unsent = medical.MassUpdateClaimStatus(new FormCollection { { "ClaimStatus", "PAID" } });
            // The expected TotalClaim of 180 is 75 × 2 plus 30, and EmployeeID is echoed in the
            // same data object; dates are yyyyMMdd strings.
            var claim = medical.CalculateClaim(new FormCollection { { "param", "[{\"Amount\":75,\"Qty\":2},{\"Amount\":30}]" }, { "EmployeeID", "E9" }, { "TreatmentType", "OUT" }, { "FamilyCategory", "SELF" }, { "StartDate", "20240101" }, { "EndDate", "20241231" } });
            var deleted = devt.DeleteClaim(new FormCollection { { "header", "[{\"ClaimID\":\"" + id + "\"}]" } });

            Assert.Equal("2 row(s) saved in Claim", BrowserJson.Text(saved));
            Assert.Equal(new[] { "PAID & CLOSED", "PAID & CLOSED" }, BrowserJson.Rows(status).Select(r => r["ClaimStatus"]));
            Assert.False((bool)BrowserJson.Read(unsent)["success"]);
            Assert.Equal("E9", BrowserJson.Read(claim)["data"]["EmployeeID"]);
            Assert.Equal(180, BrowserJson.Read(claim)["data"]["TotalClaim"]);
            Assert.Equal("2 row(s) deleted from Claim", BrowserJson.Text(deleted));
        }

        [Fact]
        public void PersonalCalendarShowsTheWorkDaysOfEachMonthAndTheScheduleCalendarIsGeneratedAndLoaded()
        {
            var schedule = NewId();
            var site = new Site();
            site.QueryString.Add("EmployeeID", "E5");
            site.QueryString.Add("Year", "2024");
            var devt = site.Controller<DevtController>();

            // The personal calendar takes EmployeeID and Year from the query string rather than
            // from a form.
            var view = (ViewResult)site.Controller<TMController>().ViewCalendarPersonal();
            // Generates a calendar for 1 to 7 January 2024 under a fresh schedule name, so the
            // load below sees only these dates.
            devt.GenerateWSCalender(new FormCollection { { "WorkSchedule", schedule }, { "Country", "ID" }, { "StartDate", "20240101" }, { "EndDate", "20240107" } });
            var loaded = devt.LoadWSCalender(new FormCollection { { "WorkSchedule", schedule }, { "Country", "ID" } });

            Assert.Equal("~/Views/TM/ViewCalender.aspx", view.ViewName);
            // calData holds a SolreraResult whose data is a list of per-month dictionaries.
            var months = ((IEnumerable)((SolreraResult)view.ViewData["calData"]).data).Cast<Dictionary<string, object>>().ToList();
            Assert.Equal(12, months.Count);
            // 262 is the count of Monday-to-Friday days in 2024: 366 days less 52 Saturdays and 52
            // Sundays.
            Assert.Equal(262, months.Sum(m => (int)m["WorkDays"]));
            // 1 January 2024 is a Monday, so the week loads as five dates, and the 6th and 7th
            // fall on the weekend.
            Assert.Equal(new[] { "20240101", "20240102", "20240103", "20240104", "20240105" }, BrowserJson.Rows(loaded).Select(r => r["Date"]));
        }

        [Fact]
        public void PayrollControlIsCreatedUpdatedThenFound()
        {
            var area = NewId() + " R&D";
            var py = new Site().Controller<PYController>();

            // Create, update and find use the same area and period, so Single below also shows
            // that the update did not add a second row.
            py.CreatePayrollControl(new FormCollection { { "param", "[{\"PayrollArea\":\"" + area + "\",\"Period\":\"202401\"}]" } });
            py.UpdatePayrollControl(new FormCollection { { "param", "[{\"PayrollArea\":\"" + area + "\",\"Period\":\"202401\",\"Status\":\"LOCKED\"}]" } });
            // The find takes a single JSON object here, not an array as the create and update do.
            var found = py.GetPayrollControl(new FormCollection { { "param", "{\"PayrollArea\":\"" + area + "\"}" } });

            Assert.Equal("LOCKED", BrowserJson.Rows(found).Single()["Status"]);
            // Running payroll execution with an empty form is expected to fail.
            Assert.False((bool)BrowserJson.Read(py.RunningPayrollExecution(new FormCollection()))["success"]);
        }

        [Fact]
        public void TalentCalculationSendsTheEmployeeJobAndMenu()
        {
            var emp = NewId();

            // The three form fields are expected back unchanged, as one echoed row.
            var answer = new Site().Controller<TalentController>().TalentCalculation(new FormCollection { { "EmpID", emp }, { "Job", "J10" }, { "MenuId", "TAL01" } });

            Assert.Equal("Echo of 3 field(s)", BrowserJson.Text(answer));
            Assert.Equal(new Dictionary<string, object> { { "EmpID", emp }, { "Job", "J10" }, { "MenuId", "TAL01" } }, BrowserJson.Rows(answer).Single());
        }

        [Fact]
        public void PerformanceTableRefSendsTheAppraisalTypeAndEmployee()
        {
            var emp = NewId();

            var performance = new Site().Controller<PerformanceController>();
            var answer = performance.getListTableRef(new FormCollection { { "AppType", "ANNUAL" }, { "EmpID", emp } });
            var unsaved = performance.testController(new FormCollection { { "header", "[{\"EmpID\":\"" + emp + "\"}]" } });

            // The appraisal type and employee come back under the keys _appraisal_type and _empid.
            Assert.Equal(new Dictionary<string, object> { { "_appraisal_type", "ANNUAL" }, { "_empid", emp } }, BrowserJson.Rows(answer).Single());
            // Posting only a header with an employee is expected to be refused.
            Assert.False((bool)BrowserJson.Read(unsaved)["success"]);
        }

        [Fact]
        public void BudgetHeadCountCountsTheObjectAndTheObjectsUnderIt()
        {
            // "now" is the yyyyMMdd key date for the head count.
            var answer = new Site().Controller<BudgetController>().MPPHeadCount(new FormCollection { { "now", "20240301" }, { "ObjectClass", "O" }, { "ObjectID", "10000002" } });

            Assert.Equal(3, BrowserJson.Row(answer)["HeadCount"]);
        }

        [Fact]
        public void ELearningListsACourseDetailsAndKeepsTheMaterialAndExamForTheirViews()
        {
            var site = new Site();
            var learning = site.Controller<ELearningController>();
            var course = NewId();

            // Both Set calls write into the session rather than returning data; site.Session backs
            // the controller's session, so the test reads the values there.
            learning.SetParamELearningMateri(new FormCollection { { "FileType", "pdf" }, { "FileData", "intro.pdf" } });
            learning.SetParamELearningExam(new FormCollection { { "Course", course }, { "ObjectID", "E1" } });
            // The course detail comes back as a JsonResult whose Data holds one row per item.
            var details = BrowserJson.Rows(((JsonResult)learning.GetELearningCourseDetail(new FormCollection { { "Course", "SAFE101" }, { "TrainingType", "ONLINE" } })).Data);

            // The keys are as the controller writes them, including "Objectid" for the posted
            // ObjectID.
            Assert.Equal(new[] { "pdf", "intro.pdf", course, "E1" }, new[] { "FileType", "FileData", "Course", "Objectid" }.Select(k => site.Session[k]));
            Assert.Equal(new[] { "Introduction", "Fire drill" }, details.Select(d => d["Title"]));
        }
    }
}
