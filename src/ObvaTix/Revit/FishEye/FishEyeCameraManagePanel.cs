/*
 * Builds a WPF page that Revit hosts as a dockable pane, stacking collapsible sections for
 * solar-map inputs, camera export options, shot-point actions, and shot actions with a progress
 * bar. Button clicks, checkbox toggles and the location choice never touch the Revit model here.
 * Each becomes a RequestId that is handed to a shared request handler and then raised through a
 * Revit ExternalEvent, so the work runs later in Revit's API context. The handler and event are
 * created before the controls, because building the solar-map section already raises a request.
 * Other code reads the user's choices through the getter methods. It pushes progress, status and
 * button locking back through the FromOutside methods, which marshal onto the page's UI thread.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using System.Windows.Media;
using System.Windows;
using Button = System.Windows.Controls.Button;
using ComboBox = System.Windows.Controls.ComboBox;
using ZenveRix.DockablePaneHelpers;
using TextBox = System.Windows.Controls.TextBox;
using System.Windows.Input;
using System.Globalization;
using ZenveRix.FishEye;
using ZenveRix;


namespace ObvaTix.Revit.FishEye
{
  /// <summary>
  /// Acts both as the pane's content and as the IDockablePaneProvider that Revit asks for pane
  /// settings. The pane name and id are static, so every instance and the static getters share one
  /// value.
  /// </summary>
  class FishEyeCameraManagePanel : Page, IDockablePaneProvider
  {
    // Revit dockable pane details
    static string paneName_ = ZenveRix.StringConstants.APPLICATION_NAME;
    /// <summary>
    /// Fixed id under which Revit knows this pane. GetPaneId returns this same value, so
    /// registration and any later lookup must agree on it; changing the literal makes Revit treat
    /// it as a different pane.
    /// </summary>
    static DockablePaneId paneId_ = new DockablePaneId(new System.Guid("{8906682D-8CC6-4B3A-B465-88969CD9F5F1}"));

    /// <summary>
    /// Receives the request ids passed to MakeRequest. Its Parent is set to this page so the
    /// handler can reach the panel's getters and setters when it runs.
    /// </summary>
    ZenveRix.FishEye.DockableManagePaneRequestHandler externalEventHandler_ = null;

    /// <summary>
    /// Created from the handler above; raising it asks Revit to call that handler when Revit is
    /// ready to accept API calls.
    /// </summary>
    ExternalEvent externalEvent_ = null;

    #region EXTERNAL EVENT DOCKABLE PANE METHODS

    public FishEyeCameraManagePanel()
    {
      // Must come before InitializeComponent. Building the solar-map section sets the location
      // selection, which calls MakeRequest, and that dereferences both this handler and the event.
      externalEventHandler_ = new ZenveRix.FishEye.DockableManagePaneRequestHandler() { Parent = this };
      // ExternalEvent.Create is a Revit API call, so the page has to be constructed where the
      // Revit API is usable.
      externalEvent_ = ExternalEvent.Create(externalEventHandler_);

      InitializeComponent();
    }

    /// <summary>
    /// Routes every UI action on this page to Revit. The id is recorded on the handler's Request
    /// first and the event is raised only afterwards, so the handler sees the new id when Revit
    /// runs it.
    /// </summary>
    public void MakeRequest(ZenveRix.FishEye.RequestId request)
    {
      externalEventHandler_.Request.Make(request);
      externalEvent_.Raise();
    }

    /// <summary>
    /// Specifies the Revit dockable pane settings
    /// e.g. is pane visible by default etc.
    /// </summary>
    public virtual void SetupDockablePane(DockablePaneProviderData data)
    {
      // Revit calls this when the pane is registered. With VisibleByDefault false, the pane stays
      // hidden until something asks Revit to show it.
      data.VisibleByDefault = false;
      // The page itself becomes the pane's visual content.
      data.FrameworkElement = this;

      // A fresh state object must exist before its dock position and tab target can be assigned.
      data.InitialState = new DockablePaneState();

      // Docked on the left and tabbed behind the built-in Project Browser, so the two share one
      // docking slot when first shown.
      data.InitialState.DockPosition = DockPosition.Left;
      data.InitialState.TabBehind = Autodesk.Revit.UI.DockablePanes.BuiltInDockablePanes.ProjectBrowser;
    }

    #endregion

    #region CREATE/GET PANE NAME AND PANE ID

    /// <summary>
    /// Replaces the static name for all instances; only GetPaneName calls made afterwards see the
    /// new value.
    /// </summary>
    public static void SetPaneName(string name)
    {
      paneName_ = name;
    }
    static public DockablePaneId GetPaneId()
    {
      return paneId_;
    }
    static public string GetPaneName()
    {
      return paneName_;
    }

    #endregion

    #region HELPER METHODS

    private void Localize()
    {
    }
    #endregion

    #region SOLAR MAP PANEL COMMONS

    /// <summary>
    /// Root of the visual tree. It is set as the page Content in InitializeComponent, with
    /// mainPanel_ as its only child, so the stacked sections scroll when the pane is short.
    /// </summary>
    ScrollViewer mainScroll_ = null;

    StackPanel mainPanel_ = null;

    // Sub panels
    RevitStyleExpander solarMapExpander_ = null;

    // Solar Map Panel
    System.Windows.Controls.StackPanel solarMapPanel_ = null;
    Grid solarMapGrid_ = null;

    /// <summary>
    /// Index 0 takes coordinates from the project and index 1 allows custom values typed into the
    /// two text boxes below; Location() enables or disables those boxes to match.
    /// </summary>
    ComboBox locationCombobox_ = null;
    /// <summary>
    /// Holds latitude as text in en-US number format. SetLatitude writes it and GetLatitude parses
    /// it back with the same culture.
    /// </summary>
    TextBox latitudePropertyTextbox_ = null;
    TextBox longitudePropertyTextbox_ = null;
    /// <summary>
    /// Indexes 0 and 1 follow the two items added in InitializeSolarMapPanel, and GetTimeType
    /// returns the raw index.
    /// </summary>
    ComboBox timeTypeCombobox_ = null;

    /// <summary>
    /// Five date pickers, read in the same order through GetPath1DateTime to GetPath5DateTime.
    /// </summary>
    DatePicker dataPicker1_ = null;
    DatePicker dataPicker2_ = null;
    DatePicker dataPicker3_ = null;
    DatePicker dataPicker4_ = null;
    DatePicker dataPicker5_ = null;

    RevitStyleExpander cameraExpander_ = null;
    /// <summary>
    /// Arrow images loaded once in InitializeComponent and handed to every expander, so they must
    /// be loaded before any Initialize...Panel call.
    /// </summary>
    BitmapImage m_ArrowUpBitmapImage = null;
    BitmapImage m_ArrowDownBitmapImage = null;
    // Camera Panel

    System.Windows.Controls.StackPanel cameraPanel_ = null;
    
    Grid cameraGrid_ = null;
    ComboBox cameraViewCombobox_ = null;
    TextBox cameraOutputFolderTextbox_ = null;
    Button cameraOutputFolderBrowseButton_ = null;

    /// <summary>
    /// The Need... getters read IsChecked.Value on these boxes, so each box must keep a non-null
    /// checked state.
    /// </summary>
    CheckBox cameraFormatPdfCheckbox_ = null;
    CheckBox cameraFormatPngCheckbox_ = null;
    CheckBox cameraFormatSvgCheckbox_ = null;
    CheckBox cameraReflectionXCheckbox_ = null;
    CheckBox cameraReflectionYCheckbox_ = null;

    CheckBox createSubstrateCheckbox_ = null;

    /// <summary>
    /// Item order sets the index returned by GetShotStyle: 0 is default, 1 is frame, 2 is
    /// translucent.
    /// </summary>
    ComboBox shotStyle_ = null;

    ZenveRix.DockablePaneHelpers.RevitStyleExpander shotPointsExpander_ = null;

    // Shot Points Panel
    System.Windows.Controls.StackPanel shotPointsPanel_ = null;
    /// <summary>
    /// Its Checked and Unchecked events each raise a request, so changing IsChecked from code after
    /// construction also raises one.
    /// </summary>
    CheckBox shotpointsVisabilityCheckbox_ = null;
    Grid shotPointsButtonsGrid_ = null;
    Button clearShotpointsButton_ = null;
    Button selectManyShotpointsButton_ = null;
    Button selectShotpointOnFaceButton_ = null;

    RevitStyleExpander contextExpander_ = null;

    System.Windows.Controls.StackPanel contextPanel_ = null;

    Grid contextGrid_ = null;
    Grid contextButtonsGrid_ = null;
    Button contextSelectShotPointButton_ = null;
    TextBox contextImageFileTextbox_ = null;
    Button contextImageFileButton_ = null;

    RevitStyleExpander shotExpander_ = null;

    // Panel panel
    System.Windows.Controls.StackPanel shotPanel_ = null;
    /// <summary>
    /// Status text and progress bar that the shot work updates through the FromOutside methods.
    /// </summary>
    System.Windows.Controls.Label progressStatusLabel_ = null;
    ProgressBar m_ShotPointsProgressBar = null;
    Grid shotButtonsGrid_ = null;
    Button lastShotButton_ = null;
    Button allShotsButton_ = null;
    Button newShotsButton_ = null;
    Button viewShotsButton_ = null;

    /// <summary>
    /// Touches the control directly, so it must run on the UI thread; from other threads, use
    /// SetProgressBarValueFromOutside.
    /// </summary>
    public void SetProgressBarValue(double val)
    {
      m_ShotPointsProgressBar.Value = val;
    }
    public void SetStatusLabel(string val)
    {

      progressStatusLabel_.Content = val;
    }
    public void SetOutputFolder(string val)
    {
      cameraOutputFolderTextbox_.Text = val;
    }
    /// <summary>
    /// Passing true disables the four shot buttons and false enables them again; the shot-point and
    /// camera-option controls are left untouched.
    /// </summary>
    public void BlockButtons(bool isBlocked)
    {
      lastShotButton_.IsEnabled = !isBlocked;
      allShotsButton_.IsEnabled = !isBlocked;
      newShotsButton_.IsEnabled = !isBlocked;
      viewShotsButton_.IsEnabled = !isBlocked;
    }
    public void SetProgressBarValueFromOutside(double value)
    {
      // Dispatcher.Invoke runs SetProgressBarValue synchronously on the thread that owns the bar
      // and blocks the caller until it finishes.
      m_ShotPointsProgressBar.Dispatcher.Invoke(new Action<double>(SetProgressBarValue), value);
    }
    public void SetStatusLabelFromOutside(string value)
    {
      // Uses the progress bar's dispatcher to update the label. Both controls are created on the
      // same thread in InitializeShotPanel, so either dispatcher reaches the label.
      m_ShotPointsProgressBar.Dispatcher.Invoke(new Action<string>(SetStatusLabel), value);
    }
    public void BlockButtonsFromOutside(bool value)
    {
      // Same pattern through the page's own dispatcher; a worker-thread caller waits here until
      // the buttons have changed.
      this.Dispatcher.Invoke(new Action<bool>(BlockButtons), value);
    }
    public bool NeedReflectX()
    {
      // .Value throws InvalidOperationException if IsChecked is null. The box is created with a
      // value and is not made three-state, so user clicks keep it true or false.
      return cameraReflectionXCheckbox_.IsChecked.Value;
    }
    public bool NeedReflectY()
    {
      return cameraReflectionYCheckbox_.IsChecked.Value;
    }
    public bool NeedExportPDF()
    {
      return cameraFormatPdfCheckbox_.IsChecked.Value;
    }
    public bool NeedExportPNG()
    {
      return cameraFormatPngCheckbox_.IsChecked.Value;
    }
    public bool NeedExportSVG()
    {
      return cameraFormatSvgCheckbox_.IsChecked.Value;
    }
    public bool NeedCreateSubstrate()
    {
      return createSubstrateCheckbox_.IsChecked.Value;
    }
    /// <summary>
    /// Returns -1 if nothing is selected; construction sets it to 0.
    /// </summary>
    public int GetShotStyle()
    {
      return shotStyle_.SelectedIndex;
    }
    /// <summary>
    /// 0 is the up view and 1 the by-normal view, in the order the items were added.
    /// </summary>
    public int GetCameraDirection()
    {
      return cameraViewCombobox_.SelectedIndex;
    }
    /// <summary>
    /// Empty until a folder is chosen or SetOutputFolder is called. The text box is read-only, so
    /// the user changes it only through the browse dialog.
    /// </summary>
    public string GetOutputFolder()
    {
      return cameraOutputFolderTextbox_.Text;
    }
    /// <summary>
    /// Passes the panel itself to the ManagePanelSettings constructor, which receives access to the
    /// getters above.
    /// </summary>
    public ZenveRix.FishEye.ManagePanelSettings GetSettings()
    {
      return new ManagePanelSettings(this);
    }
    #endregion

    #region UI INITIALIZATION

    /// <summary>
    /// Builds the whole visual tree in code. The arrow bitmaps are loaded first because every
    /// expander takes them. The sections are appended to mainPanel_ in call order, so the pane
    /// shows solar map, camera, shot points and shot from top to bottom. Content is assigned last,
    /// once the tree is complete.
    /// </summary>
    private void InitializeComponent()
    {
      mainPanel_ = new System.Windows.Controls.StackPanel();
      mainPanel_.Background = new System.Windows.Media.SolidColorBrush(Colors.WhiteSmoke);
      var scrollViewer = new ScrollViewer();
      scrollViewer.Content = mainPanel_;
      mainScroll_ = scrollViewer;

      m_ArrowUpBitmapImage = Module1.GetBitmapImage("Ico/arrow-up.png");
      m_ArrowDownBitmapImage = Module1.GetBitmapImage("Ico/arrow-down.png");

      // Initialize panels
      InitializeSolarMapPanel();
      InitializeCameraPanel();
      InitializeShotpointsPanel();
      InitializeShotPanel();

      // Set main scroll
      this.Content = mainScroll_;
    }
    /// <summary>
    /// Builds the camera section: a two-column property grid filled through
    /// Module1.AddPropertyToGrid, followed by a right-aligned browse button. Everything sits inside
    /// one expander that is appended to mainPanel_.
    /// </summary>
    void InitializeCameraPanel()
    {
      cameraExpander_ = new RevitStyleExpander(StringConstants.MANAGE_PANEL_CAMERA_EXPANDER_TITLE, m_ArrowUpBitmapImage, m_ArrowDownBitmapImage);

      cameraPanel_ = new System.Windows.Controls.StackPanel();
      cameraPanel_.FlowDirection = System.Windows.FlowDirection.LeftToRight;
      cameraPanel_.Background = new System.Windows.Media.SolidColorBrush(Colors.WhiteSmoke);

      cameraGrid_ = new System.Windows.Controls.Grid();
      cameraGrid_.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition());
      cameraGrid_.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition());

      // Both items are plain strings, so GetCameraDirection reports the SelectedIndex, not the
      // text.
      cameraViewCombobox_ = Module1.CreateComboBox();
      // Setup CBX background color
      cameraViewCombobox_.Background = System.Windows.Media.Brushes.White;
      // Add camera view types
      cameraViewCombobox_.Items.Add(StringConstants.MANAGE_PANEL_CAMERA_VIEW_UP_PROPERTY_NAME);
      cameraViewCombobox_.Items.Add(StringConstants.MANAGE_PANEL_CAMERA_VIEW_BY_NORMAL_PROPERTY_NAME);
      // Set default item index
      cameraViewCombobox_.SelectedIndex = 0;


      // PNG and SVG start checked and PDF unchecked. These are the values NeedExportPNG,
      // NeedExportSVG and NeedExportPDF return before the user changes anything.
      cameraFormatPdfCheckbox_ = new System.Windows.Controls.CheckBox();
      cameraFormatPdfCheckbox_.IsChecked = false;
      cameraFormatPdfCheckbox_.HorizontalAlignment = HorizontalAlignment.Center;
      cameraFormatPdfCheckbox_.VerticalAlignment = VerticalAlignment.Center;
      
      cameraFormatPngCheckbox_ = new System.Windows.Controls.CheckBox();
      cameraFormatPngCheckbox_.IsChecked = true;
      cameraFormatPngCheckbox_.HorizontalAlignment = HorizontalAlignment.Center;
      cameraFormatPngCheckbox_.VerticalAlignment = VerticalAlignment.Center;
      Module1.AddPropertyToGrid(cameraGrid_, StringConstants.MANAGE_PANEL_CAMERA_FORMAT_PNG_PROPERTY_NAME, cameraFormatPngCheckbox_);
     
      cameraFormatSvgCheckbox_ = new System.Windows.Controls.CheckBox();
      cameraFormatSvgCheckbox_.IsChecked = true;
      cameraFormatSvgCheckbox_.HorizontalAlignment = HorizontalAlignment.Center;
      cameraFormatSvgCheckbox_.VerticalAlignment = VerticalAlignment.Center;
      Module1.AddPropertyToGrid(cameraGrid_, StringConstants.MANAGE_PANEL_CAMERA_FORMAT_SVG_PROPERTY_NAME, cameraFormatSvgCheckbox_);

      // Starts checked, so NeedCreateSubstrate returns true by default.
      createSubstrateCheckbox_ = new System.Windows.Controls.CheckBox();
      createSubstrateCheckbox_.IsChecked = true;
      createSubstrateCheckbox_.HorizontalAlignment = HorizontalAlignment.Center;
      createSubstrateCheckbox_.VerticalAlignment = VerticalAlignment.Center;
      Module1.AddPropertyToGrid(cameraGrid_, StringConstants.MANAGE_PANEL_CAMERA_CREATE_SUBSTRATE_PROPERTY_NAME, createSubstrateCheckbox_);

      // X reflection starts off and Y reflection on, which are the defaults seen by NeedReflectX
      // and NeedReflectY.
      cameraReflectionXCheckbox_ = new System.Windows.Controls.CheckBox();
      cameraReflectionXCheckbox_.IsChecked = false;
      cameraReflectionXCheckbox_.HorizontalAlignment = HorizontalAlignment.Center;
      cameraReflectionXCheckbox_.VerticalAlignment = VerticalAlignment.Center;
      
      cameraReflectionYCheckbox_ = new System.Windows.Controls.CheckBox();
      cameraReflectionYCheckbox_.IsChecked = true;
      cameraReflectionYCheckbox_.HorizontalAlignment = HorizontalAlignment.Center;
      cameraReflectionYCheckbox_.VerticalAlignment = VerticalAlignment.Center;

      // Items are ComboBoxItem objects so each can carry its own tooltip.
      shotStyle_ = Module1.CreateComboBox();
      shotStyle_.Background = System.Windows.Media.Brushes.White;
      {
        var comboBoxItem = new System.Windows.Controls.ComboBoxItem();
        comboBoxItem.Content = StringConstants.MANAGE_PANEL_CAMERA_SHOT_STYLE_PROPERTY_VALUE_DEFAULT;
        comboBoxItem.ToolTip = StringConstants.MANAGE_PANEL_CAMERA_SHOT_STYLE_PROPERTY_VALUE_DEFAULT_TOOLTIP;
        shotStyle_.Items.Add(comboBoxItem);
      }
      {
        var comboBoxItem = new System.Windows.Controls.ComboBoxItem();
        comboBoxItem.Content = StringConstants.MANAGE_PANEL_CAMERA_SHOT_STYLE_PROPERTY_VALUE_FRAME;
        comboBoxItem.ToolTip = StringConstants.MANAGE_PANEL_CAMERA_SHOT_STYLE_PROPERTY_VALUE_FRAME_TOOLTIP;
        shotStyle_.Items.Add(comboBoxItem);
      }
      {
        var comboBoxItem = new System.Windows.Controls.ComboBoxItem();
        comboBoxItem.Content = StringConstants.MANAGE_PANEL_CAMERA_SHOT_STYLE_PROPERTY_VALUE_TRANSLUCENT;
        comboBoxItem.ToolTip = StringConstants.MANAGE_PANEL_CAMERA_SHOT_STYLE_PROPERTY_VALUE_TRANSLUCENT_TOOLTIP;
        shotStyle_.Items.Add(comboBoxItem);
      }
      // Set only once all three items exist, so GetShotStyle starts at 0, the default style.
      shotStyle_.SelectedIndex = 0;
      Module1.AddPropertyToGrid(cameraGrid_, StringConstants.MANAGE_PANEL_CAMERA_SHOT_STYLE_PROPERTY_NAME, shotStyle_);

      cameraOutputFolderTextbox_ = Module1.CreateTextBox();
      cameraOutputFolderTextbox_.IsReadOnly = true;
      cameraOutputFolderTextbox_.Background = System.Windows.Media.Brushes.White;
      Module1.AddPropertyToGrid(cameraGrid_, StringConstants.MANAGE_PANEL_CAMERA_OUTPUT_FOLDER_PROPERTY_NAME, cameraOutputFolderTextbox_);

      // Add everything to cameraPanel_
      cameraPanel_.Children.Add(cameraGrid_);

      // Added after the grid so it sits below the property rows. Fixed Height and Width keep its
      // size independent of caption length.
      cameraOutputFolderBrowseButton_ = new System.Windows.Controls.Button();
      cameraOutputFolderBrowseButton_.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
      cameraOutputFolderBrowseButton_.VerticalAlignment = System.Windows.VerticalAlignment.Center;
      cameraOutputFolderBrowseButton_.Margin = new System.Windows.Thickness(0, 5, 0, 5);
      cameraOutputFolderBrowseButton_.Height = 25;
      cameraOutputFolderBrowseButton_.Width = 100;
      cameraOutputFolderBrowseButton_.ToolTip = StringConstants.MANAGE_PANEL_CAMERA_CHOOSE_OUTPUT_FOLDER_BUTTON_TOOLTIP;
      cameraOutputFolderBrowseButton_.Content = StringConstants.MANAGE_PANEL_CAMERA_CHOOSE_OUTPUT_FOLDER_BUTTON_TITLE;
      // Opens the folder dialog that fills cameraOutputFolderTextbox_.
      cameraOutputFolderBrowseButton_.Click += new RoutedEventHandler(OnSaveFolderButton_Click);
      cameraPanel_.Children.Add(cameraOutputFolderBrowseButton_);

      // The expander owns the section panel, and the expander is then appended to the main stack.
      cameraExpander_.Children.Add(cameraPanel_);

      mainPanel_.Children.Add(cameraExpander_);
    }


    /// <summary>
    /// Builds the shot-points section: a visibility checkbox and a one-row grid of three icon
    /// buttons, each raising a different request.
    /// </summary>
    void InitializeShotpointsPanel()
    {
      shotPointsExpander_ = new RevitStyleExpander(StringConstants.MANAGE_PANEL_SHOTPOINTS_EXPANDER_TITLE, m_ArrowUpBitmapImage, m_ArrowDownBitmapImage);

      shotPointsPanel_ = new System.Windows.Controls.StackPanel();
      shotPointsPanel_.FlowDirection = System.Windows.FlowDirection.LeftToRight;
      shotPointsPanel_.Background = new System.Windows.Media.SolidColorBrush(Colors.WhiteSmoke);

      shotpointsVisabilityCheckbox_ = new CheckBox();
      shotpointsVisabilityCheckbox_.Content = StringConstants.MANAGE_PANEL_SHOTPOINTS_VISABILITY_CHECKBOX_TEXT;
      shotpointsVisabilityCheckbox_.Margin = new Thickness(5, 5, 0, 5);
      // Set to true before the Checked handler is attached, so the initial value raises no
      // request. Attaching the handler first would call MakeRequest during construction.
      shotpointsVisabilityCheckbox_.IsChecked = true;
      shotpointsVisabilityCheckbox_.Checked += OnShotpointsVisabilityCheckbox_Checked;
      shotpointsVisabilityCheckbox_.Unchecked += OnShotpointsVisabilityCheckbox_Unchecked;
      shotPointsPanel_.Children.Add(shotpointsVisabilityCheckbox_);

      // Three Auto columns and one Auto row size each cell to its button. The column indexes 0, 1
      // and 2 set below give the left-to-right order: clear, single point, many points.
      shotPointsButtonsGrid_ = new Grid();
      System.Windows.Controls.ColumnDefinition columnDef1 = new System.Windows.Controls.ColumnDefinition();
      columnDef1.Width = new GridLength(1, GridUnitType.Auto);
      System.Windows.Controls.ColumnDefinition columnDef2 = new System.Windows.Controls.ColumnDefinition();
      columnDef2.Width = new GridLength(1, GridUnitType.Auto);
      System.Windows.Controls.ColumnDefinition columnDef3 = new System.Windows.Controls.ColumnDefinition();
      columnDef3.Width = new GridLength(1, GridUnitType.Auto);
      System.Windows.Controls.RowDefinition rowDef1 = new System.Windows.Controls.RowDefinition();
      rowDef1.Height = new GridLength(1, GridUnitType.Auto);
      shotPointsButtonsGrid_.Margin = new Thickness(5, 10, 2, 10);
      shotPointsButtonsGrid_.VerticalAlignment = System.Windows.VerticalAlignment.Center;
      shotPointsButtonsGrid_.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
      shotPointsButtonsGrid_.ColumnDefinitions.Add(columnDef1);
      shotPointsButtonsGrid_.ColumnDefinitions.Add(columnDef2);
      shotPointsButtonsGrid_.ColumnDefinitions.Add(columnDef3);
      shotPointsButtonsGrid_.RowDefinitions.Add(rowDef1);

      clearShotpointsButton_ = new Button();
      clearShotpointsButton_.ToolTip = new System.Windows.Controls.ToolTip()
      {
        Content = StringConstants.MANAGE_PANEL_SHOTPOINTS_REMOVE_BUTTON_TOOLTIP
      };
      // Raises CLEAR_SHOTPOINTS. These buttons show images from Module1.GetImage instead of text,
      // so the tooltip carries their meaning.
      clearShotpointsButton_.Click += new RoutedEventHandler(OnClearButton_Click);
      clearShotpointsButton_.Content = Module1.GetImage("Ico/delete-64.png");
      Grid.SetRow(clearShotpointsButton_, 0);
      Grid.SetColumn(clearShotpointsButton_, 0);
      shotPointsButtonsGrid_.Children.Add(clearShotpointsButton_);

      selectShotpointOnFaceButton_ = new Button();
      selectShotpointOnFaceButton_.ToolTip = new System.Windows.Controls.ToolTip()
      {
        Content = StringConstants.MANAGE_PANEL_SHOTPOINTS_SET_SHOTPOINT_BUTTON_TOOLTIP
      };
      selectShotpointOnFaceButton_.Click += new RoutedEventHandler(OnFaceButton_Click);
      selectShotpointOnFaceButton_.Content = Module1.GetImage("Ico/import-32.png");
      Grid.SetRow(selectShotpointOnFaceButton_, 0);
      Grid.SetColumn(selectShotpointOnFaceButton_, 1);
      shotPointsButtonsGrid_.Children.Add(selectShotpointOnFaceButton_);

      selectManyShotpointsButton_ = new Button();
      selectManyShotpointsButton_.ToolTip = new System.Windows.Controls.ToolTip()
      {
        Content = StringConstants.MANAGE_PANEL_SHOTPOINTS_SET_MANY_SHOTPOINTS_BUTTON_TOOLTIP
      };
      selectManyShotpointsButton_.Click += new RoutedEventHandler(OnManyPointsButton_Click);
      selectManyShotpointsButton_.Content = Module1.GetImage("Ico/many-points-32.png");
      Grid.SetRow(selectManyShotpointsButton_, 0);
      Grid.SetColumn(selectManyShotpointsButton_, 2);
      shotPointsButtonsGrid_.Children.Add(selectManyShotpointsButton_);

      shotPointsPanel_.Children.Add(shotPointsButtonsGrid_);
      shotPointsExpander_.Children.Add(shotPointsPanel_);
      mainPanel_.Children.Add(shotPointsExpander_);
    }

    /// <summary>
    /// Builds the shot section: a status label, a progress bar, and a one-row grid of four Auto
    /// columns. The grid holds the last-shot, all-shots, new-shots and view-shots buttons in
    /// columns 0 to 3.
    /// </summary>
    void InitializeShotPanel()
    {
      shotExpander_ = new RevitStyleExpander(StringConstants.MANAGE_PANEL_SHOT_EXPANDER_TITLE, m_ArrowUpBitmapImage, m_ArrowDownBitmapImage);

      shotPanel_ = new System.Windows.Controls.StackPanel();
      shotPanel_.FlowDirection = System.Windows.FlowDirection.LeftToRight;
      shotPanel_.Background = new System.Windows.Media.SolidColorBrush(Colors.WhiteSmoke);

      progressStatusLabel_ = new System.Windows.Controls.Label();
      progressStatusLabel_ .Margin = new Thickness(0, 5, 0, 5);
      // Starts as just the prefix and a colon. SetStatusLabel replaces the whole content rather
      // than appending to it.
      progressStatusLabel_.Content = string.Format("{0}: ", StringConstants.MANAGE_PANEL_SHOT_STATUS_LABEL_PREFIX);
      shotPanel_.Children.Add(progressStatusLabel_);

      m_ShotPointsProgressBar = new ProgressBar();
      m_ShotPointsProgressBar.Margin = new Thickness(5, 5, 5, 5);
      m_ShotPointsProgressBar.Height = 20;
      // Range 0 to 100, so callers of SetProgressBarValue pass a percentage. WPF coerces Value
      // into this range; for example, 150 shows as 100.
      m_ShotPointsProgressBar.Minimum = 0;
      m_ShotPointsProgressBar.Maximum = 100;
      m_ShotPointsProgressBar.Value = 0;
      shotPanel_.Children.Add(m_ShotPointsProgressBar);

      shotButtonsGrid_ = new Grid();
      System.Windows.Controls.ColumnDefinition columnDef1 = new System.Windows.Controls.ColumnDefinition();
      columnDef1.Width = new GridLength(1, GridUnitType.Auto);
      System.Windows.Controls.ColumnDefinition columnDef2 = new System.Windows.Controls.ColumnDefinition();
      columnDef2.Width = new GridLength(1, GridUnitType.Auto);
      System.Windows.Controls.ColumnDefinition columnDef3 = new System.Windows.Controls.ColumnDefinition();
      columnDef3.Width = new GridLength(1, GridUnitType.Auto);
      System.Windows.Controls.ColumnDefinition columnDef4 = new System.Windows.Controls.ColumnDefinition();
      columnDef4.Width = new GridLength(1, GridUnitType.Auto);
      System.Windows.Controls.RowDefinition rowDef1 = new System.Windows.Controls.RowDefinition();
      rowDef1.Height = new GridLength(1, GridUnitType.Auto);
      shotButtonsGrid_.Margin = new Thickness(5, 10, 2, 10);
      shotButtonsGrid_.VerticalAlignment = System.Windows.VerticalAlignment.Center;
      shotButtonsGrid_.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
      shotButtonsGrid_.ColumnDefinitions.Add(columnDef1);
      shotButtonsGrid_.ColumnDefinitions.Add(columnDef2);
      shotButtonsGrid_.ColumnDefinitions.Add(columnDef3);
      shotButtonsGrid_.ColumnDefinitions.Add(columnDef4);
      shotButtonsGrid_.RowDefinitions.Add(rowDef1);

      // These four buttons are the ones BlockButtons enables and disables.
      lastShotButton_ = new Button();
      lastShotButton_.HorizontalAlignment = HorizontalAlignment.Right;
      lastShotButton_.VerticalAlignment = VerticalAlignment.Center;
      lastShotButton_.Margin = new Thickness(0, 5, 0, 5);
      lastShotButton_.ToolTip = StringConstants.MANAGE_PANEL_SHOT_LAST_SHOT_BUTTON_TITLE;
      lastShotButton_.Content = Module1.GetImage("Ico/photo-camera.png");
      // Each shot button maps to one request: this one sends SINGLE_CAMERA_SHOT, and the next
      // three send SELECT_CAMERAS, SELECT_CAMERAS2 and OPEN_IMAGEVIEW_DIALOG.
      lastShotButton_.Click += new RoutedEventHandler(OnSingleCameraShotButton_Click);
      Grid.SetRow(lastShotButton_, 0);
      Grid.SetColumn(lastShotButton_, 0);
      shotButtonsGrid_.Children.Add(lastShotButton_);

      allShotsButton_ = new Button();
      allShotsButton_.HorizontalAlignment = HorizontalAlignment.Right;
      allShotsButton_.VerticalAlignment = VerticalAlignment.Center;
      allShotsButton_.Margin = new Thickness(0, 5, 0, 5);
      allShotsButton_.ToolTip = StringConstants.MANAGE_PANEL_SHOT_ALL_SHOTS_BUTTON_TITLE;
      allShotsButton_.Content = Module1.GetImage("Ico/camera_selection-60.png");
      allShotsButton_.Click += new RoutedEventHandler(OnSelectCamerasButton_Click);
      Grid.SetRow(allShotsButton_, 0);
      Grid.SetColumn(allShotsButton_, 1);
      shotButtonsGrid_.Children.Add(allShotsButton_);

      newShotsButton_ = new Button();
      newShotsButton_.HorizontalAlignment = HorizontalAlignment.Right;
      newShotsButton_.VerticalAlignment = VerticalAlignment.Center;
      newShotsButton_.Margin = new Thickness(0, 5, 0, 5);
      newShotsButton_.ToolTip = StringConstants.MANAGE_PANEL_SHOT_NEW_SHOTS_BUTTON_TITLE;
      newShotsButton_.Content = Module1.GetImage("Ico/camera_selection_new-100.png");
      newShotsButton_.Click += new RoutedEventHandler(OnNewShotsButton_Click);
      Grid.SetRow(newShotsButton_, 0);
      Grid.SetColumn(newShotsButton_, 2);
      shotButtonsGrid_.Children.Add(newShotsButton_);


      viewShotsButton_ = new Button();
      viewShotsButton_.HorizontalAlignment = HorizontalAlignment.Right;
      viewShotsButton_.VerticalAlignment = VerticalAlignment.Center;
      viewShotsButton_.Margin = new Thickness(0, 5, 0, 5);
      viewShotsButton_.ToolTip = StringConstants.MANAGE_PANEL_SHOT_VIEW_SHOTS_BUTTON_TITLE;
      viewShotsButton_.Content = Module1.GetImage("Ico/browse-images-80.png");
      viewShotsButton_.Click += new RoutedEventHandler(OnOpenImageViewDialogButton_Click);
      Grid.SetRow(viewShotsButton_, 0);
      Grid.SetColumn(viewShotsButton_, 3);
      shotButtonsGrid_.Children.Add(viewShotsButton_);

      shotPanel_.Children.Add(shotButtonsGrid_);
      shotExpander_.Children.Add(shotPanel_);
      mainPanel_.Children.Add(shotExpander_);
    }

    /// <summary>
    /// Builds a context section with a read-only file text box and an image button.
    /// ManagePanelUtils.CreateTextboxWithButton joins the two into one grid row, and a single
    /// camera button sits below. The method appends its expander to mainPanel_ when called.
    /// </summary>
    void InitializeContextPanel()
    {
      contextExpander_ = new RevitStyleExpander(StringConstants.MANAGE_PANEL_CAMERA_SHOT_CONTEXT_EXPANDER_TITLE, m_ArrowUpBitmapImage, m_ArrowDownBitmapImage);

      contextPanel_ = new System.Windows.Controls.StackPanel();
      contextPanel_.FlowDirection = System.Windows.FlowDirection.LeftToRight;
      contextPanel_.Background = new System.Windows.Media.SolidColorBrush(Colors.WhiteSmoke);

      contextGrid_ = new System.Windows.Controls.Grid();
      contextGrid_.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition());
      contextGrid_.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition());

      contextImageFileTextbox_ = Module1.CreateTextBox();
      contextImageFileTextbox_.IsReadOnly = true;
      contextImageFileTextbox_.Background = System.Windows.Media.Brushes.White;

      contextImageFileButton_ = new System.Windows.Controls.Button();
      contextImageFileButton_.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
      contextImageFileButton_.VerticalAlignment = System.Windows.VerticalAlignment.Center;
      contextImageFileButton_.ToolTip = StringConstants.MANAGE_PANEL_CAMERA_CHOOSE_OUTPUT_FOLDER_BUTTON_TOOLTIP;
      contextImageFileButton_.Content = Module1.GetImage("Ico/photo-camera.png");
      contextImageFileButton_.Click += new RoutedEventHandler(OnSaveFolderButton_Click);

      var stackPanel = Alviria.Revit.Utils.ManagePanelUtils.CreateTextboxWithButton(contextImageFileTextbox_, contextImageFileButton_);
      Module1.AddPropertyToGrid(contextGrid_, StringConstants.MANAGE_PANEL_CAMERA_FORMAT_REFLECT_X_PROPERTY_NAME, stackPanel);

      contextPanel_.Children.Add(contextGrid_);
      contextButtonsGrid_ = new Grid();
      contextButtonsGrid_.Margin = new Thickness(5, 10, 2, 10);
      contextButtonsGrid_.VerticalAlignment = System.Windows.VerticalAlignment.Center;
      contextButtonsGrid_.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
      contextButtonsGrid_.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition());
      System.Windows.Controls.RowDefinition rowDef1 = new System.Windows.Controls.RowDefinition();
      rowDef1.Height = new GridLength(1, GridUnitType.Auto);
      contextButtonsGrid_.RowDefinitions.Add(rowDef1);

      contextSelectShotPointButton_ = new Button();
      contextSelectShotPointButton_.HorizontalAlignment = HorizontalAlignment.Right;
      contextSelectShotPointButton_.VerticalAlignment = VerticalAlignment.Center;
      contextSelectShotPointButton_.Margin = new Thickness(0, 5, 0, 5);
      contextSelectShotPointButton_.ToolTip = StringConstants.MANAGE_PANEL_SHOT_LAST_SHOT_BUTTON_TITLE;
      contextSelectShotPointButton_.Content = Module1.GetImage("Ico/photo-camera.png");
      // Shares the handler of lastShotButton_, so both raise SINGLE_CAMERA_SHOT.
      contextSelectShotPointButton_.Click += new RoutedEventHandler(OnSingleCameraShotButton_Click);
      Grid.SetRow(contextSelectShotPointButton_, 0);
      Grid.SetColumn(contextSelectShotPointButton_, 0);
      contextButtonsGrid_.Children.Add(contextSelectShotPointButton_);

      contextPanel_.Children.Add(contextButtonsGrid_);

      contextExpander_.Children.Add(contextPanel_);
      mainPanel_.Children.Add(contextExpander_);
    }
    #endregion

    #region SOLAR MAP

    /// <summary>
    /// Builds the solar-map section. Location, latitude, longitude, time type and five dates go
    /// into a two-column grid, and the location selection is set only after the coordinate text
    /// boxes exist.
    /// </summary>
    void InitializeSolarMapPanel()
    {
      solarMapExpander_ = new RevitStyleExpander(StringConstants.MANAGE_PANEL_SOLAR_MAP_EXPANDER_TITLE, m_ArrowUpBitmapImage, m_ArrowDownBitmapImage);

      solarMapPanel_ = new System.Windows.Controls.StackPanel();
      solarMapPanel_.FlowDirection = System.Windows.FlowDirection.LeftToRight;
      solarMapPanel_.Background = new System.Windows.Media.SolidColorBrush(Colors.WhiteSmoke);

      solarMapGrid_ = new System.Windows.Controls.Grid();
      solarMapGrid_.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition());
      solarMapGrid_.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition());

      // Location
      locationCombobox_ = Module1.CreateComboBox();
      locationCombobox_.Background = System.Windows.Media.Brushes.White;
      // Attached before any selection exists; adding items does not fire it, so it first fires
      // when the index is set to 0 at the end of this method.
      locationCombobox_.SelectionChanged += new SelectionChangedEventHandler(OnLocationCBX_SelectionChanged);
      locationCombobox_.Items.Add(StringConstants.MANAGE_PANEL_SOLAR_MAP_LOCATION_ITEM_FROM_PROJECT_NAME);
      locationCombobox_.Items.Add(StringConstants.MANAGE_PANEL_SOLAR_MAP_LOCATION_ITEM_CUSTOM_NAME);
      Module1.AddPropertyToGrid(solarMapGrid_, StringConstants.MANAGE_PANEL_SOLAR_MAP_LOCATION_PROPERTY_NAME, locationCombobox_);

      // Latitude
      latitudePropertyTextbox_ = Module1.CreateTextBox();
      latitudePropertyTextbox_.Background = System.Windows.Media.Brushes.White;
      // Both coordinate boxes share one filter that accepts only digits, control characters and a
      // single '.'.
      latitudePropertyTextbox_.PreviewTextInput += new TextCompositionEventHandler(PreviewTextInput);
      Module1.AddPropertyToGrid(solarMapGrid_, StringConstants.MANAGE_PANEL_SOLAR_MAP_LATITUDE_PROPERTY_NAME, latitudePropertyTextbox_);

      // Longitude
      longitudePropertyTextbox_ = Module1.CreateTextBox();
      longitudePropertyTextbox_.Background = System.Windows.Media.Brushes.White;
      longitudePropertyTextbox_.PreviewTextInput += new TextCompositionEventHandler(PreviewTextInput);
      Module1.AddPropertyToGrid(solarMapGrid_, StringConstants.MANAGE_PANEL_SOLAR_MAP_LONGITUDE_PROPERTY_NAME, longitudePropertyTextbox_);

      // Time type
      timeTypeCombobox_ = Module1.CreateComboBox();
      // Index 0 is the _TRUE item and 1 the _AVERAGE item, matching what GetTimeType returns.
      timeTypeCombobox_.Items.Add(StringConstants.MANAGE_PANEL_SOLAR_MAP_TIME_TYPE_VALUE_TRUE);
      timeTypeCombobox_.Items.Add(StringConstants.MANAGE_PANEL_SOLAR_MAP_TIME_TYPE_VALUE_AVERAGE);
      timeTypeCombobox_.SelectedIndex = 0;
      timeTypeCombobox_.Background = System.Windows.Media.Brushes.White;
      Module1.AddPropertyToGrid(solarMapGrid_, StringConstants.MANAGE_PANEL_SOLAR_MAP_TIME_TYPE_PROPERTY_NAME, timeTypeCombobox_);

      // Sun path dates
      dataPicker1_ = new DatePicker();
      // Defaults are fixed days in the current year: 21 June, 21 March, 22 April, 22 October and
      // 22 December for pickers one to five.
      dataPicker1_.SelectedDate = new DateTime(DateTime.Now.Year, 6, 21);
      // The ru-RU language makes the picker display dates in that culture's format. SelectedDate
      // stays a plain DateTime either way.
      dataPicker1_.Language = System.Windows.Markup.XmlLanguage.GetLanguage("ru-RU");
      Module1.AddPropertyToGrid(solarMapGrid_, StringConstants.MANAGE_PANEL_SOLAR_MAP_PATH1_LABEL, dataPicker1_);

      dataPicker2_ = new DatePicker();
      dataPicker2_.SelectedDate = new DateTime(DateTime.Now.Year, 3, 21);
      dataPicker2_.Language = System.Windows.Markup.XmlLanguage.GetLanguage("ru-RU");
      Module1.AddPropertyToGrid(solarMapGrid_, StringConstants.MANAGE_PANEL_SOLAR_MAP_PATH2_LABEL, dataPicker2_);

      dataPicker3_ = new DatePicker();
      dataPicker3_.SelectedDate = new DateTime(DateTime.Now.Year, 4, 22);
      dataPicker3_.Language = System.Windows.Markup.XmlLanguage.GetLanguage("ru-RU");
      Module1.AddPropertyToGrid(solarMapGrid_, StringConstants.MANAGE_PANEL_SOLAR_MAP_PATH3_LABEL, dataPicker3_);

      dataPicker4_ = new DatePicker();
      dataPicker4_.SelectedDate = new DateTime(DateTime.Now.Year, 10, 22);
      dataPicker4_.Language = System.Windows.Markup.XmlLanguage.GetLanguage("ru-RU");
      Module1.AddPropertyToGrid(solarMapGrid_, StringConstants.MANAGE_PANEL_SOLAR_MAP_PATH4_LABEL, dataPicker4_);

      dataPicker5_ = new DatePicker();
      dataPicker5_.SelectedDate = new DateTime(DateTime.Now.Year, 12, 22);
      dataPicker5_.Language = System.Windows.Markup.XmlLanguage.GetLanguage("ru-RU");
      Module1.AddPropertyToGrid(solarMapGrid_, StringConstants.MANAGE_PANEL_SOLAR_MAP_PATH5_LABEL, dataPicker5_);

      // Set last because it raises SelectionChanged, and Location() then uses both coordinate
      // boxes; setting it earlier would reach null fields. With index 0, it also disables the
      // boxes and raises SET_FROM_PROJECTION_COORDINATES during construction.
      locationCombobox_.SelectedIndex = 0;

      solarMapPanel_.Children.Add(solarMapGrid_);
      solarMapExpander_.Children.Add(solarMapPanel_);
      mainPanel_.Children.Add(solarMapExpander_);
    }
    /// <summary>
    /// Returns the selected date boxed as a DateTime, or null when the picker is cleared. Callers
    /// of the GetPathNDateTime methods must check for null before unboxing.
    /// </summary>
    private System.ValueType GetDatePickerDateTime(DatePicker dataPicker)
    {
      if (dataPicker.SelectedDate != null)
        return dataPicker.SelectedDate.Value;
      else
        return null;
    }
    public void SetLatitude(double latitude)
    {
      // Formats with en-US so the decimal separator is '.', which is what the input filter accepts
      // and GetLatitude parses. For example, 55.75 becomes "55.75" even under a culture that would
      // write "55,75".
      latitudePropertyTextbox_.Text = string.Format(CultureInfo.CreateSpecificCulture("en-US"), "{0}", latitude);
    }
    public void SetLongitude(double longitude)
    {
     longitudePropertyTextbox_.Text = string.Format(CultureInfo.CreateSpecificCulture("en-US"),"{0}", longitude);
    }
    /// <summary>
    /// 0 means project location and 1 custom, by item order; -1 occurs only if nothing is selected.
    /// </summary>
    public int GetLocationType()
    {
      return locationCombobox_.SelectedIndex;
    }
    public int GetTimeType()
    {
      return timeTypeCombobox_.SelectedIndex;
    }
    /// <summary>
    /// Parses with the same en-US culture the setter uses. NumberStyles.Float accepts surrounding
    /// whitespace, a leading sign and an exponent. Empty or non-numeric text makes double.Parse
    /// throw FormatException, so read it only when the box holds a number.
    /// </summary>
    public double GetLatitude()
    {
      CultureInfo culInfo = CultureInfo.CreateSpecificCulture("en-US");
      return double.Parse(latitudePropertyTextbox_.Text, NumberStyles.Float, culInfo);
    }
    public double GetLongitude()
    {
      CultureInfo culInfo = CultureInfo.CreateSpecificCulture("en-US");
      return double.Parse(longitudePropertyTextbox_.Text, NumberStyles.Float, culInfo);
    }
    /// <summary>
    /// One wrapper per picker, each returning GetDatePickerDateTime's boxed date or null.
    /// </summary>
    public System.ValueType GetPath1DateTime()
    {
      return GetDatePickerDateTime(dataPicker1_);
    }
    public System.ValueType GetPath2DateTime()
    {
      return GetDatePickerDateTime(dataPicker2_);
    }
    public System.ValueType GetPath3DateTime()
    {
      return GetDatePickerDateTime(dataPicker3_);
    }
    public System.ValueType GetPath4DateTime()
    {
      return GetDatePickerDateTime(dataPicker4_);
    }
    public System.ValueType GetPath5DateTime()
    {
      return GetDatePickerDateTime(dataPicker5_);
    }
    /// <summary>
    /// Keeps the coordinate boxes in step with the location choice. Index 0 locks them and, through
    /// a request, asks Revit to fill them from the project. Any other index, including -1, unlocks
    /// them for typing.
    /// </summary>
    void Location()
    {
      if (locationCombobox_.SelectedIndex == 0)
      {
        latitudePropertyTextbox_.IsEnabled = false;
        longitudePropertyTextbox_.IsEnabled = false;
        MakeRequest(ZenveRix.FishEye.RequestId.SET_FROM_PROJECTION_COORDINATES);
      }
      else
      {
        latitudePropertyTextbox_.IsEnabled = true;
        longitudePropertyTextbox_.IsEnabled = true;
      }
    }
    private void OnLocationCBX_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
      Location();
    }
    /// <summary>
    /// Filters each typed chunk before it reaches the text box, judging it by its first character;
    /// setting Handled drops the input. Traced: "7" passes; "a" is dropped; "." into "12" passes,
    /// giving "12."; "." into "12.5" is dropped because a dot already appears anywhere in the text;
    /// "." into an empty box is dropped, so a value cannot start with a dot.
    /// </summary>
    private void PreviewTextInput(object sender, TextCompositionEventArgs e)
    {
      //Blocking inputting in textbox any text values except decimal numbers
      if (!char.IsControl(e.Text[0]) && !char.IsDigit(e.Text[0]))
      {
        // A dot skips this block and is judged instead by the two checks that follow.
        if (e.Text != ".")
          e.Handled = true;
      }

      //Fix with second dot else handled is true
      if (e.Text == "." && ((System.Windows.Controls.TextBox)sender).Text.IndexOf('.') > -1)
        e.Handled = true;

      //Fix with dot if first typed text
      if (e.Text == "." && ((System.Windows.Controls.TextBox)sender).Text.Length == 0)
        e.Handled = true;
    }
    #endregion

    #region SHOT POINTS

    /// <summary>
    /// IsChecked is a nullable bool, and a null (indeterminate) state counts as not visible.
    /// </summary>
    public bool IsShotpointsVisible()
    {

      if (shotpointsVisabilityCheckbox_.IsChecked != null)
      {
        return (bool)shotpointsVisabilityCheckbox_.IsChecked;
      }

      return false;
    }

    /// <summary>
    /// Fires on every change to checked after construction, whether from the user or from code, so
    /// each toggle queues one request.
    /// </summary>
    private void OnShotpointsVisabilityCheckbox_Checked(object sender, System.Windows.RoutedEventArgs e)
    {
      MakeRequest(ZenveRix.FishEye.RequestId.SET_SHOTPOINTS_VISABLE);
    }

    private void OnShotpointsVisabilityCheckbox_Unchecked(object sender, System.Windows.RoutedEventArgs e)
    {
      MakeRequest(ZenveRix.FishEye.RequestId.SET_SHOTPOINTS_INVISABLE);
    }



    private void OnAnyCBX_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
      Localize();
    }

    /// <summary>
    /// Each shot-point button sends one fixed request and nothing more here; any further work
    /// belongs to the handler when Revit runs it.
    /// </summary>
    private void OnClearButton_Click(object sender, System.Windows.RoutedEventArgs e)
    {
      MakeRequest(ZenveRix.FishEye.RequestId.CLEAR_SHOTPOINTS);
    }

    private void OnFaceButton_Click(object sender, System.Windows.RoutedEventArgs e)
    {
      MakeRequest(ZenveRix.FishEye.RequestId.SET_SHOTPOINT);
    }

    private void OnManyPointsButton_Click(object sender, System.Windows.RoutedEventArgs e)
    {
      MakeRequest(ZenveRix.FishEye.RequestId.SET_MANY_SHOTPOINTS);
    }

    private void OnSingleCameraShotButton_Click(object sender, System.Windows.RoutedEventArgs e)
    {
      MakeRequest(ZenveRix.FishEye.RequestId.SINGLE_CAMERA_SHOT);
    }

    private void OnSelectCamerasButton_Click(object sender, System.Windows.RoutedEventArgs e)
    {
      MakeRequest(ZenveRix.FishEye.RequestId.SELECT_CAMERAS);
    }

    /// <summary>
    /// The new-shots button sends SELECT_CAMERAS2, which is distinct from the SELECT_CAMERAS sent
    /// by the all-shots button.
    /// </summary>
    private void OnNewShotsButton_Click(object sender, System.Windows.RoutedEventArgs e)
    {
      MakeRequest(ZenveRix.FishEye.RequestId.SELECT_CAMERAS2);
    }

    private void OnOpenImageViewDialogButton_Click(object sender, System.Windows.RoutedEventArgs e)
    {
      MakeRequest(ZenveRix.FishEye.RequestId.OPEN_IMAGEVIEW_DIALOG);
    }

    /// <summary>
    /// Uses a WinForms FolderBrowserDialog, opened at the current output folder. Only OK updates
    /// the text box; Cancel or closing leaves the old value. Dispose runs after either outcome.
    /// </summary>
    private void OnSaveFolderButton_Click(object sender, System.Windows.RoutedEventArgs e)
    {
      System.Windows.Forms.FolderBrowserDialog fdb = new System.Windows.Forms.FolderBrowserDialog();
      fdb.SelectedPath = cameraOutputFolderTextbox_.Text;
      if (fdb.ShowDialog() == System.Windows.Forms.DialogResult.OK)
      {
        cameraOutputFolderTextbox_.Text = fdb.SelectedPath;
      }
      fdb.Dispose();
    }
    #endregion
  }
}
