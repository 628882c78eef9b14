using System.Windows.Forms;

namespace ObvaTix.Revit.FishEye
{
  class ImageBrowseDialog : Form
  {
    public ImageBrowseDialog(string folderPath) { throw new System.NotImplementedException(); }
  }
}
