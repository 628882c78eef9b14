using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Alviria.Revit.SphericalShotsAPI;

namespace ZenveRix.FishEye.SunPath {
  /// <summary>
  /// Lists the view's shot points with a check box each and an editable context file. OK keeps the
  /// edited context paths; Yes keeps them and also renders the checked shot points.
  /// </summary>
  class CameraSelectionDialog : Form {
    readonly DataGridView grid_ = new DataGridView();
    readonly DataGridViewCheckBoxColumn checkColumn_ = new DataGridViewCheckBoxColumn();
    readonly DataGridViewTextBoxColumn contextColumn_ = new DataGridViewTextBoxColumn();
    readonly DataGridViewButtonColumn browseColumn_ = new DataGridViewButtonColumn();
    public CameraSelectionDialog(List<Shotpoint> shotpoints, string outputFolder) {
      Text = StringConstants.APPLICATION_NAME;
      ClientSize = new Size(900, 400);
      StartPosition = FormStartPosition.CenterScreen;
      grid_.Dock = DockStyle.Fill;
      grid_.AllowUserToAddRows = false;
      grid_.AllowUserToDeleteRows = false;
      grid_.RowHeadersVisible = false;
      grid_.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
      checkColumn_.ValueType = typeof(bool);
      checkColumn_.FillWeight = 15;
      contextColumn_.HeaderText = StringConstants.MANAGE_PANEL_CAMERA_SHOT_CONTEXT_EXPANDER_TITLE;
      browseColumn_.Text = "...";
      browseColumn_.UseColumnTextForButtonValue = true;
      browseColumn_.FillWeight = 15;
      grid_.Columns.AddRange(checkColumn_, TextColumn("Name"), TextColumn("Position"), TextColumn("Comment"),
        contextColumn_, browseColumn_);
      // Cameras already shot into the folder are left unchecked, so only new ones are rendered.
      HashSet<string> shot = ReadShotCameras(outputFolder);
      foreach (Shotpoint shotpoint in shotpoints) {
        int index = grid_.Rows.Add(!shot.Contains(shotpoint.ToJsonString()), shotpoint.Options.Name,
          shotpoint.ToString(), shotpoint.Options.Comment, shotpoint.Options.Context);
        grid_.Rows[index].Tag = shotpoint;
      }
      grid_.CellContentClick += OnCellContentClick;
      var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
      var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, AutoSize = true };
      var shoot = new Button { Text = "Save and shoot", DialogResult = DialogResult.Yes, AutoSize = true };
      var save = new Button { Text = "Save", DialogResult = DialogResult.OK, AutoSize = true };
      buttons.Controls.AddRange(new Control[] { cancel, shoot, save });
      Controls.Add(grid_);
      Controls.Add(buttons);
      AcceptButton = save;
      CancelButton = cancel;
      // A cell still being edited when a button closes the dialog is committed, so its value counts.
      FormClosing += (sender, e) => grid_.EndEdit();
    }
    static DataGridViewTextBoxColumn TextColumn(string header) {
      return new DataGridViewTextBoxColumn { HeaderText = header, ReadOnly = true };
    }
    /// <summary>
    /// The texts of the .json files that ShotCreator writes beside each shot; none without a folder.
    /// </summary>
    static HashSet<string> ReadShotCameras(string folder) {
      var texts = new HashSet<string>();
      if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder)) {
        return texts;
      }
      foreach (string file in Directory.GetFiles(folder, "*.json")) {
        texts.Add(File.ReadAllText(file));
      }
      return texts;
    }
    void OnCellContentClick(object sender, DataGridViewCellEventArgs e) {
      if (e.RowIndex < 0 || e.ColumnIndex != browseColumn_.Index) {
        return;
      }
      DataGridViewCell cell = grid_.Rows[e.RowIndex].Cells[contextColumn_.Index];
      using (var ofd = new OpenFileDialog()) {
        if (ofd.ShowDialog(this) == DialogResult.OK) {
          grid_.EndEdit();
          cell.Value = ofd.FileName;
        }
      }
    }
    IEnumerable<DataGridViewRow> Rows() {
      return grid_.Rows.Cast<DataGridViewRow>().Where(row => row.Tag is Shotpoint);
    }
    /// <summary>
    /// Shot points whose context cell differs from Options.Context, with Options.Context set to the
    /// cell's path; an empty cell and an empty or null context count as the same.
    /// </summary>
    public List<Shotpoint> GetCamerasContextChanged() {
      var changed = new List<Shotpoint>();
      foreach (DataGridViewRow row in Rows()) {
        var shotpoint = (Shotpoint)row.Tag;
        string path = row.Cells[contextColumn_.Index].Value as string ?? string.Empty;
        if (path != (shotpoint.Options.Context ?? string.Empty)) {
          shotpoint.Options.Context = path;
          changed.Add(shotpoint);
        }
      }
      return changed;
    }
    public List<Shotpoint> GetCameras() {
      return Rows().Where(row => true.Equals(row.Cells[checkColumn_.Index].Value)).Select(row => (Shotpoint)row.Tag).ToList();
    }
  }
}
