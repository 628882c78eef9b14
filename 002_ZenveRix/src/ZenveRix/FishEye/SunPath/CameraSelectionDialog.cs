using System.Collections.Generic;
using System.Windows.Forms;
using Alviria.Revit.SphericalShotsAPI;

namespace ZenveRix.FishEye.SunPath {
  class CameraSelectionDialog : Form {
    public CameraSelectionDialog(List<Shotpoint> shotpoints, string outputFolder) { throw new System.NotImplementedException(); }
    public List<Shotpoint> GetCamerasContextChanged() { throw new System.NotImplementedException(); }
    public List<Shotpoint> GetCameras() { throw new System.NotImplementedException(); }
  }
}
