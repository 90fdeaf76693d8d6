using System.Windows;
using System.Windows.Media;
using Core.Modelo;

namespace Holders
{
    /// <summary>
    /// The editor's modes.
    /// </summary>
    public enum EditorMode
    {
        Selection,
        Fill,
        GroupFill,
        Alignment
    }

    public static class ModeHelper
    {
        /// <summary>
        /// Only the selection mode lets a click select an item.
        /// </summary>
        public static bool IsSelectable(EditorMode mode)
        {
            return mode == EditorMode.Selection;
        }
    }

    public static class MappingRules
    {
        /// <summary>
        /// Binds control to the item's mapping. A discrete action (one that fires on one value) is
        /// bound only when its control is pressed, so letting go of a button (value 0) binds
        /// nothing; a continuous action is bound by any move.
        /// </summary>
        public static bool TryAssign(ValueControlBase source, ControlItem item, Control control, int valor)
        {
            Mapeado mapeado = item.Mapeado;
            if (mapeado == null || control == null || (mapeado.Accion.HasCC() && valor == 0))
                return false;
            mapeado.Control = control;
            return true;
        }
    }

    public static class ControlFeedback
    {
        public static void Show(ControlItem item, int valor)
        {
            item.Valor = valor;
        }
    }

    public static class VisualTreeExtensions
    {
        /// <summary>
        /// The nearest ancestor of type T, through the visual tree, or the logical one where an
        /// element has no visual parent yet; null when there is none.
        /// </summary>
        public static T FindAncestor<T>(this DependencyObject child) where T : DependencyObject
        {
            DependencyObject parent = child;
            do
            {
                DependencyObject visual = parent is Visual ? VisualTreeHelper.GetParent(parent) : null;
                parent = visual ?? LogicalTreeHelper.GetParent(parent);
            }
            while (parent != null && !(parent is T));
            return (T)parent;
        }
    }
}
