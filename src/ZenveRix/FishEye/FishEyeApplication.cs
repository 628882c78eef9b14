using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ObvaTix.Revit.FishEye;

namespace ZenveRix.FishEye {
  /// <summary>
  /// Revit starts it from the manifest FishEye.addin: it registers the pane at startup.
  /// </summary>
  public class FishEyeApplication:IExternalApplication {
    public Result OnStartup(UIControlledApplication application) {
      application.RegisterDockablePane(FishEyeCameraManagePanel.GetPaneId(),FishEyeCameraManagePanel.GetPaneName(),new FishEyeCameraManagePanel());
      return Result.Succeeded;
    }
    public Result OnShutdown(UIControlledApplication application) {
      return Result.Succeeded;
    }
  }
  /// <summary>
  /// Shows the registered pane, which is hidden by default.
  /// </summary>
  [Transaction(TransactionMode.ReadOnly)]
  public class ShowFishEyePaneCommand:IExternalCommand {
    public Result Execute(ExternalCommandData commandData,ref string message,ElementSet elements) {
      commandData.Application.GetDockablePane(FishEyeCameraManagePanel.GetPaneId()).Show();
      return Result.Succeeded;
    }
  }
}
