using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using System.Windows.Media;

namespace Holders
{
    /// <summary>
    /// Fits the ribbon to a plain window and keeps its application menu's label in view.
    /// </summary>
    public static class RibbonHelper
    {
        /// <summary>
        /// Outside a RibbonWindow the ribbon's title row stays empty, so it is collapsed.
        /// </summary>
        public static void Initialize(Ribbon ribbon, RibbonApplicationMenu menu)
        {
            Grid root = VisualTreeHelper.GetChildrenCount(ribbon) > 0 ? VisualTreeHelper.GetChild(ribbon, 0) as Grid : null;
            if (root != null && root.RowDefinitions.Count > 0)
            {
                root.RowDefinitions[0].Height = new GridLength(0);
            }
            Refresh(menu);
        }

        /// <summary>
        /// The menu's button shows only an image, so its label is given as its tooltip.
        /// </summary>
        public static void Refresh(RibbonApplicationMenu menu)
        {
            menu.ToolTipTitle = menu.Label;
        }
    }
}
