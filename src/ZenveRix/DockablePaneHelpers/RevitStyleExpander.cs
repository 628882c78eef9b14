/*
 * A collapsible WPF section. The constructor makes a header row as the panel's first child, with
 * the bold title and an arrow docked right. Each left-button release on the header flips
 * isExpanded_, swaps the arrow between the two supplied images, and shows or collapses every other
 * child. Sections start expanded, with the up arrow.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace ZenveRix.DockablePaneHelpers
{
  /// <summary>
  /// A panel headed by its title and an arrow; clicking the header shows or hides what is added to
  /// Children after it.
  /// </summary>
  class RevitStyleExpander : StackPanel
  {
    DockPanel header_ = null;
    Image arrow_ = null;
    BitmapImage arrowUp_ = null;
    BitmapImage arrowDown_ = null;
    bool isExpanded_ = true;

    public RevitStyleExpander(string title, BitmapImage arrowUp, BitmapImage arrowDown)
    {
      arrowUp_ = arrowUp;
      arrowDown_ = arrowDown;

      header_ = new DockPanel();
      header_.Margin = new Thickness(2, 5, 2, 5);
      header_.Cursor = Cursors.Hand;
      arrow_ = new Image();
      arrow_.Width = 12;
      arrow_.Height = 12;
      arrow_.Source = arrowUp_;
      // The arrow goes in first and docks right, so the title, as the DockPanel's last child,
      // fills the rest of the row.
      DockPanel.SetDock(arrow_, Dock.Right);
      header_.Children.Add(arrow_);
      var titleBlock = new TextBlock();
      titleBlock.Text = title;
      titleBlock.FontWeight = FontWeights.Bold;
      header_.Children.Add(titleBlock);
      header_.MouseLeftButtonUp += OnHeader_Click;
      Children.Add(header_);
    }

    private void OnHeader_Click(object sender, MouseButtonEventArgs e)
    {
      isExpanded_ = !isExpanded_;
      arrow_.Source = isExpanded_ ? arrowUp_ : arrowDown_;
      // Children added while collapsed stay visible until the next click, because only this
      // handler sets their visibility.
      foreach (UIElement child in Children)
      {
        if (child != header_)
          child.Visibility = isExpanded_ ? Visibility.Visible : Visibility.Collapsed;
      }
    }
  }
}
