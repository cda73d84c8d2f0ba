/*
 * Lays out an ItemsControl's items as a grid of equal-size tiles, creating containers only for the
 * rows in view, and scrolls vertically through IScrollInfo using a render transform. Each measure
 * pass records the available size as the viewport, picks a tile size from SizingBehaviors and
 * recomputes the extent. It then works out the visible index range, generates and measures
 * containers for that range, and removes the rest. Arrange repeats the sizing steps and places
 * each realized child by its item index. Offset changes and ScrollChanged events from an optional
 * ParentScrollViewer both invalidate measure. The viewport, extent, offset and
 * ChildWidth/ChildHeight are shared by all these steps, so the child size must be computed before
 * the extent, range and arrange code reads it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Linq;

using System;
using Dratavo.Logging;
namespace Dratavo.Wpf.Controls
{
    public class VirtualizingTilePanel : VirtualizingPanel, IScrollInfo
    {
        /// <summary>
        /// The ScrollViewer that uses this panel as its IScrollInfo, assigned through ScrollOwner.
        /// It is told through InvalidateScrollInfo whenever the viewport, extent or offset changes.
        /// </summary>
        private ScrollViewer _owner;
        private bool _canHScroll = false;
        private bool _canVScroll = false;
        /// <summary>
        /// _extent is the full scrollable size, columns times ChildWidth by rows times ChildHeight.
        /// _viewport is the last size passed to measure or arrange, and VerifyScrollData replaces
        /// its infinite dimensions.
        /// </summary>
        private Size _extent = new Size(0, 0);
        private Size _viewport = new Size(0, 0);
        private Point _offset;
        /// <summary>
        /// Scrolling shifts the whole panel by -VerticalOffset through this transform. Children are
        /// arranged at fixed grid positions that do not depend on the offset.
        /// </summary>
        private TranslateTransform _trans = new TranslateTransform();

        public VirtualizingTilePanel()
        {
            RenderTransform = _trans;
            // Unloading detaches the ParentScrollViewer handler so a panel out of the tree stops
            // re-measuring, and Loaded attaches it again.
            Unloaded += VirtualizingTilePanel_Unloaded;
            Loaded += VirtualizingTilePanel_Loaded;
        }

        private void VirtualizingTilePanel_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (ParentScrollViewer != null)
            {
                RegisterScrollEventHandlers(ParentScrollViewer);
            }
        }

        private void VirtualizingTilePanel_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                if (ParentScrollViewer != null)
                {
                    UnregisterScrollEventHandlers(ParentScrollViewer);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// An optional outer ScrollViewer. When it is set, GetVisibleRange uses its offset and
        /// viewport height instead of the panel's own, and its ScrollChanged triggers a re-measure.
        /// </summary>
        public static readonly DependencyProperty ParentScrollViewerProperty = DependencyProperty.Register("ParentScrollViewer", typeof(ScrollViewer), typeof(VirtualizingTilePanel), new PropertyMetadata(null, ParentScrollViewerChanged));

        public ScrollViewer ParentScrollViewer
        {
            get { return (ScrollViewer)GetValue(ParentScrollViewerProperty); }
            set { SetValue(ParentScrollViewerProperty, value); }
        }

        /// <summary>
        /// Moves the ScrollChanged subscription from the old viewer to the new one. Exceptions are
        /// logged, not rethrown.
        /// </summary>
        static void ParentScrollViewerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                VirtualizingTilePanel panel = d as VirtualizingTilePanel;
                if (panel == null) return;
                ScrollViewer oldScrollViewer = e.OldValue as ScrollViewer;
                if (oldScrollViewer != null)
                {
                    panel.UnregisterScrollEventHandlers(oldScrollViewer);
                }

                ScrollViewer newScrollViewer = e.NewValue as ScrollViewer;
                if (newScrollViewer != null)
                {
                    panel.RegisterScrollEventHandlers(newScrollViewer);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        void RegisterScrollEventHandlers(ScrollViewer scrollViewer)
        {
            // Removing before adding keeps a single subscription per viewer, even though both
            // Loaded and the property-change callback register it.
            scrollViewer.ScrollChanged -= ParentScrollViewer_ScrollChanged;
            scrollViewer.ScrollChanged += ParentScrollViewer_ScrollChanged;
        }


        void UnregisterScrollEventHandlers(ScrollViewer scrollViewer)
        {
            scrollViewer.ScrollChanged -= ParentScrollViewer_ScrollChanged;
        }

        void ParentScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            try
            {
                // A scroll in the parent changes which rows are visible, so measure has to run
                // again to realize them.
                InvalidateMeasure();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Candidate tile-size rules. A null value is treated as an empty collection, which makes
        /// CalculateChildSize fall back to 1x1 tiles.
        /// </summary>
        public static readonly DependencyProperty SizingBehaviorsProperty = DependencyProperty.Register(
            "SizingBehaviors", typeof(BehaviorCollection),
            typeof(VirtualizingTilePanel), new PropertyMetadata(null));

        public BehaviorCollection SizingBehaviors
        {
            get { return (BehaviorCollection)GetValue(SizingBehaviorsProperty); }
            set { SetValue(SizingBehaviorsProperty, value); }
        }

        /// <summary>
        /// While this is true, ArrangeOverride positions nothing. Setting it back to false calls
        /// InvalidateArrange so the held-back arrange runs.
        /// </summary>
        public static readonly DependencyProperty DeferLayoutProperty = DependencyProperty.Register(
            "DeferLayout", typeof(bool),
            typeof(VirtualizingTilePanel), new PropertyMetadata(false, OnDeferLayoutChanged));

        public bool DeferLayout
        {
            get { return (bool)GetValue(DeferLayoutProperty); }
            set { SetValue(DeferLayoutProperty, value); }
        }

        static void OnDeferLayoutChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VirtualizingTilePanel panel = d as VirtualizingTilePanel;
            if (panel == null || ((bool)e.NewValue)) return;
            panel.InvalidateArrange();
        }

        /// <summary>
        /// Set by CalculateChildSize. Every child is measured and arranged at exactly this size.
        /// </summary>
        private double ChildWidth { get; set; }
        private double ChildHeight { get; set; }

        protected override Size MeasureOverride(Size availableSize)
        {
            try
            {
                int itemCount = GetItemCount();
                //cannot layout items without knowing how big we are, so assume nothing
                //will fit and return.  Also return if there are no items.
                if (availableSize.IsEmpty || (availableSize.Height <= 0 && availableSize.Width <= 0) || itemCount == 0)
                {
                    // The panel's desired size is the viewport itself, not the size of its
                    // content.
                    return _viewport;
                }

                // Order matters here. CalculateChildSize reads the viewport just stored, the
                // extent needs the child size, and GetVisibleRange derives items per row from the
                // extent's width.
                UpdateScrollInfo(availableSize);
                CalculateChildSize();

                UpdateScrollExtent(availableSize);

                // If measure was given an infinite dimension, the viewport takes the extent's
                // value for it, so the panel then asks for its full content size.
                VerifyScrollData();

                int firstVisibleItemIndex, lastVisibleItemIndex;
                GetVisibleRange(out firstVisibleItemIndex, out lastVisibleItemIndex);

                UIElementCollection children = InternalChildren;
                IItemContainerGenerator generator = ItemContainerGenerator;
                
                // Offset 0 means the first visible item is already realized at child Index;
                // otherwise a new child belongs right after Index. Example: with only items 12 to
                // 15 realized, item 20 maps to Index 3 and Offset 5, so the insertion point is
                // child 4.
                GeneratorPosition startPosition = generator.GeneratorPositionFromIndex(firstVisibleItemIndex);
                int childIndex = (startPosition.Offset == 0) ? startPosition.Index : startPosition.Index + 1;

                using (generator.StartAt(startPosition, GeneratorDirection.Forward, true))
                {
                    for (int itemIndex = firstVisibleItemIndex; itemIndex <= lastVisibleItemIndex; ++itemIndex, ++childIndex)
                    {
                        bool newlyRealized;
                        UIElement child = generator.GenerateNext(out newlyRealized) as UIElement;

                        // Only new containers are inserted and prepared; containers that were
                        // already realized are just measured again. Inserting at childIndex keeps
                        // InternalChildren in item order, which CleanUpItems and arrange rely on
                        // through generator positions.
                        if (newlyRealized)
                        {
                            if (childIndex >= children.Count)
                            {
                                AddInternalChild(child);
                            }
                            else
                            {
                                InsertInternalChild(childIndex, child);
                            }
                            generator.PrepareItemContainer(child);
                        }
                        child.Measure(new Size(ChildWidth, ChildHeight));
                    }
                }
                // Releases containers outside the range just generated.
                CleanUpItems(firstVisibleItemIndex, lastVisibleItemIndex);
                return _viewport;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return _viewport;
            }
        }


        /// <summary>
        /// When the nearest ItemsPresenter's DataContext is a CollectionViewGroup, this panel hosts
        /// one group and counts only that group's items. Otherwise it counts all items of the
        /// owning ItemsControl.
        /// </summary>
        private int GetItemCount()
        {
            ItemsPresenter presenter = GetNearestItemsPresenter();
            var childHost = presenter.DataContext;
            int itemCount = 0;
            var group = childHost as CollectionViewGroup;
            if (group != null)
            {
                itemCount = group.ItemCount;
            }
            else
            {
                ItemsControl itemsOwner = ItemsControl.GetItemsOwner(this);
                itemCount = itemsOwner.HasItems ? itemsOwner.Items.Count : 0;
            }
            return itemCount;
        }

        /// <summary>
        /// Walks up the visual tree and returns the first ItemsPresenter ancestor, or null if there
        /// is none.
        /// </summary>
        private ItemsPresenter GetNearestItemsPresenter()
        {
            for (DependencyObject node = VisualTreeHelper.GetParent(this); node != null; node = VisualTreeHelper.GetParent(node))
            {
                ItemsPresenter presenter = node as ItemsPresenter;
                if (presenter != null)
                {
                    return presenter;
                }
            }
            return null;
        }

        private void VerifyScrollData()
        {
            try
            {
                if (double.IsInfinity(_viewport.Width))
                {
                    _viewport.Width = _extent.Width;
                }

                if (double.IsInfinity(_viewport.Height))
                {
                    _viewport.Height = _extent.Height;
                }

                if (ScrollOwner != null)
                {
                    // Lets the ScrollViewer pick up the viewport changed just above.
                    ScrollOwner.InvalidateScrollInfo();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Tries behaviors from the largest HeightRangeStart down. The first behavior whose
        /// range-start grid holds all items sets the size by its ClampMode. If none qualifies, the
        /// behavior with the smallest HeightRangeStart is applied using the None rule. Exceptions
        /// leave the previous child size in place.
        /// </summary>
        private void CalculateChildSize()
        {
            try
            {
                var itemCount = GetItemCount();
                var orderEnum = (SizingBehaviors ?? new BehaviorCollection()).OrderByDescending(behavior => behavior.HeightRangeStart);
                foreach (TilePanelSizingBehavior behavior in orderEnum)
                {
                    if (CountChildrenAtSize(behavior.WidthRangeStart, behavior.HeightRangeStart) >= itemCount)
                    {
                        switch (behavior.ClampMode)
                        {
                            // HeightToWidth sets no size, so the loop moves on to the next
                            // behavior.
                            case ClampMode.HeightToWidth:
                                break;
                            case ClampMode.None:
                                // Rows are limited by MinHeight. Columns are ceil(items / rows),
                                // clamped between the count forced by MaxWidth and the count
                                // allowed by MinWidth, with the lower bound winning. Example:
                                // viewport 800x600, MinHeight 100, MinWidth 150, MaxWidth 300 and
                                // 20 items give 6 rows, bounds 3 and 5, and ceil(20 / 6) = 4
                                // columns, so tiles are 200x100.
                                int maxRows = (int)Math.Floor(ViewportHeight / behavior.MinHeight);
                                int minCols = (int)Math.Ceiling(ViewportWidth / behavior.MaxWidth);
                                int maxCols = (int)Math.Floor(ViewportWidth / behavior.MinWidth);
                                int numCols = maxRows == 0 ? 0 : Math.Max(minCols, Math.Min(((itemCount + maxRows - 1) / maxRows), maxCols));
                                ChildWidth = Math.Min(ViewportWidth / numCols, behavior.MaxWidth);
                                ChildHeight = behavior.MinHeight;
                                return;
                            case ClampMode.WidthToHeight:
                                // Searches for square tiles. For r rows there are ceil(items / r)
                                // columns, and the size is set by whichever side of the viewport
                                // the grid reaches first. Example: 800x600 with 12 items gives
                                // 66.7 at r=1, 133.3 at r=2 and 200 at r=3. At r=4 the size is
                                // 150, so the loop stops and keeps 200.
                                double targetRatio = ViewportWidth / ViewportHeight;
                                double minSize = 0;
                                for (int r = 1; r <= itemCount; r++)
                                {
                                    int cols = (itemCount + r - 1) /r;
                                    double size = cols >= targetRatio * r ? ViewportWidth / cols : ViewportHeight / r;
                                    if (size <= minSize)
                                    {
                                        break;
                                    }
                                    minSize = size;
                                }
                                // The two caps apply separately, so differing MaxWidth and
                                // MaxHeight can make the tiles non-square.
                                ChildWidth = Math.Min(minSize, behavior.MaxWidth);
                                ChildHeight = Math.Min(minSize, behavior.MaxHeight);
                                return;
                        }
                    }
                }

                var defaultBehavior = ((SizingBehaviors ?? new BehaviorCollection()).OrderBy(behavior => behavior.HeightRangeStart)).FirstOrDefault();
                if (defaultBehavior == null)
                {
                    //return something so there's no divide by zero
                    ChildHeight = 1;
                    ChildWidth = 1;
                    return;
                }
                // Same computation as the None case, using the fallback behavior.
                int defaultRows = (int)Math.Floor(ViewportHeight / defaultBehavior.MinHeight);
                int defaultMinCols = (int)Math.Ceiling(ViewportWidth / defaultBehavior.MaxWidth);
                int defaultMaxCols = (int)Math.Floor(ViewportWidth / defaultBehavior.MinWidth);
                int defaultCols = defaultRows == 0 ? 0 : Math.Max(defaultMinCols, Math.Min(((itemCount + defaultRows - 1) / defaultRows), defaultMaxCols));

                ChildWidth = Math.Min(ViewportWidth / defaultCols, defaultBehavior.MaxWidth);
                ChildHeight = defaultBehavior.MinHeight;
                
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Capacity of a grid at the given minimum tile size: floor(height / minHeight) rows times
        /// floor(width / minWidth) columns. Example: an 800x600 viewport at 200x150 holds 4 x 4 =
        /// 16 tiles.
        /// </summary>
        private int CountChildrenAtSize(double minWidth, double minHeight)
        {
            try
            {
                int numRows = (int) Math.Floor(ViewportHeight/minHeight);
                int numCols = (int) Math.Floor(ViewportWidth/minWidth);
                int max = numRows*numCols;
                return max;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return 0;
            }
        }

        /// <summary>
        /// Arrange repeats the sizing steps with finalSize, because it can differ from the measured
        /// size. Each child's item index comes from its generator position (i, 0).
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            try
            {
                if (!DeferLayout)
                {
                    IItemContainerGenerator generator = ItemContainerGenerator;

                    UpdateScrollInfo(finalSize);
                    CalculateChildSize();
                    UpdateScrollExtent(finalSize);

                    for (int i = 0; i < Children.Count; i++)
                    {
                        UIElement child = Children[i];
                        int index = generator.IndexFromGeneratorPosition(new GeneratorPosition(i, 0));
                        ArrangeChild(index, child, finalSize);
                    }
                }

                return finalSize;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return finalSize;
            }
        }

        /// <summary>
        /// Walks backwards so removing a child does not shift the indexes still to be visited. Each
        /// removal releases the container from the generator and then drops the visual child.
        /// </summary>
        private void CleanUpItems(int minDesiredGenerated, int maxDesiredGenerated)
        {
            try
            {
                UIElementCollection children = InternalChildren;
                IItemContainerGenerator generator = ItemContainerGenerator;

                for (int i = children.Count - 1; i >= 0; i--)
                {
                    GeneratorPosition childGeneratorPos = new GeneratorPosition(i, 0);
                    int itemIndex = generator.IndexFromGeneratorPosition(childGeneratorPos);
                    if (itemIndex < minDesiredGenerated || itemIndex > maxDesiredGenerated)
                    {
                        generator.Remove(childGeneratorPos, 1);
                        RemoveInternalChildRange(i, 1);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }
        
        protected override void OnItemsChanged(object sender, ItemsChangedEventArgs args)
        {
            try
            {
                switch (args.Action)
                {
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
                        // For Remove, Replace and Move, removes the visual children at the event's
                        // position, keeping InternalChildren aligned with generator positions.
                        // Other actions are left to the next measure.
                        RemoveInternalChildRange(args.Position.Index, args.ItemUICount);
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// The width is the number of whole columns times ChildWidth, not the available width.
        /// Example: 800 wide with 200x100 tiles and 20 items gives 4 per row and an extent of
        /// 800x500.
        /// </summary>
        private Size CalculateExtent(Size availableSize, int itemCount)
        {
            try
            {
                int childrenPerRow = CalculateChildrenPerRow(availableSize, ChildWidth);
                Size extent = new Size(childrenPerRow * ChildWidth,
                                       ChildHeight * Math.Ceiling((double)itemCount / childrenPerRow));
                return extent;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return Size.Empty;
            }
        }

        /// <summary>
        /// Converts the vertical offset to whole rows. The first index is the start of the row at
        /// the top edge, and the last is the end of the row at the bottom edge. Example: offset
        /// 250, view height 600, tile height 100 and 4 per row give indexes 8 to 35. The result is
        /// then clamped to the item count, and both indexes reset to 0 if the range lies wholly
        /// beyond the items.
        /// </summary>
        private void GetVisibleRange(out int firstVisibleItemIndex, out int lastVisibleItemIndex)
        {
            try
            {
                // The panel's position inside the parent viewer's content is subtracted, so a
                // panel placed lower on a longer scrolled page counts rows from its own top.
                Point itemsControlOffset = (ParentScrollViewer == null) ? new Point(0, 0) : TranslatePoint(new Point(0, 0), (UIElement)ParentScrollViewer.Content);
                double viewHeight = (ParentScrollViewer == null) ? ViewportHeight : ParentScrollViewer.ViewportHeight;
                double verticalOffset = (ParentScrollViewer == null) ? VerticalOffset : ParentScrollViewer.VerticalOffset + OffsetOfThis();
                int childrenPerRow = CalculateChildrenPerRow(_extent, ChildWidth);
                firstVisibleItemIndex = (int)Math.Floor(((verticalOffset - itemsControlOffset.Y) / ChildHeight)) * childrenPerRow;
                lastVisibleItemIndex = ((int)Math.Ceiling((verticalOffset - itemsControlOffset.Y + viewHeight) / ChildHeight)) * childrenPerRow - 1;

                var itemCount = GetItemCount();
                if (firstVisibleItemIndex < 0)
                {
                    if (lastVisibleItemIndex <= 0)
                    {
                        firstVisibleItemIndex = 0;
                        lastVisibleItemIndex = 0;
                    }
                    else firstVisibleItemIndex = 0;
                }
                if (lastVisibleItemIndex >= itemCount)
                {
                    if (firstVisibleItemIndex > itemCount)
                    {
                        firstVisibleItemIndex = 0;
                        lastVisibleItemIndex = 0;
                    }
                    else lastVisibleItemIndex = itemCount - 1;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                firstVisibleItemIndex = 0;
                lastVisibleItemIndex = 0;
            }
        }

        private double OffsetOfThis()
        {
            return 0;
        }

        /// <summary>
        /// Places a child in the grid by row = index / perRow and column = index % perRow. When
        /// tiles are taller than 140, the per-row count is rebalanced to ceil(items / rows), each
        /// row is centered horizontally, and the whole grid is centered vertically. Example: 9
        /// items at 4 per row make 3 rows, which rebalance to 3 per row. With 10 items at 4 per
        /// row, the last row holds 2 and is shifted by (ViewportWidth - 2 * ChildWidth) / 2.
        /// </summary>
        private void ArrangeChild(int itemIndex, UIElement child, Size finalSize)
        {
            try
            {
                int itemCount = GetItemCount();

                int childrenPerRow = CalculateChildrenPerRow(finalSize, ChildWidth);

                var rowCount = (itemCount + childrenPerRow - 1) / childrenPerRow;
                if (ChildHeight > 140)
                {
                    childrenPerRow = (itemCount + rowCount - 1)/rowCount;
                }

                int row;
                row = itemIndex / childrenPerRow;

                int column = itemIndex % childrenPerRow;


                double leftOffset = 0;
                double topOffset = 0;

                if (ChildHeight > 140)
                {
                    int rowSize = Math.Min(itemCount - childrenPerRow*row, childrenPerRow);
                    leftOffset = ((ViewportWidth - ChildWidth*rowSize)/2);
                    topOffset = ((ViewportHeight - ChildHeight*rowCount)/2);

                }
                child.Arrange(new Rect((column * ChildWidth) + leftOffset, (row * ChildHeight) + topOffset, ChildWidth, ChildHeight));
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Returns at least one column, even when a tile is wider than the available width.
        /// </summary>
        private int CalculateChildrenPerRow(Size availableSize, double itemWidth)
        {
            try
            {
                return Math.Max(1, (int)Math.Floor(availableSize.Width / itemWidth));
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return 1;
            }
        }

        /// <summary>
        /// Stores the size as the viewport and notifies the owner only when it changed.
        /// </summary>
        private void UpdateScrollInfo(Size availableSize)
        {
            try
            {
                if (availableSize != _viewport)
                {
                    _viewport = availableSize;

                    if (_owner != null)
                    {
                        _owner.InvalidateScrollInfo();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Recomputes the extent from the current child size and item count, and notifies the owner
        /// only on a change.
        /// </summary>
        private void UpdateScrollExtent(Size availableSize)
        {
            try
            {
                int itemCount = GetItemCount();
                Size extent = CalculateExtent(availableSize, itemCount);
                if (extent != _extent)
                {
                    _extent = extent;

                    if (_owner != null)
                    {
                        _owner.InvalidateScrollInfo();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        #region IScrollInfo Members

        public ScrollViewer ScrollOwner
        {
            get { return _owner; }
            set { _owner = value; }
        }

        public bool CanHorizontallyScroll
        {
            get { return _canHScroll; }
            set { _canHScroll = value; }
        }

        public bool CanVerticallyScroll
        {
            get { return _canVScroll; }
            set { _canVScroll = value; }
        }

        public double HorizontalOffset
        {
            get { return _offset.X; }
        }

        public double VerticalOffset
        {
            get { return _offset.Y; }
        }

        public double ExtentHeight
        {
            get { return _extent.Height; }
        }

        public double ExtentWidth
        {
            get { return _extent.Width; }
        }

        public double ViewportHeight
        {
            get { return _viewport.Height; }
        }

        public double ViewportWidth
        {
            get { return _viewport.Width; }
        }

        /// <summary>
        /// Line and wheel steps move 10 units and page steps move one viewport height. All of them
        /// go through the clamp in SetVerticalOffset.
        /// </summary>
        public void LineUp()
        {
            SetVerticalOffset(VerticalOffset - 10);
        }

        public void LineDown()
        {
            SetVerticalOffset(VerticalOffset + 10);
        }

        public void PageUp()
        {
            SetVerticalOffset(VerticalOffset - _viewport.Height);
        }

        public void PageDown()
        {
            SetVerticalOffset(VerticalOffset + _viewport.Height);
        }

        public void MouseWheelUp()
        {
            SetVerticalOffset(VerticalOffset - 10);
        }

        public void MouseWheelDown()
        {
            SetVerticalOffset(VerticalOffset + 10);
        }

        public void LineLeft()
        {
        }

        public void LineRight()
        {
        }

        public Rect MakeVisible(Visual visual, Rect rectangle)
        {
            return new Rect();
        }

        public void MouseWheelLeft()
        {
        }

        public void MouseWheelRight()
        {
        }

        public void PageLeft()
        {
        }

        public void PageRight()
        {
        }

        public void SetHorizontalOffset(double offset)
        {
        }

        /// <summary>
        /// Clamps the offset to the range 0 to extent - viewport, and uses 0 when the content fits.
        /// Example: extent 1000, viewport 600 and a request of 500 give 400. It then moves the
        /// transform and re-measures to realize the rows that are now visible.
        /// </summary>
        public void SetVerticalOffset(double offset)
        {
            try
            {
                if (offset < 0 || _viewport.Height >= _extent.Height)
                {
                    offset = 0;
                }
                else
                {
                    if (offset + _viewport.Height >= _extent.Height)
                    {
                        offset = _extent.Height - _viewport.Height;
                    }
                }

                _offset.Y = offset;

                if (_owner != null)
                {
                    _owner.InvalidateScrollInfo();
                }

                // A negative translation moves the content up, showing the rows below.
                _trans.Y = -offset;

                // Force us to realize the correct children
                InvalidateMeasure();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        #endregion 
    }
}
