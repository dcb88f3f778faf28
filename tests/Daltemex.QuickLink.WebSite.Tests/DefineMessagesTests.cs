/*
 * Exercises the layout and zone controllers as the administrator. The tests upload a layout image
 * and add a layout, check that a layout without an image or with zones is refused or kept, and
 * check the cells a text zone gets from its range. Zones are added by posting the JSON string that
 * TextZone builds. Results are read back as JSON through WebSite.Json, or through the business
 * managers resolved from the site's Unity container. The other test classes use AddLayout,
 * TextZone and File to build their own layouts, zones and files.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Mvc;
using Daltemex.QuickLink.BusinessLogic.Interfaces;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.WebSite.Areas.DefineMessages.Controllers;
using Daltemex.QuickLink.WebSite.Areas.DefineMessages.Models;
using Daltemex.QuickLink.WebSite.Models;
using Moq;
using Unity;
using Xunit;

/// <summary>
/// Defining layouts and zones, as an administrator does on the Define layouts pages.
/// </summary>
public class DefineMessagesTests
{
    [Fact]
    public void ALayoutIsDefinedWithAnUploadedImage()
    {
        using (var site = new WebSite())
        {
            // A fresh GUID in the file name keeps runs from colliding in the shared library
            // folder; the finally block deletes the stored file.
            var image = "lobby-" + Guid.NewGuid().ToString("N") + ".png";
            var layouts = site.Controller<LayoutController>("admin");
            var upload = WebSite.Json(layouts.LibraryUpload(new DisplayImageModel { DisplayImageUpload = File(image, "image/png") }));
            var stored = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Content", "LibraryLayout", image);
            try
            {
                Assert.Equal("OK", upload["Result"]);
                Assert.True(System.IO.File.Exists(stored));
                Assert.Equal("OK", WebSite.Json(layouts.Add(new LayoutModel { Name = "Lobby", Description = "Lobby screens", ImageName = image }))["Result"]);

                // The lowercase "lob" finds "Lobby", which shows that the search matches part of
                // the name regardless of case.
                var found = (LayoutCollection)((PartialViewResult)layouts.Search("lob")).Model;
                Assert.Equal(1, found.TotalRecordCount);
                Assert.Equal(image, found.Records.Single().ImageName);
            }
            finally
            {
                System.IO.File.Delete(stored);
            }
        }
    }

    [Fact]
    public void ALayoutNeedsAnImageAndIsNotDeletedWhileItHasZones()
    {
        using (var site = new WebSite())
        {
            var layouts = site.Controller<LayoutController>("admin");
            // The add fails when there is no ImageName. Id 42 is not a layout here, so Edit gives
            // not found and Delete answers with error code E11000.
            Assert.Equal("ERROR", WebSite.Json(layouts.Add(new LayoutModel { Name = "Lobby" }))["Result"]);
            Assert.IsType<HttpNotFoundResult>(layouts.Edit(42L));
            Assert.Equal("E11000", WebSite.Json(layouts.Delete(42))["ErrorCode"]);

            var layout = AddLayout(site);
            Assert.Equal("OK", WebSite.Json(site.Controller<ZoneController>("admin").Add(TextZone(layout.Id, "1!A1:B2")))["Result"]);
            // Once the layout has a zone, deleting it fails and the layout is still stored under
            // its name.
            Assert.Equal("ERROR", WebSite.Json(layouts.Delete(layout.Id))["Result"]);
            Assert.Equal("Lobby", site.Container.Resolve<ILayoutManager>().GetLayoutById(layout.Id).Name);
        }
    }

    [Fact]
    public void ATextZoneHasACellForEachCellOfItsRangeAndItsNamedCellsKeepTheirNames()
    {
        using (var site = new WebSite())
        {
            var layout = AddLayout(site);
            Assert.Equal("OK", WebSite.Json(site.Controller<ZoneController>("admin").Add(TextZone(layout.Id, "1!A1:B2")))["Result"]);

            // "Welcome" is the zone name that TextZone posts, so the search finds the one zone
            // just added.
            var zone = site.Container.Resolve<IZoneManager>().SearchZoneByName(site.SignIn("admin").Context(), layout.Id, "Welcome", 0, 10, out long total).Single();
            var cells = site.Container.Resolve<IZoneManager>().GetZoneById(zone.Id).ZoneTypeDetail.DataPipeMappingCollection.ToArray();
            // The range 1!A1:B2 covers two rows by two columns on sheet 1. That gives four cells,
            // S1R1C1 to S1R2C2, listed row by row.
            Assert.Equal(new[] { "S1R1C1", "S1R1C2", "S1R2C1", "S1R2C2" }, cells.Select(c => c.CellLocation));
            // The posted JSON names only the cell at row 1, column 1. That cell alone takes the
            // name "Headline"; the others keep their location as their name.
            Assert.Equal(new[] { "Headline", "S1R1C2", "S1R2C1", "S1R2C2" }, cells.Select(c => c.Name));

            var edit = (ZoneModel)((PartialViewResult)site.Controller<ZoneController>("admin").Edit(zone.Id)).Model;
            Assert.Equal("Headline", edit.ZoneDataPipeModel.Single().CellName);
            // The contributor permission, posted with group 3, comes back as the fixture's
            // contributor group with upload allowed.
            Assert.Equal(new long[] { WebSite.Contributors }, edit.ContributorPermissions.Select(p => p.GroupId));
            Assert.True(edit.ContributorPermissions.Single().CanUpload);
        }
    }

    /// <summary>
    /// The first case asks for A1:Z999, which is 26 columns by 999 rows or 25,974 cells, and is
    /// refused as too many. The second requires approval but posts no editor group, and is refused
    /// for having no editors.
    /// </summary>
    [Theory]
    [InlineData("1!A1:Z999", true, true, "ErrorTooManyCells")]
    [InlineData("1!A1:B2", true, false, "ErrorNoEditors")]
    public void ZonesBeyondTheRulesAreRefused(string range, bool requiresApproval, bool allEditorsApprove, string error)
    {
        using (var site = new WebSite())
        {
            var zones = site.Controller<ZoneController>("admin");
            var result = WebSite.Json(zones.Add(TextZone(AddLayout(site).Id, range, requiresApproval, allEditorsApprove, editors: false)));

            // The expected message is read from the resource class by property name, so the test
            // does not repeat the text.
            Assert.Equal(typeof(Daltemex.QuickLink.Resources.ZoneModelResource).GetProperty(error).GetValue(null), result["Message"]);
            // A refusal answers with status 500 along with its JSON message.
            Assert.Equal(500, zones.Response.StatusCode);
        }
    }

    /// <summary>
    /// Adds a layout named Lobby through the layout manager as the administrator, with a fixed
    /// image name. It returns the same object, whose Id the callers then use.
    /// </summary>
    internal static Layout AddLayout(WebSite site)
    {
        var layout = new Layout { Name = "Lobby" };
        site.Container.Resolve<ILayoutManager>().AddLayout(layout, "lobby.png", site.SignIn("admin").Context());
        return layout;
    }

    /// <summary>The zone wizard's answer: a text zone of the range, its first cell named Headline, for the contributors.</summary>
    internal static string TextZone(long layoutId, string range, bool requiresApproval = true, bool allEditorsApprove = false, bool editors = true)
    {
        // bool.ToString gives "True" or "False", but JSON needs true or false, so the flags are
        // lowercased. When editors is false, the EditorPermissions member is left out entirely.
        return "{\"LayoutId\":" + layoutId + ",\"Name\":\"Welcome\",\"ImageName\":\"sample-zone.png\",\"ZoneType\":1,\"Sheet\":1,\"CellRange\":\"" + range
            + "\",\"ZoneDataPipeModel\":[{\"Row\":1,\"Column\":1,\"CellName\":\"Headline\",\"CellDataType\":0}],\"RequiresApproval\":" + requiresApproval.ToString().ToLowerInvariant()
            + ",\"AllEditorsApprove\":" + allEditorsApprove.ToString().ToLowerInvariant() + (editors ? ",\"EditorPermissions\":[{\"GroupId\":2}]" : string.Empty)
            + ",\"ContributorPermissions\":[{\"GroupId\":3,\"CanUpload\":true}]}";
    }

    /// <summary>
    /// A mocked posted file whose stream holds the ASCII text "image of " plus the name, not real
    /// image bytes.
    /// </summary>
    internal static HttpPostedFileBase File(string name, string contentType)
    {
        var file = new Mock<HttpPostedFileBase>();
        file.Setup(f => f.FileName).Returns(name);
        file.Setup(f => f.ContentType).Returns(contentType);
        file.Setup(f => f.InputStream).Returns(new MemoryStream(Encoding.ASCII.GetBytes("image of " + name)));
        return file.Object;
    }
}
