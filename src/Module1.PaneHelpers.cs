using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

/// <summary>
/// The pane's helpers of the assembly's global module.
/// </summary>
internal partial class Module1
{
  /// <summary>
  /// Loads a picture that ships beside the assembly, such as "Ico/arrow-up.png".
  /// </summary>
  public static BitmapImage GetBitmapImage(string path)
  {
    string folder = Path.GetDirectoryName(typeof(Module1).Assembly.Location);
    return new BitmapImage(new Uri(Path.Combine(folder, path)));
  }

  public static Image GetImage(string path)
  {
    Image image = new Image();
    image.Source = GetBitmapImage(path);
    image.Width = 32;
    image.Height = 32;
    return image;
  }

  public static ComboBox CreateComboBox()
  {
    ComboBox comboBox = new ComboBox();
    comboBox.Margin = new Thickness(2);
    return comboBox;
  }

  public static TextBox CreateTextBox()
  {
    TextBox textBox = new TextBox();
    textBox.Margin = new Thickness(2);
    return textBox;
  }

  /// <summary>
  /// Adds a row to the grid: the name in the first column, the element in the second.
  /// </summary>
  public static void AddPropertyToGrid(Grid grid, string name, UIElement element)
  {
    RowDefinition row = new RowDefinition();
    row.Height = new GridLength(1, GridUnitType.Auto);
    grid.RowDefinitions.Add(row);
    int index = grid.RowDefinitions.Count - 1;

    Label label = new Label();
    label.Content = name;
    Grid.SetRow(label, index);
    Grid.SetColumn(label, 0);
    grid.Children.Add(label);

    Grid.SetRow(element, index);
    Grid.SetColumn(element, 1);
    grid.Children.Add(element);
  }
}
