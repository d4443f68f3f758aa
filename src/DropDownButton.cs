/*
 * Makes a button open its own ContextMenu directly below itself when clicked, so the menu behaves
 * as a drop-down.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Cyriza.WinApp.GrowthCurve
{
    public class DropDownButton : Button
    {
        protected override void OnClick()
        {
            base.OnClick();
            // Skipped when no menu is set or the menu is already showing.
            if (ContextMenu != null && !ContextMenu.IsVisible)
            {
                ContextMenu.PlacementTarget = this;
                ContextMenu.Placement = PlacementMode.Bottom;
                ContextMenu.IsOpen = true;
            }
        }
    }
}
