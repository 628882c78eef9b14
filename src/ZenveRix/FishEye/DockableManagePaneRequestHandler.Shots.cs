using System.Collections.Generic;
using Autodesk.Revit.UI;
using Alviria.Revit.SphericalShotsAPI;
using ZenveRix.Utils;

namespace ZenveRix.FishEye {
  partial class DockableManagePaneRequestHandler {
    /// <summary>
    /// Blocks the shot buttons, builds the active view's scene and renders the selected shot points;
    /// a failure here reaches the caller, which unblocks the buttons.
    /// </summary>
    private unsafe void MakeScene(UIApplication uiapp) {
      m_Parent.BlockButtons(true);
      SceneCreator sceneCreator=new SceneCreator();
      sceneCreator.createScene(uiapp.ActiveUIDocument.Document.ActiveView);
      scene_=(SnapshotLib.Scene.Scene3D*)sceneCreator.getScene();
      MakeShots(uiapp,selectedShotpoints_);
    }
    /// <summary>
    /// The worker thread: args holds the shot points first and the ShotCreator second. It reaches the
    /// pane only through the ...FromOutside methods, and unblocks the buttons at the end or on an error.
    /// </summary>
    private unsafe void MakeShots(object data) {
      object[] args=(object[])data;
      LinkedList<Shotpoint> shotpoints=(LinkedList<Shotpoint>)args[0];
      ShotCreator shotCreator=(ShotCreator)args[1];
      try {
        int done=0;
        foreach (Shotpoint shotpoint in shotpoints) {
          m_Parent.SetStatusLabelFromOutside(string.Format("{0}: {1}",StringConstants.MANAGE_PANEL_SHOT_STATUS_LABEL_PREFIX,shotpoint.Options.Name));
          shotCreator.MakeShot(shotpoint,scene_);
          done++;
          // A percentage: 3 of 12 done is 25.
          m_Parent.SetProgressBarValueFromOutside(100.0*done/shotpoints.Count);
        }
      } catch (System.Exception ex) {
        string errorCode="E105";
        Logger.Instance.Print(ex.Message,errorCode);
        MessageBoxUtils.ShowMessageBox(ex.Message,errorCode);
      }
      m_Parent.BlockButtonsFromOutside(false);
    }
  }
}
