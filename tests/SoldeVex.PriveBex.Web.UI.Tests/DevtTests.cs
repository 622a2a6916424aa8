/*
 * Tests the development tools of DevtController: creating, filling and reading tables, exporting a
 * table to XLS and downloading it, building CSV files, and listing menus. Each table gets a GUID
 * name so tests and runs never share data. Values put into the Site session give the token,
 * language or user name the actions read. Later calls in a test read back what earlier calls
 * stored.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text;
using System.Web.Mvc;
using NPOI.HSSF.UserModel;
using SoldeVex.PriveBex.Web.UI.Controllers;
using Xunit;

namespace SoldeVex.PriveBex.Web.UI.Tests
{
    public class DevtTests
    {
        [Fact]
        public void ExportMasterDataWritesTheSavedRowsToAnXlsThatDownloadFileExcelReturns()
        {
            var table = "T" + Guid.NewGuid().ToString("N");
            var devt = new Site { Session = { { "Token", "t" } } }.Controller<DevtController>();
            // Makes sure the folder in the UploadFolder setting exists before exporting;
            // CreateDirectory does nothing if it is already there.
            Directory.CreateDirectory(ConfigurationManager.AppSettings["UploadFolder"]);
            // Action "0" is ActionSave.Save, so the row is stored as new.
            devt.SaveTable(new FormCollection { { "tableName", table }, { "data", "[{\"EmpID\":\"E1\",\"Name\":\"Ann\"}]" }, { "action", "0" } });

            var export = (JsonResult)devt.ExportMasterData(new FormCollection { { "Module", "PA" }, { "Table", table } });
            // The returned FileName is a path on disk, which is opened below with NPOI.
            var file = devt.DownloadFileExcel(table);

            Assert.True((bool)BrowserJson.Read(export.Data)["success"]);
            Assert.Equal(table + ".xls", file.FileDownloadName);
            using (var stream = File.OpenRead(file.FileName))
            {
                var sheet = new HSSFWorkbook(stream).GetSheetAt(0);
                // The header row fixes the column order, and cells below are found by header
                // index.
                var header = sheet.GetRow(0).Cells.Select(c => c.StringCellValue).ToList();
                Assert.Equal(new[] { "EmpID", "Name" }, header);
                Assert.Equal("Ann", sheet.GetRow(1).GetCell(header.IndexOf("Name")).StringCellValue);
                Assert.Equal("E1", sheet.GetRow(1).GetCell(header.IndexOf("EmpID")).StringCellValue);
                // One saved row means no third sheet row exists.
                Assert.Null(sheet.GetRow(2));
            }
        }

        [Fact]
        public void GetCsvFileWritesTheCaptionsThenTheRowsSeparatedBySemicolons()
        {
            var name = Guid.NewGuid().ToString("N");
            var devt = new Site { Session = { { "LangId", "EN" } } }.Controller<DevtController>();

            // The second employee has no name or birth date, which tests how missing fields are
            // written.
            var csv = (FileContentResult)devt.GetCSVFile("PA0001", "[{\"EmployeeID\":\"E1\",\"FullName\":\"" + name + "\",\"BirthDate\":\"1990-01-31\"},{\"EmployeeID\":\"E2\"}]");

            var nl = Environment.NewLine;
            // Every value, the last one included, is followed by ";", and a missing field gives an
            // empty value, so the second row becomes "E2;;;". Each line ends with
            // Environment.NewLine, and the content is UTF-8.
            Assert.Equal("Employee ID;Full name;Date of birth;" + nl + "E1;" + name + ";1990-01-31;" + nl + "E2;;;" + nl, Encoding.UTF8.GetString(csv.FileContents));
        }

        [Fact]
        public void TheTableDesignerJoinsFieldsWithTheirTextsAndSavedRowsComeBack()
        {
            var table = "T" + Guid.NewGuid().ToString("N");
            var devt = new Site { Session = { { "Token", "t" }, { "LangId", "EN" } } }.Controller<DevtController>();
            // The third field refers to data with no caption and is expected to be left out of
            // GetAllField, which returns only two fields.
            var structure = "[{\"FieldName\":\"EMPID\",\"DataRef\":\"EmployeeID\",\"LookupFilter\":\"1\"},{\"FieldName\":\"NM\",\"DataRef\":\"FullName\"},{\"FieldName\":\"XX\",\"DataRef\":\"Unknown\"}]";

            var created = BrowserJson.Read(devt.CreateTable(new FormCollection { { "tableName", table }, { "structure", structure } }).Data);
            var fields = BrowserJson.Rows(devt.GetAllField(table).Data).Cast<Dictionary<string, object>>();
            devt.SaveTable(new FormCollection { { "tableName", table }, { "data", "[{\"EMPID\":\"E1\",\"NM\":\"Ann\"},{\"EMPID\":\"E2\",\"NM\":\"Bob\"}]" }, { "action", "0" } });
            // The filter on EMPID E2 must leave only the second saved row.
            var rows = BrowserJson.Rows(devt.GetDataTable(table, "[{\"EMPID\":\"E2\"}]").Data);

            Assert.True((bool)created["success"]);
            Assert.Equal(new[] { "EMPID:Employee ID", "NM:Full name" }, fields.Select(f => f["FieldName"] + ":" + f["ScreenCaption"]));
            Assert.Equal("Bob", ((Dictionary<string, object>)Assert.Single(rows))["NM"]);
        }

        [Fact]
        public void MenusComeForTheUserAndTheLanguage()
        {
            var devt = new Site { Session = { { "UserName", "bob" } } }.Controller<DevtController>();
            Func<JsonResult, string> menus = r => string.Join(",", BrowserJson.Rows(r.Data).Cast<Dictionary<string, object>>().Select(m => m["MenuId"] + ":" + m["MenuText"]));

            // For the same user, the full menu list in EN has two entries, while GenerateHomeMenu
            // for MAIN keeps only M100.
            Assert.Equal("M100:Personnel,M200:Organization", menus(devt.GetAllMenu(null, null, null, "EN", "1")));
            Assert.Equal("M100:Personnel", menus(devt.GenerateHomeMenu(null, "MAIN")));
            // GetRoot lists M100's child menus, with texts in the language passed.
            Assert.Equal("M110:Data Karyawan,M120:Laporan", menus(devt.GetRoot("M100", "MAIN", "IDN")));
        }

        [Fact]
        public void SaveTableWithoutAnActionIsRefusedAndStoresNothing()
        {
            var table = "T" + Guid.NewGuid().ToString("N");
            var devt = new Site().Controller<DevtController>();

            // No "action" field is posted, so SaveTable cannot tell a save from an update.
            var answer = BrowserJson.Read(devt.SaveTable(new FormCollection { { "tableName", table }, { "data", "[{\"A\":\"1\"}]" } }).Data);

            Assert.False((bool)answer["success"]);
            Assert.Equal("Action not assign", ((Dictionary<string, object>)answer["message"])["text"]);
            // Reading the table back must give no rows, so the refused call stored nothing.
            Assert.Empty(BrowserJson.Rows(devt.GetDataTable(table, null).Data));
        }
    }
}
