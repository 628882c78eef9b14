using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Alviria.Revit.SphericalShotsAPI;
using Alviria.Revit.Utils;
using Autodesk.Revit.DB;
using SnapshotLib.Base;
using SnapshotLib.Geometry;
using ZenveRix.FishEye.SunPath;

namespace ZenveRix.FishEye {
  /// <summary>
  /// Makes the shots of shot points with the pane's settings. It runs on a worker thread, so it reads
  /// only the shot points' Options and never calls Revit's API.
  /// </summary>
  class ShotCreator {
    public string DocumentTitle { get; set; }
    public string ViewTitle { get; set; }
    public bool JPG { get; set; }
    public bool SVG { get; set; }
    public bool PDF { get; set; }
    public bool ReflectX { get; set; }
    public bool ReflectY { get; set; }
    public string OutputFolder { get; set; }
    public int ShotStyle { get; set; }
    public bool CreateLayout { get; set; }
    public ManagePanelSettings SunMap { get; set; }
    /// <summary>
    /// Writes one file per chosen format to OutputFolder, named "document_view_shot point" with
    /// characters invalid in file names replaced by '_' and made unique, and beside them the shot
    /// point's JSON, which tells later which shot points were shot. No format chosen writes nothing.
    /// </summary>
    public unsafe void MakeShot(Shotpoint shotpoint, SnapshotLib.Scene.Scene3D* scene) {
      var extensions=new List<string>();
      if (JPG) {
        extensions.Add(".jpg");
      }
      if (SVG) {
        extensions.Add(".svg");
      }
      if (PDF) {
        extensions.Add(".pdf");
      }
      if (extensions.Count==0) {
        return;
      }
      ShotpointCreationOptions options=shotpoint.Options;
      string name=string.Format("{0}_{1}_{2}",DocumentTitle,ViewTitle,options.Name);
      foreach (char invalid in Path.GetInvalidFileNameChars()) {
        name=name.Replace(invalid,'_');
      }
      string basePath=Path.Combine(OutputFolder,name);
      string[] overlay=Overlay(shotpoint);
      var sunPaths=SunMap.Dates.Select(date => SunPathCalculator.HourMarks(date,SunMap.Latitude,SunMap.Longitude,SunMap.TimeType)).ToList();
      using (Camera camera=new Camera()) {
        using (Vector3d position=new Vector3d(options.Position.X,options.Position.Y,options.Position.Z)) {
          camera.applyLocation(position);
        }
        using (Vector3d direction=new Vector3d(options.Direction.X,options.Direction.Y,options.Direction.Z)) {
          camera.applyDirection(direction);
        }
        using (Vector3d desiredUp=new Vector3d(options.ViewUp.X,options.ViewUp.Y,options.ViewUp.Z)) {
          camera.applyDesiredUp(desiredUp);
        }
        foreach (string extension in extensions) {
          camera.shot(scene,StringUtils.GetUniqueFilename(basePath+extension),overlay,sunPaths,ShotStyle,ReflectX,ReflectY,CreateLayout);
        }
      }
      File.WriteAllText(StringUtils.GetUniqueFilename(basePath+".json"),shotpoint.ToJsonString());
    }
    /// <summary>
    /// The "Name: value" lines printed on the shot; the position is in metres, the vectors unitless.
    /// </summary>
    string[] Overlay(Shotpoint shotpoint) {
      var culture=CultureInfo.CreateSpecificCulture("en-US");
      Func<XYZ, string> vector=v => string.Format(culture,"({0:0.####}, {1:0.####}, {2:0.####})",v.X,v.Y,v.Z);
      string timeType=SunMap.TimeType==1 ? StringConstants.MANAGE_PANEL_SOLAR_MAP_TIME_TYPE_VALUE_AVERAGE : StringConstants.MANAGE_PANEL_SOLAR_MAP_TIME_TYPE_VALUE_TRUE;
      return new[] {
        StringConstants.OVERLAY_CREATED_BY_PROPERTY_NAME+": "+StringConstants.OVERLAY_CREATED_BY_PROPERTY_VALUE,
        StringConstants.OVERLAY_PROJECT_PROPERTY_NAME+": "+DocumentTitle,
        StringConstants.OVERLAY_VIEW_PROPERTY_NAME+": "+ViewTitle,
        StringConstants.OVERLAY_LOCATION_PROPERTY_NAME+": "+SunMap.Location,
        StringConstants.OVERLAY_TIME_SCALE_PROPERTY_NAME+": "+timeType,
        StringConstants.OVERLAY_CREATION_TIME_PROPERTY_NAME+": "+DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss",culture),
        StringConstants.OVERLAY_CAMERA_POS_PROPERTY_NAME+": "+shotpoint.ToString(),
        StringConstants.OVERLAY_CAMERA_DIRECTION_PROPERTY_NAME+": "+vector(shotpoint.Options.Direction),
        StringConstants.OVERLAY_CAMERA_VIEW_UP_PROPERTY_NAME+": "+vector(shotpoint.Options.ViewUp)
      };
    }
  }
}
