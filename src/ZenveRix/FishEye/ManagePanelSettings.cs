using System;
using System.Collections.Generic;
using ObvaTix.Revit.FishEye;

namespace ZenveRix.FishEye {
  /// <summary>
  /// What the sun map takes from the pane, read at the time the settings are made.
  /// </summary>
  class ManagePanelSettings {
    /// <summary>
    /// Degrees.
    /// </summary>
    public double Latitude { get; set; }
    public double Longitude { get; set; }
    /// <summary>
    /// 0 true, 1 average solar time.
    /// </summary>
    public int TimeType { get; set; }
    /// <summary>
    /// The dates of the sun paths; a cleared picker gives none.
    /// </summary>
    public List<DateTime> Dates { get; } = new List<DateTime>();
    /// <summary>
    /// The site's place name or the custom label, set by the handler.
    /// </summary>
    public string Location { get; set; } = string.Empty;
    public ManagePanelSettings() {
    }
    /// <summary>
    /// An empty latitude or longitude box fails in double.Parse.
    /// </summary>
    public ManagePanelSettings(FishEyeCameraManagePanel panel) {
      Latitude=panel.GetLatitude();
      Longitude=panel.GetLongitude();
      TimeType=panel.GetTimeType();
      foreach (ValueType date in new[] { panel.GetPath1DateTime(), panel.GetPath2DateTime(), panel.GetPath3DateTime(), panel.GetPath4DateTime(), panel.GetPath5DateTime() }) {
        if (date!=null) {
          Dates.Add((DateTime)date);
        }
      }
    }
  }
}
