/*
 * Posts files through Site.Files to the upload actions and checks what reaches the service tier
 * and the disk. Balance, pay and master data uploads either hand a saved file to the service or
 * run as a simulation. Photo zips are extracted into a folder named with the session token. Single
 * files are catalogued under a new ID and can be downloaded again. The last test posts a wrong
 * type, an oversize file and a text file, and expects each to be refused.
 */
using System;
using System.Collections;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Web.Mvc;
using SoldeVex.PriveBex.Web.BusinessComponent;
using SoldeVex.PriveBex.Web.UI.Controllers;
using Xunit;

namespace SoldeVex.PriveBex.Web.UI.Tests
{
    public class UploadTests
    {
        [Fact]
        public void UploadBalanceHandsTheFileToTheServiceAndDeletesItAfter()
        {
            var bytes = Encoding.ASCII.GetBytes("xls " + Guid.NewGuid());
            // These upload actions run with a session token; the refusal test at the end has none.
            var site = new Site { Session = { { "Token", "t" } } };
            site.Files["File"] = Tuple.Create("balance.xls", bytes);
            var devt = site.Controller<DevtController>();
            // UploadExecute "0" asks for a simulation, and the same form goes to all three
            // actions.
            var simulate = new FormCollection { { "Table", "PAYCUMM" }, { "UploadExecute", "0" } };

            // The service echoes the file's size, the company, and the path where the site saved
            // the file.
            var row = BrowserJson.Row(site.Controller<UploadController>().UploadBalance(new FormCollection { { "Table", "GLBALANCE" }, { "CompanyID", "C01" } }).Data);
            var simulated = new[] { site.Controller<UploadController>().UploadInitPayCumm(simulate), devt.UploadInitPayCumm(simulate), devt.UploadMasterData(simulate) };

            // Each simulated upload reports simulate as the string "True".
            Assert.Equal(new[] { "True", "True", "True" }, simulated.Select(r => BrowserJson.Row(r.Data)["simulate"]));
            Assert.Equal(bytes.Length, row["FileSize"]);
            Assert.Equal("C01", row["CompanyID"]);
            Assert.StartsWith(Path.Combine(Site.WebRoot, "Uploads"), (string)row["FilePath"]);
            // The file was saved under WebRoot/Uploads for the service and is gone once the action
            // returns.
            Assert.False(File.Exists((string)row["FilePath"]));
        }

        [Fact]
        public void UploadPhotoUnzipsThePhotosAndTellsTheServiceTheFolder()
        {
            // A real zip with two JPEG names is built, then the folder and the zip are removed, so
            // only the posted bytes remain.
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "E001.jpg"), "one");
            File.WriteAllText(Path.Combine(folder, "E002.jpg"), "two");
            ZipFile.CreateFromDirectory(folder, folder + ".zip");
            var site = new Site { Session = { { "Token", Guid.NewGuid().ToString("N") } } };
            site.Files["File"] = Tuple.Create("photos.zip", File.ReadAllBytes(folder + ".zip"));
            Directory.Delete(folder, true);
            File.Delete(folder + ".zip");

            // The service row lists the extracted file names in order and echoes
            // isUploadEmpPicture.
            var row = BrowserJson.Row(((JsonResult)site.Controller<DevtController>().UploadPhoto(new FormCollection { { "isUploadEmpPicture", "1" } })).Data);

            Assert.Equal(new object[] { "E001.jpg", "E002.jpg" }, ((IList)row["Files"]).Cast<object>());
            Assert.Contains((string)site.Session["Token"], (string)row["ExtractFolder"]);
            Assert.Equal("1", row["isUploadEmpPicture"]);

            // The file is named .zip but is not a zip, so extraction fails.
            site.Files["File"] = Tuple.Create("broken.zip", Encoding.ASCII.GetBytes("not a zip"));
            var broken = BrowserJson.Read(((JsonResult)site.Controller<DevtController>().UploadPhoto(new FormCollection())).Data);

            Assert.False((bool)broken["success"]);
            Assert.StartsWith("Upload failed: ", (string)broken["message"]["text"]);
            // No copy of the broken upload is left in the Photos folder.
            Assert.False(File.Exists(Path.Combine(Site.WebRoot, "Photos") + "\\broken.zip"));
        }

        [Fact]
        public void UploadFileCataloguesTheBytesUnderTheNextIdAndDownloadFileReturnsThem()
        {
            var bytes = Encoding.ASCII.GetBytes("%PDF " + Guid.NewGuid());
            // The name has spaces and double quotes and is unique per run.
            var name = "CV \"final\" " + Guid.NewGuid().ToString("N") + ".pdf";
            var site = new Site { Session = { { "Token", "t" } } };
            site.Files["File"] = Tuple.Create(name, bytes);
            var devt = site.Controller<DevtController>();

            // UploadFile answers with JSON text in a ContentResult, not a JsonResult, and success
            // comes back as the string "true".
            var upload = BrowserJson.Read(((ContentResult)devt.UploadFile(new FormCollection())).Content);
            var id = (string)upload["ID"];
            // The catalogued name is the new ID prefixed to the original file name.
            var download = (FileContentResult)devt.DownloadFile(id + name);

            Assert.Equal("true", upload["success"]);
            Assert.Equal(id + name, upload["FileName"]);
            // The database catalogue finds the row under that same combined name.
            Assert.Equal(id, DataBase.Instance.GetDataFile(id + name).Single()["Id"].ToString());
            Assert.Equal(bytes, download.FileContents);
            Assert.Equal("application/octet-stream", download.ContentType);
        }

        [Fact]
        public void UploadsRefuseAWrongTypeOrSizeAndATextFileNeverReachesTheService()
        {
            var site = new Site();
            var devt = site.Controller<DevtController>();
            var form = new FormCollection { { "Table", "T" } };

            site.Files["File"] = Tuple.Create("notes.exe", new byte[10]);
            var type = BrowserJson.Read(((ContentResult)devt.UploadFile(new FormCollection())).Content);
            // 2,000,001 bytes, one over 2,000,000, triggers the size message.
            site.Files["File"] = Tuple.Create("big.pdf", new byte[2000001]);
            var size = BrowserJson.Read(((ContentResult)devt.UploadFile(new FormCollection())).Content);
            site.Files["File"] = Tuple.Create("photos.rar", new byte[10]);
            // UploadPhoto answers a wrong type with plain content rather than JSON.
            var photo = (ContentResult)devt.UploadPhoto(new FormCollection());
            // The text file set here is the one the three calls below receive.
            site.Files["File"] = Tuple.Create("data.txt", new byte[10]);

            Assert.Equal("false", type["success"]);
            Assert.Equal("File extension not suported, please upload file extension pdf,jpg,jpeg,png,doc,docx,xls,xlsx", type["msg"]);
            Assert.Equal("File must less than equal 2 MB", size["msg"]);
            Assert.Contains("Unsupported file type", photo.Content);
            foreach (var refused in new[] { site.Controller<InvokeServiceController>().UploadMasterData(form), devt.UploadMasterData(form), site.Controller<UploadController>().UploadJurnal(form) })
            {
                // A refused upload gives a JsonResult with no data at all.
                Assert.Null(refused.Data);
            }
        }
    }
}
