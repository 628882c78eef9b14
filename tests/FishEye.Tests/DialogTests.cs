/*
 * Tests the camera selection dialog, the image browse dialog and the logger. Each test finds the
 * WinForms controls it needs by walking the dialog's control tree. Shotpoints builds named
 * shotpoints inside one transaction, and TempDir makes a unique temporary folder that is deleted
 * again when the test is disposed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Alviria.Revit.SphericalShotsAPI;
using Autodesk.Revit.DB;
using View = Autodesk.Revit.DB.View;
using ObvaTix.Revit.FishEye;
using Xunit;
using ZenveRix.FishEye.SunPath;
using ZenveRix.Utils;

namespace FishEye.Tests
{
  public class DialogTests : IDisposable
  {
    readonly List<string> dirs_ = new List<string>();

    /// <summary>
    /// xUnit makes a new instance for each test and disposes it afterwards, so each test's folders
    /// are deleted recursively once it ends.
    /// </summary>
    public void Dispose() => dirs_.ForEach(d => Directory.Delete(d, true));

    /// <summary>
    /// Every shotpoint shares one document, one view and the context "old.rvt"; Build runs inside
    /// the open transaction, since ShotpointTests shows it throws without one.
    /// </summary>
    static List<Shotpoint> Shotpoints(params string[] names)
    {
      var doc = new Document("Project", "");
      var t = new Transaction(doc, "t");
      t.Start();
      var view = new View(doc, "Level 1");
      var list = names.Select(n => Shotpoint.Create(new ShotpointCreationOptions { View = view, Name = n, Context = "old.rvt" })).ToList();
      list.ForEach(sp => sp.Build());
      t.Commit();
      return list;
    }

    /// <summary>
    /// Depth first: each child is followed by its own descendants, so controls nested in panels are
    /// found too.
    /// </summary>
    static IEnumerable<Control> All(Control c) =>
      c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));

    /// <summary>
    /// Single fails the test if the dialog holds no control of type T or more than one.
    /// </summary>
    static T Find<T>(Control c) => All(c).OfType<T>().Single();

    string TempDir()
    {
      // The "N" format gives 32 hex digits with no dashes, so every call gets a distinct folder.
      var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(dir);
      dirs_.Add(dir);
      return dir;
    }

    [Fact]
    public void CameraDialog_ChecksOnlyNewShotsInFolder_AllWithoutFolder_AndUserUnchecks()
    {
      var sps = Shotpoints("Shotpoint-1", "Shotpoint-2", "Shotpoint-3");
      var dir = TempDir();
      // Only Shotpoint-2 has a matching json in the folder, so it counts as already shot;
      // other.json matches no name, which leaves sps[0] and sps[2] checked.
      File.WriteAllText(Path.Combine(dir, "Shotpoint-2.json"), sps[1].ToJsonString());
      File.WriteAllText(Path.Combine(dir, "other.json"), "{}");
      using (var dialog = new CameraSelectionDialog(sps, dir))
      {
        Assert.Equal(new[] { sps[0], sps[2] }, dialog.GetCameras());
      }
      // With an empty folder path, every camera starts checked.
      using (var dialog = new CameraSelectionDialog(sps, ""))
      {
        Assert.Equal(sps, dialog.GetCameras());
        var grid = Find<DataGridView>(dialog);
        var check = grid.Columns.OfType<DataGridViewCheckBoxColumn>().Single();
        // Clearing the check box of row 0 drops Shotpoint-1 from GetCameras.
        grid.Rows[0].Cells[check.Index].Value = false;
        Assert.Equal(new[] { sps[1], sps[2] }, dialog.GetCameras());
      }
    }

    [Fact]
    public void CameraDialog_ReportsOnlyTheChangedContext_WithNewPath()
    {
      var sps = Shotpoints("Shotpoint-1", "Shotpoint-2");
      using (var dialog = new CameraSelectionDialog(sps, ""))
      {
        var grid = Find<DataGridView>(dialog);
        // The context column is taken to be the only text column that is not read-only.
        var context = grid.Columns.OfType<DataGridViewTextBoxColumn>().Single(c => !c.ReadOnly);
        Assert.Equal("old.rvt", grid.Rows[1].Cells[context.Index].Value);
        grid.Rows[1].Cells[context.Index].Value = "new.rvt";
        // Only row 1 was edited, so only sps[1] is reported, and the new path is written into its
        // Options.Context while sps[0] keeps "old.rvt".
        Assert.Equal(new[] { sps[1] }, dialog.GetCamerasContextChanged());
        Assert.Equal("new.rvt", sps[1].Options.Context);
        Assert.Equal("old.rvt", sps[0].Options.Context);
      }
    }

    [Fact]
    public void ImageDialog_ListsOnlyPictures_AndShowsTheSelectedOne()
    {
      var dir = TempDir();
      using (var b = new Bitmap(3, 2)) b.Save(Path.Combine(dir, "a.png"), System.Drawing.Imaging.ImageFormat.Png);
      using (var b = new Bitmap(5, 4)) b.Save(Path.Combine(dir, "b.JPG"), System.Drawing.Imaging.ImageFormat.Jpeg);
      File.WriteAllText(Path.Combine(dir, "c.txt"), "x");
      File.WriteAllText(Path.Combine(dir, "d.json"), "{}");
      using (var dialog = new ImageBrowseDialog(dir))
      {
        var list = Find<ListBox>(dialog);
        // The extension check ignores case, so b.JPG is listed, while the .txt and .json files are
        // left out.
        Assert.Equal(new[] { "a.png", "b.JPG" }, list.Items.Cast<string>());
        list.SelectedItem = "b.JPG";
        // The size of 5 × 4 shows that the picture box holds b.JPG and not the 3 × 2 a.png.
        Assert.Equal(new Size(5, 4), Find<PictureBox>(dialog).Image.Size);
      }
    }

    [Fact]
    public void Logger_AppendsADatedLineWithCodeAndMessage()
    {
      var message = "failed " + Guid.NewGuid();
      Logger.Instance.Print(message, "E103");
      var path = Path.Combine(Path.GetTempPath(), ZenveRix.StringConstants.APPLICATION_NAME + ".log");
      var line = File.ReadAllLines(path).Last();
      // The line format is a date and time to the second, then the code, then the message. The
      // GUID makes the message unique, so the last line must be this test's.
      Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d E103 failed [0-9a-f-]{36}$", line);
      Assert.EndsWith(message, line);
    }
  }
}
