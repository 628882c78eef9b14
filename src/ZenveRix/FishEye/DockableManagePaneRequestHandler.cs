/*
 * Handles requests posted by the fish-eye camera panel. Execute takes the pending request id and
 * runs the matching Revit work: picking faces to place shotpoints, clearing, showing or hiding the
 * active view's shotpoints, copying site coordinates to the panel, and preparing and producing
 * shots. The shotpoint edits made here each run in their own Transaction, started and committed in
 * the same method. The panel (m_Parent) supplies settings such as the output folder, camera
 * direction and export formats, and receives values back. Shotpoint ids chosen by the makeScene
 * request or the camera dialog are kept in selectedShotpoints_ for a later makeShots request,
 * which passes the work to a background thread only once scene_ is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Threading;
using ZenveRix.Utils;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using Alviria.Revit.SphericalShotsAPI;
using Alviria.Revit.FishEye;
using ZenveRix.FishEye.SunPath;
using ObvaTix.Revit.FishEye;
using SnapshotLib.Scene;

namespace ZenveRix.FishEye {
  using Autodesk.Revit.Exceptions;
  using Autodesk.Revit.UI.Selection;
  using Newtonsoft.Json;
  partial class DockableManagePaneRequestHandler:IExternalEventHandler {
    bool workIsDone_ = false;
    string m_Name = "Fish eye manage panel handler";
    Request m_Request = null;
    public Request Request {
      get { return m_Request; }
    }
    ObvaTix.Revit.FishEye.FishEyeCameraManagePanel m_Parent = null;
    public ObvaTix.Revit.FishEye.FishEyeCameraManagePanel Parent {
      get { return m_Parent; }
      set { m_Parent = value; }
    }
    /// <summary>
    /// Chains to the parameterless constructor first, so the request holder and the selection list
    /// exist before the panel reference is stored.
    /// </summary>
    public DockableManagePaneRequestHandler(ObvaTix.Revit.FishEye.FishEyeCameraManagePanel parent):
      this() {
      m_Parent=parent;
    }
    /// <summary>
    /// Set by MakeScene; MakeShots skips all work while it is null.
    /// </summary>
    private unsafe SnapshotLib.Scene.Scene3D* scene_ = null;
    /// <summary>
    /// Ids of the shotpoints chosen for the next shots. The makeScene request fills it with only
    /// the view's last shotpoint, and the camera dialog's Yes path fills it with the chosen
    /// cameras; makeShots reads it. It is cleared before each refill and never by makeShots.
    /// </summary>
    private LinkedList<ElementId> selectedShotpoints_;
    public unsafe DockableManagePaneRequestHandler() {
      m_Request=new Request();
      selectedShotpoints_=new LinkedList<ElementId>();
    }
    public string GetName() {
      return m_Name;
    }
    /// <summary>
    /// Returns without taking the request when the application, active document or document is
    /// missing, so the pending id is kept for a later call. Otherwise Take resets it to zero before
    /// dispatching.
    /// </summary>
    public void Execute(UIApplication uiapp) {
      if (uiapp==null) {
        return;
      }
      if (uiapp.ActiveUIDocument==null) {
        return;
      }
      if (uiapp.ActiveUIDocument.Document==null)
      {
        return;
      }
        Autodesk.Revit.DB.Document doc=uiapp.ActiveUIDocument.Document;
      switch (m_Request.Take()) {
         case RequestId.clearShotpoints:
              ClearShotpoints(uiapp);
              break;
         // Single pick: if the panel reports shotpoints hidden, they are shown for the pick and
         // hidden again afterward. Passing true to SetShotpoint replaces every shotpoint in the
         // view with the new one.
         case RequestId.pickShotpoint:
              Alviria.Revit.FishEye.MainCfg.Instance.Init();
              if (!m_Parent.IsShotpointsVisible()) {
                SetShotpointsVisability(uiapp,true);
              }
              SetShotpoint(uiapp,true);
              if (!m_Parent.IsShotpointsVisible()) {
                SetShotpointsVisability(uiapp,false);
              }
              break;
         case RequestId.pickShotpoints:
              Alviria.Revit.FishEye.MainCfg.Instance.Init();
              if (!m_Parent.IsShotpointsVisible()) {
                SetShotpointsVisability(uiapp,true);
              }
              // Repeats picks until the user cancels. SetShotpoint rethrows the cancellation in
              // multi mode, and that is the only way out of this loop; any other exception
              // propagates out of Execute.
              while (true) {
                try {
                  SetShotpoint(uiapp,false);
                } catch (Autodesk.Revit.Exceptions.OperationCanceledException) {
                  break;
                }
              }
              if (!m_Parent.IsShotpointsVisible()) {
                SetShotpointsVisability(uiapp,false);
              }
              break;
         // These request ids are accepted but do nothing here.
         case RequestId.createSunMap:
              break;
         case RequestId.openCamerasSelect:
              break;
         case RequestId.reduceCameras:
              break;
         case RequestId.reduceBeams:
              break;
         case RequestId.openCameraSelectionDialog:
              OpenCameraSelectionDialog(uiapp, false);
              break;
         case RequestId.readCamerasFromShapshotsDir:
              OpenCameraSelectionDialog(uiapp, true);
              break;
         case RequestId.makeScene:
            // Without an existing output folder the user is asked for one. Cancelling the browser
            // leaves the switch through break, so no scene is made.
            if(!Directory.Exists(m_Parent.GetOutputFolder())) {
              using (var psd = new System.Windows.Forms.FolderBrowserDialog()) {
                if (psd.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                  m_Parent.SetOutputFolder(psd.SelectedPath);
                } else {
                  break;
                }
              }
            }
            try {
              ShotpointsManager manager = ShotpointsManager.Instance;
              ElementId activeViewId = doc.ActiveView.Id;
              List<Shotpoint> shotpoints = manager.GetViewShotpoints(doc, activeViewId);
              // Only the last shotpoint returned for the active view is selected; for example,
              // with three shotpoints only index 2 goes to MakeScene. With none, nothing happens
              // and the previous selection stays.
              if (shotpoints.Count > 0) {
                selectedShotpoints_.Clear();
                selectedShotpoints_.AddLast(shotpoints[shotpoints.Count - 1].Id);
                MakeScene(uiapp);
              }
            } catch (System.Exception ex) {
              // Errors while making the scene are shown and logged under E103, then
              // BlockButtons(false) is called on the panel.
              string errorCode = "E103";
              MessageBoxUtils.ShowMessageBox(ex.Message,errorCode);
              Logger.Instance.Print(ex.Message, errorCode);
              m_Parent.BlockButtons(false);
            }
            break;
         case RequestId.openFolder:
              string folderPath = m_Parent.GetOutputFolder();
              // Falls back to the folder holding the saved project file. An unsaved document has
              // an empty PathName, so in that case nothing opens unless the output folder exists.
              if (string.IsNullOrEmpty(folderPath) || !Directory.Exists(folderPath)) {
                if (!string.IsNullOrEmpty(uiapp.ActiveUIDocument.Document.PathName)) {
                  folderPath = Path.GetDirectoryName(uiapp.ActiveUIDocument.Document.PathName);
                }
              }
              if (!string.IsNullOrEmpty(folderPath) && Directory.Exists(folderPath)) {
                var shotsBrowser = new ObvaTix.Revit.FishEye.ImageBrowseDialog(folderPath);
                shotsBrowser.ShowDialog();
              }
              break;
         case RequestId.showShotpoints:
              SetShotpointsVisability(uiapp,true);
              break;
         case RequestId.hideShotpoints:
              SetShotpointsVisability(uiapp,false);
              break;
         case RequestId.makeShots:
              try {
                // Uses the ids kept by the last makeScene request or camera dialog run; with none,
                // no shots are made. Only exceptions thrown before the worker thread starts are
                // caught here, under E104.
                if (selectedShotpoints_.Count > 0) {
                  MakeShots(uiapp,selectedShotpoints_);
                }
              } catch (System.Exception ex) {
                string errorCode="E104";
                MessageBoxUtils.ShowMessageBox(ex.Message,errorCode);
                Logger.Instance.Print(ex.Message,errorCode);
              }
              break;
         case RequestId.Refresh:
              break;
         case RequestId.updateLocation:
              UpdateLocation(uiapp);
              break;
         default: 
            break;
      }
    }
    /// <summary>
    /// Turns a picked reference into a shotpoint in the active view. The position starts at the
    /// global hit point. For a face reference whose element is found, it is pushed out along the
    /// chosen normal by MainCfg.ShotpointOffset; for example, an offset of 1.0 on a floor hit at
    /// z=0 with the default up normal gives z=1.0.
    /// </summary>
    private void PickPoint(UIApplication uiapp,Reference reference) {
      UIDocument uidoc=uiapp.ActiveUIDocument;
      Document document=uidoc.Document;
      XYZ finalPoint=reference.GlobalPoint;
      XYZ normal=new XYZ(0.0,0.0,1.0);
      if (reference.ElementReferenceType==ElementReferenceType.REFERENCE_TYPE_SURFACE) {
        var cf=document.GetElement(reference.ElementId);
        if(cf!=null) {
          Face face=(Face)cf.GetGeometryObjectFromReference(reference);
          XYZ normalTemp=face.ComputeNormal(reference.UVPoint);
          // The face normal is used only when the panel's camera direction is non-zero. With zero,
          // the default +Z normal is kept even on walls.
          if (m_Parent.GetCameraDirection()!=0) {
            normal=normalTemp;
          }
          finalPoint=finalPoint.Add(normal.Multiply(MainCfg.Instance.ShotpointOffset));
        }
      }
      ShotpointsManager manager=ShotpointsManager.Instance;
      ElementId activeViewId=document.ActiveView.Id;
      List<Shotpoint> shotpoints=manager.GetViewShotpoints(document,activeViewId);
      ShotpointCreationOptions options=new ShotpointCreationOptions();
      options.View=document.ActiveView;
      options.Position=finalPoint;
      options.Projection=ShotpointProjection.Circular;
      // A normal within FaceAngle of +Z looks straight up with +Y as up, and one within FaceAngle
      // of -Z looks straight down with -Y as up. Any other normal becomes the view direction.
      if (normal.AngleTo(XYZ.BasisZ)<=MainCfg.Instance.FaceAngle) {
        options.Direction=XYZ.BasisZ;
        options.ViewUp=XYZ.BasisY;
      } else if (normal.AngleTo(XYZ.BasisZ.Negate())<=MainCfg.Instance.FaceAngle) {
        options.Direction=XYZ.BasisZ.Negate();
        options.ViewUp=XYZ.BasisY.Negate();
      } else {
        options.Direction=normal;
        // Up is built from two cross products, so it is perpendicular to the direction and leans
        // toward +Z. For normal (1,0,0): normal×Z = (0,-1,0), normal×(0,-1,0) = (0,0,-1), and
        // negating gives (0,0,1).
        XYZ temp_up=normal.CrossProduct(XYZ.BasisZ);
        options.ViewUp=normal.CrossProduct(temp_up).Negate();
      }
      // Names are numbered from the current count in the view; for example, two existing
      // shotpoints give suffix 3.
      options.Name=string.Format("{0}-{1}",StringConstants.SHOTPOINT_NAME_PREFIX,shotpoints.Count+1);
      // Build is called between Start and Commit, so any document changes it makes fall inside
      // this transaction.
      Transaction transaction=new Transaction(document,string.Format("{0} - {1}",StringConstants.APPLICATION_NAME,StringConstants.TRANSACTION_SHOTPOINT_CREATION));
      transaction.Start();
      Shotpoint.Create(options).Build();
      transaction.Commit();
    }
    /// <summary>
    /// Asks the user for a face. In single mode a cancel just returns with nothing changed; in
    /// multi mode the cancellation is rethrown so the caller's loop ends. Existing shotpoints are
    /// cleared only after a successful single pick, so cancelling keeps them.
    /// </summary>
    private void SetShotpoint(UIApplication uiapp,bool single) {
      Reference reference=null;
      try {
        Selection selection=uiapp.ActiveUIDocument.Selection;
        string prompt="Choose point for more details";
        reference=selection.PickObject(ObjectType.Face,prompt);
      }catch(Autodesk.Revit.Exceptions.OperationCanceledException ex){
        if (single) {
          return;
        }
        throw ex;
      }
      if (single) {
        ClearShotpoints(uiapp);
      }
      PickPoint(uiapp,reference);
    }
    /// <summary>
    /// Only for location type 0, the project site: copies the site's latitude and longitude to the
    /// panel, converting radians to degrees (for example, 0.5236 rad becomes about 30°). Other
    /// location types leave the panel values untouched.
    /// </summary>
    private void UpdateLocation(UIApplication uiapp) {
      if(m_Parent.GetLocationType()==0){
        Document document = uiapp.ActiveUIDocument.Document;
        if (document!=null&&document.ActiveProjectLocation!=null) {
          SiteLocation siteLocation=document.ActiveProjectLocation.GetSiteLocation();
          if (siteLocation!=null) {
            m_Parent.SetLatitude(siteLocation.Latitude/(Math.PI/180.0));
            m_Parent.SetLongitude(siteLocation.Longitude/(Math.PI/180.0));
          }
        }
      }
    }
    /// <summary>
    /// Deletes every shotpoint of the active view in one transaction. The transaction is started
    /// and committed even when there are none.
    /// </summary>
    private void ClearShotpoints(UIApplication uiapp) {
      Autodesk.Revit.DB.Document doc=uiapp.ActiveUIDocument.Document;
      Transaction transaction=new Transaction(doc,string.Format("{0} - {1}",StringConstants.APPLICATION_NAME,StringConstants.TRANSACTION_SHOTPOINT_DELETE));
      transaction.Start();
      LinkedList<ElementId> shotpoints=new LinkedList<ElementId>();
      ShotpointsManager manager=ShotpointsManager.Instance;
      ElementId activeViewId=doc.ActiveView.Id;
      foreach (Shotpoint shotpoint in manager.GetViewShotpoints(doc,activeViewId)) {
        shotpoints.AddLast(shotpoint.Id);
      }
      if (shotpoints.Count>0) {
        ShotpointsManager.Instance.DeleteShotpoints(doc,shotpoints);
      }
      transaction.Commit();
    }
    /// <summary>
    /// Shows the camera dialog for the active view's shotpoints; with onlyNewShots the output
    /// folder is passed in, otherwise an empty string. OK only saves changed context file paths.
    /// Yes also makes sure an output folder exists, saves the changes and sends the dialog's chosen
    /// cameras to MakeScene. Any other result does nothing.
    /// </summary>
    private void OpenCameraSelectionDialog(UIApplication uiapp, bool onlyNewShots) {
      List<Shotpoint> camerasContext=null;
        Document doc=uiapp.ActiveUIDocument.Document;
        ShotpointsManager manager=ShotpointsManager.Instance;
        ElementId activeViewId=doc.ActiveView.Id;
        var shotpoints = manager.GetViewShotpoints(doc, activeViewId);
        string pwd;
        if (onlyNewShots) {
          pwd = m_Parent.GetOutputFolder();
        }else
          pwd = string.Empty;
        CameraSelectionDialog csd=new CameraSelectionDialog(shotpoints,pwd);
        if (csd.ShowDialog()==System.Windows.Forms.DialogResult.OK) {
          try {
            camerasContext = csd.GetCamerasContextChanged();
            if (camerasContext.Count > 0) {
              Transaction transaction = new Transaction(doc, string.Format("{0} - {1}"
                  , StringConstants.APPLICATION_NAME, StringConstants.TRANSACTION_SHOTPOINT_CREATION));
              transaction.Start();
              foreach (var shotpoint in camerasContext) {
                shotpoint.SetContextFilepath(shotpoint.Options.Context);
              }
              transaction.Commit();
            }
          } catch (System.Exception ex) {
            string errorCode = "E101";
            MessageBoxUtils.ShowMessageBox(ex.Message, errorCode);
            Logger.Instance.Print(ex.Message, errorCode);
          }
        } else if (csd.DialogResult==System.Windows.Forms.DialogResult.Yes) {
          // Cancelling the folder browser returns before any context change is saved or any scene
          // is made.
          if (!Directory.Exists(m_Parent.GetOutputFolder())) {
            var psd=new System.Windows.Forms.FolderBrowserDialog();
            if (psd.ShowDialog()==System.Windows.Forms.DialogResult.OK) {
              m_Parent.SetOutputFolder(psd.SelectedPath);
            } else {
              return;
            }
          }
          try {
            camerasContext=csd.GetCamerasContextChanged();
            if (camerasContext.Count>0) {
              Transaction transaction=new Transaction(doc,string.Format("{0} - {1}"
                 ,StringConstants.APPLICATION_NAME,StringConstants.TRANSACTION_SHOTPOINT_CREATION));
              transaction.Start();
              foreach (Shotpoint shotpoint in camerasContext) {
                shotpoint.SetContextFilepath(shotpoint.Options.Context);
              }
              transaction.Commit();
            }
            // The selection is replaced only when the dialog returned at least one camera;
            // otherwise the previous selection is kept.
            var cameras=csd.GetCameras();
            if (cameras.Count>0) {
              selectedShotpoints_.Clear();
                foreach (Shotpoint shotpoint in cameras) {
                selectedShotpoints_.AddLast(shotpoint.Id);
                }
              MakeScene(uiapp);
            }
          } catch (System.Exception ex) {
            // E102 errors also call BlockButtons(false) on the panel, as the makeScene request
            // does for E103.
            string errorCode="E102";
            MessageBoxUtils.ShowMessageBox(ex.Message,errorCode);
            Logger.Instance.Print(ex.Message,errorCode);
            m_Parent.BlockButtons(false);
          }
        }
    }
    /// <summary>
    /// Changes only shotpoints that can be hidden in the active view and whose state differs from
    /// the target. For example, showing five shotpoints of which two are hidden unhides just those
    /// two. No transaction is opened when nothing needs to change.
    /// </summary>
    private void SetShotpointsVisability(UIApplication uiapp,bool isVisible) {
      List<ElementId> shotpoints=new List<ElementId>();
      ShotpointsManager manager=ShotpointsManager.Instance;
      ElementId activeViewId=uiapp.ActiveUIDocument.Document.ActiveView.Id;
      Document cdoc=uiapp.ActiveUIDocument.Document;
      List<Shotpoint> shotpoints_list=manager.GetViewShotpoints(cdoc,activeViewId);
      if (shotpoints_list!=null&&shotpoints_list.Count>0) {
        foreach (Shotpoint shotpoint in shotpoints_list) {
          if (shotpoint!=null&&shotpoint.Element!=null) {
            if (shotpoint.Element.CanBeHidden(uiapp.ActiveUIDocument.Document.ActiveView)) {
              if (isVisible) {
                if (shotpoint.Element.IsHidden(uiapp.ActiveUIDocument.Document.ActiveView)) {
                  shotpoints.Add(shotpoint.Id);
                }
              } else {
                if (!shotpoint.Element.IsHidden(uiapp.ActiveUIDocument.Document.ActiveView)) {
                  shotpoints.Add(shotpoint.Id);
                }
              }
            }
          }
        }
      }
      if (shotpoints.Count>0) {
        string subject="";
        if (isVisible) {
          subject=StringConstants.TRANSACTION_SHOTPOINT_SHOW;
        } else {
          subject=StringConstants.TRANSACTION_SHOTPOINT_HIDE;
        }
        Transaction transaction=new Transaction(uiapp.ActiveUIDocument.Document,string.Format("{0} - {1}",StringConstants.APPLICATION_NAME,subject));
        transaction.Start();
        if (isVisible) {
          uiapp.ActiveUIDocument.Document.ActiveView.UnhideElements(shotpoints);
        } else {
          uiapp.ActiveUIDocument.Document.ActiveView.HideElements(shotpoints);
        }
        transaction.Commit();
      }
    }
    /// <summary>
    /// Collects the active view's shotpoints whose ids are in shotpointIds and fills a ShotCreator
    /// from the panel's export, reflection, style, layout and sun-map settings. It then starts a
    /// new thread running the MakeShots overload that takes an object, so this call returns before
    /// the shots are made.
    /// </summary>
    private unsafe void MakeShots(UIApplication uiapp,ICollection<ElementId> shotpointIds) {
      Document doc=uiapp.ActiveUIDocument.Document;
      Autodesk.Revit.DB.View activeView=uiapp.ActiveUIDocument.Document.ActiveView;
      LinkedList<Shotpoint> selectedShotpoints=new LinkedList<Shotpoint>();
      if (scene_!=null) {
        ShotpointsManager manager=ShotpointsManager.Instance;
        ElementId activeViewId=activeView.Id;
        foreach (Shotpoint shotpoint in manager.GetViewShotpoints(doc,activeViewId)) {
          if (shotpointIds.Contains(shotpoint.Id)) {
            selectedShotpoints.AddLast(shotpoint);
          }
        }
        ShotCreator shotCreator=new ShotCreator();
        shotCreator.DocumentTitle=doc.Title;
        shotCreator.ViewTitle=activeView.Title;
        shotCreator.JPG=m_Parent.NeedExportPNG();
        shotCreator.SVG=m_Parent.NeedExportSVG();
        shotCreator.PDF=m_Parent.NeedExportPDF();
        shotCreator.ReflectX=m_Parent.NeedReflectX();
        shotCreator.ReflectY=m_Parent.NeedReflectY();
        shotCreator.OutputFolder=m_Parent.GetOutputFolder();
        shotCreator.ShotStyle=m_Parent.GetShotStyle();
        shotCreator.CreateLayout=m_Parent.NeedCreateSubstrate();
        shotCreator.SunMap=m_Parent.GetSettings();
        // For location type 0 the sun map takes the project site's place name; otherwise it gets
        // the custom-location label.
        if (m_Parent.GetLocationType()==0) {
          if (doc!=null&&doc.ActiveProjectLocation!=null) {
            SiteLocation siteLocation=doc.ActiveProjectLocation.GetSiteLocation();
            if (siteLocation!=null) {
              shotCreator.SunMap.Location=siteLocation.PlaceName;
            }
          }
        } else {
          shotCreator.SunMap.Location=StringConstants.MANAGE_PANEL_SOLAR_MAP_LOCATION_ITEM_CUSTOM_NAME;
        }
        // The thread entry receives a single object, so the shotpoint list and the creator travel
        // as a two-element array: index 0 holds the list and index 1 the creator.
        object[] args=new object[2];
        args[0]=selectedShotpoints;
        args[1]=shotCreator;
        Thread thread=new Thread(new ParameterizedThreadStart(MakeShots));
        thread.Start(args);
      }
    }
  }
}
