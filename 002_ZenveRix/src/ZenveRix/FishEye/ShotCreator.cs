using Alviria.Revit.SphericalShotsAPI;

namespace ZenveRix.FishEye {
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
    public unsafe void MakeShot(Shotpoint shotpoint, SnapshotLib.Scene.Scene3D* scene) { throw new System.NotImplementedException(); }
  }
}
