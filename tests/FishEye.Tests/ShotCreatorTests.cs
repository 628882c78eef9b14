/*
 * Tests the files ShotCreator writes for a shotpoint and the sun directions SunPathCalculator
 * gives. Shoot builds a shotpoint in a view whose title holds a slash, makes a scene of that view
 * and shoots it a given number of times into one folder. File names join the document title, the
 * view title and the shotpoint name with underscores. Sun marks map whole hours to unit vectors,
 * with x east, y north and z up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alviria.Revit.SphericalShotsAPI;
using Autodesk.Revit.DB;
using SnapshotLib.Scene;
using Xunit;
using ZenveRix.FishEye;
using ZenveRix.FishEye.SunPath;

namespace FishEye.Tests {
  public unsafe class ShotCreatorTests : IDisposable {
    readonly List<string> folders=new List<string>();
    string TempFolder() {
      string folder=Path.Combine(Path.GetTempPath(),"shots-"+Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(folder);
      folders.Add(folder);
      return folder;
    }
    public void Dispose() => folders.ForEach(f => Directory.Delete(f,true));
    static void Shoot(string folder, bool jpg, bool svg, bool pdf, int times, out Shotpoint sp) {
      // The &, parentheses and backslash in the titles and the location test escaping in file
      // names and in the PDF text.
      var doc=new Document("Project & (A)",""); var t=new Transaction(doc,"t"); t.Start();
      var view=new View(doc,"Plan/Level 1");
      sp=Shotpoint.Create(new ShotpointCreationOptions { View=view, Name="Shotpoint-1" }); sp.Build(); t.Commit();
      var creator=new SceneCreator(); creator.createScene(view);
      var shots=new ShotCreator { DocumentTitle=doc.Title, ViewTitle=view.Title, JPG=jpg, SVG=svg, PDF=pdf, OutputFolder=folder, SunMap=new ManagePanelSettings { Location="C:\\Site (B)" } };
      shots.SunMap.Dates.Add(new DateTime(2024,6,21));
      for (int i=0;i<times;i++) {
        // Every shot reuses the same scene and the same base file name.
        shots.MakeShot(sp,(Scene3D*)creator.getScene());
      }
    }
    static string[] Names(string folder) => Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n).ToArray();

    [Fact]
    public void WritesChosenFormatsAndJsonUniquely() {
      string folder=TempFolder();
      Shoot(folder,true,false,true,2,out Shotpoint sp);
      string b="Project & (A)_Plan_Level 1_Shotpoint-1";
      // The slash in "Plan/Level 1" becomes an underscore. Each shot writes the chosen formats
      // plus a JSON, and a repeated name gets "(1)" before its extension instead of overwriting
      // the file.
      Assert.Equal(new[] { b+"(1).jpg", b+"(1).json", b+"(1).pdf", b+".jpg", b+".json", b+".pdf" }, Names(folder));
      Assert.Equal(sp.ToJsonString(),File.ReadAllText(Path.Combine(folder,b+".json")));
      string none=TempFolder();
      Shoot(none,false,false,false,1,out sp);
      // With no format chosen, nothing is written, not even the JSON.
      Assert.Empty(Names(none));
    }

    [Fact]
    public void SvgAndPdfHoldTheOverlay() {
      string folder=TempFolder();
      Shoot(folder,false,true,true,1,out Shotpoint sp);
      string b=Path.Combine(folder,"Project & (A)_Plan_Level 1_Shotpoint-1");
      var svg=System.Xml.Linq.XDocument.Load(b+".svg");
      Assert.Contains(svg.Descendants().Where(e => e.Name.LocalName=="text"),e => e.Value=="Project: Project & (A)");
      Assert.Contains(svg.Descendants(),e => e.Value=="Camera position: "+sp.ToString());
      string pdf=File.ReadAllText(b+".pdf");
      // PDF strings escape backslashes and parentheses with a backslash, so C:\Site (B) becomes
      // C:\\Site \(B\); the C# literal then doubles each backslash again.
      Assert.Contains("(Location: C:\\\\Site \\(B\\)) Tj",pdf);
    }

    [Fact]
    public void SunStandsOverheadAtEquinoxNoonAndPointsTheRightWay() {
      // The arguments are date, latitude, longitude and time mode, as the later calls show. At the
      // equator on the equinox, the 12 o'clock mark is almost straight up, 9 o'clock points east
      // (x > 0.5) and 15 o'clock points west.
      var marks=SunPathCalculator.HourMarks(new DateTime(2024,3,20),0,0,0);
      Assert.True(marks[12][2]>0.9999);
      Assert.Equal(1,Math.Sqrt(marks[9].Sum(c => c*c)),6);
      Assert.True(marks[9][0]>0.5&&marks[15][0]<-0.5);
      // North of the tropics the noon sun is in the south, and it is up about 16 hours.
      var june=SunPathCalculator.HourMarks(new DateTime(2024,6,21),50,10,0);
      Assert.True(june[12][1]<0);
      // About 16 hours of daylight give 15 to 17 hourly marks, which shows that hours below the
      // horizon get no mark.
      Assert.InRange(june.Count,15,17);
    }

    [Fact]
    public void PolarNightHasNoHourMarks() {
      // At 80° north the sun never rises in late December, which gives no marks, and never sets in
      // late June, which gives all 24.
      Assert.Empty(SunPathCalculator.HourMarks(new DateTime(2024,12,21),80,0,0));
      Assert.Equal(24,SunPathCalculator.HourMarks(new DateTime(2024,6,21),80,0,1).Count);
    }

    [Fact]
    public void AverageTimeMovesHourMarksByEquationOfTime() {
      var date=new DateTime(2024,11,3);
      double longitude=30;
      // The hour passed is 12 - 30/15 = 10. The equation of time in early November is about 16.4
      // minutes, so mode 1 should equal Direction at about 12 + 16.4/60 ≈ 12.27 hours, far enough
      // from true noon to move x by more than 0.03.
      double eot=SunPathCalculator.EquationOfTime(date,12-longitude/15);
      Assert.InRange(eot,16,16.7);
      double[] average=SunPathCalculator.HourMarks(date,45,longitude,1)[12];
      double[] trueNoon=SunPathCalculator.HourMarks(date,45,longitude,0)[12];
      double[] shifted=SunPathCalculator.Direction(date,45,longitude,12+eot/60,0);
      Assert.True(Math.Abs(average[0]-trueNoon[0])>0.03);
      for (int i=0;i<3;i++) {
        Assert.Equal(shifted[i],average[i],4);
      }
    }
  }
}
