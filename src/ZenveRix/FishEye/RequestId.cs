namespace ZenveRix.FishEye {
  /// <summary>
  /// What the pane asks the handler to do. The pane's names are the handler's under another name;
  /// 0 is no request.
  /// </summary>
  enum RequestId {
    clearShotpoints=1,
    pickShotpoint,
    pickShotpoints,
    createSunMap,
    openCamerasSelect,
    reduceCameras,
    reduceBeams,
    openCameraSelectionDialog,
    readCamerasFromShapshotsDir,
    makeScene,
    openFolder,
    showShotpoints,
    hideShotpoints,
    makeShots,
    Refresh,
    updateLocation,
    SET_FROM_PROJECTION_COORDINATES=updateLocation,
    SET_SHOTPOINTS_VISABLE=showShotpoints,
    SET_SHOTPOINTS_INVISABLE=hideShotpoints,
    CLEAR_SHOTPOINTS=clearShotpoints,
    SET_SHOTPOINT=pickShotpoint,
    SET_MANY_SHOTPOINTS=pickShotpoints,
    SINGLE_CAMERA_SHOT=makeScene,
    SELECT_CAMERAS=openCameraSelectionDialog,
    SELECT_CAMERAS2=readCamerasFromShapshotsDir,
    OPEN_IMAGEVIEW_DIALOG=openFolder
  }
}
