using System.Windows.Controls;

namespace Alviria.Revit.Utils
{
    internal class ManagePanelUtils
    {
        /// <summary>
        /// One element for a property row: the button on the right, the text box filling the rest.
        /// </summary>
        public static DockPanel CreateTextboxWithButton(TextBox textBox, Button button)
        {
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(button, Dock.Right);
            panel.Children.Add(button);
            panel.Children.Add(textBox);
            return panel;
        }
    }
}
