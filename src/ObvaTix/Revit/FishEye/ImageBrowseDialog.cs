/*
 * A window that lists the picture files of one folder and shows whichever is selected. The
 * constructor filters files by extension, case-insensitively, sorts their names and selects the
 * first. That raises SelectedIndexChanged, so the first picture shows at once. ShowSelected
 * disposes the previous image before loading the next, and closing disposes the last.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace ObvaTix.Revit.FishEye
{
  /// <summary>
  /// Lists the pictures of a folder by file name and shows the selected one, read into memory so
  /// that the file isn't locked.
  /// </summary>
  class ImageBrowseDialog : Form
  {
    static readonly string[] extensions_ = { ".jpg", ".jpeg", ".png", ".bmp" };
    readonly string folderPath_;
    readonly ListBox list_ = new ListBox { Dock = DockStyle.Left, Width = 220, IntegralHeight = false };
    readonly PictureBox picture_ = new PictureBox { Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.Zoom };

    public ImageBrowseDialog(string folderPath)
    {
      folderPath_ = folderPath;
      Text = ZenveRix.StringConstants.APPLICATION_NAME;
      ClientSize = new Size(900, 600);
      StartPosition = FormStartPosition.CenterScreen;
      // The picture is added before the list, so docking places the left-docked list first and the
      // picture fills the remaining space.
      Controls.Add(picture_);
      Controls.Add(list_);
      // Only file names are listed; ShowSelected joins the folder back on.
      var files = Directory.GetFiles(folderPath)
        .Where(f => extensions_.Contains(Path.GetExtension(f).ToLowerInvariant()))
        .Select(Path.GetFileName)
        .OrderBy(f => f, StringComparer.OrdinalIgnoreCase);
      list_.Items.AddRange(files.ToArray<object>());
      list_.SelectedIndexChanged += (sender, e) => ShowSelected();
      FormClosed += (sender, e) => picture_.Image?.Dispose();
      // An empty folder leaves nothing selected and the picture blank.
      if (list_.Items.Count > 0)
      {
        list_.SelectedIndex = 0;
      }
    }

    void ShowSelected()
    {
      Image old = picture_.Image;
      picture_.Image = null;
      old?.Dispose();
      if (list_.SelectedItem != null)
      {
        byte[] bytes = File.ReadAllBytes(Path.Combine(folderPath_, (string)list_.SelectedItem));
        // Loading from a copy of the bytes leaves the file unlocked. The stream stays open for the
        // image's lifetime, as Image.FromStream needs.
        picture_.Image = Image.FromStream(new MemoryStream(bytes));
      }
    }
  }
}
