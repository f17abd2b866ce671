/*
 * Puts one view, GridContent, into the grid and blocks touches on it by setting its
 * InputTransparent from BlockContent. Setting GridContent swaps the previous view for the new one
 * and reapplies the flag. Changing BlockContent reapplies the flag to whatever view is current.
 */
namespace PeltaVex.Controls
{
    /// <summary>
    /// A grid whose content (GridContent) is blocked, made untouchable, while BlockContent is true,
    /// e.g. a section that is read-only in a details mode.
    /// </summary>
    public class BlockableGrid : Grid
    {
        public static readonly BindableProperty GridContentProperty = BindableProperty.Create(
            nameof(GridContent), typeof(View), typeof(BlockableGrid), propertyChanged: (b, o, n) => ((BlockableGrid)b).Replace((View)o, (View)n));

        public static readonly BindableProperty BlockContentProperty = BindableProperty.Create(
            nameof(BlockContent), typeof(bool), typeof(BlockableGrid), propertyChanged: (b, _, _) => ((BlockableGrid)b).Block());

        public View GridContent
        {
            get => (View)GetValue(GridContentProperty);
            set => SetValue(GridContentProperty, value);
        }

        public bool BlockContent
        {
            get => (bool)GetValue(BlockContentProperty);
            set => SetValue(BlockContentProperty, value);
        }

        private void Replace(View oldView, View newView)
        {
            if (oldView != null)
            {
                // Only the previous GridContent is removed; children added to the grid directly
                // stay.
                Remove(oldView);
            }

            if (newView != null)
            {
                Add(newView);
                // Without this, a view set while BlockContent is already true would stay touchable
                // until the flag changed again.
                Block();
            }
        }

        private void Block()
        {
            if (GridContent != null)
            {
                GridContent.InputTransparent = BlockContent;
            }
        }
    }
}
