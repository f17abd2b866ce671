namespace PeltaVex.Controls
{
    /// <summary>
    /// A grid whose content (GridContent) can be covered by a second view (BlockContent), e.g. an
    /// overlay that makes a read-only section untouchable.
    /// </summary>
    public class BlockableGrid : Grid
    {
        public static readonly BindableProperty GridContentProperty = BindableProperty.Create(
            nameof(GridContent), typeof(View), typeof(BlockableGrid), propertyChanged: (b, o, n) => ((BlockableGrid)b).Replace((View)o, (View)n));

        public static readonly BindableProperty BlockContentProperty = BindableProperty.Create(
            nameof(BlockContent), typeof(View), typeof(BlockableGrid), propertyChanged: (b, o, n) => ((BlockableGrid)b).Replace((View)o, (View)n));

        public View GridContent
        {
            get => (View)GetValue(GridContentProperty);
            set => SetValue(GridContentProperty, value);
        }

        public View BlockContent
        {
            get => (View)GetValue(BlockContentProperty);
            set => SetValue(BlockContentProperty, value);
        }

        /// <summary>
        /// The content comes first and the block last, so the block lies on top.
        /// </summary>
        private void Replace(View oldView, View newView)
        {
            if (oldView != null)
            {
                Remove(oldView);
            }

            if (newView == null)
            {
                return;
            }

            if (newView == GridContent)
            {
                Insert(0, newView);
            }
            else
            {
                Add(newView);
            }
        }
    }
}
