/*
 * Lays out children in one row, giving each an equal share of the arranged width and the height of
 * the tallest child, ignoring margins. Measure records that height in a field that arrange then
 * reuses.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Dratavo.Wpf.Controls
{
	public class TabPanelEx : Panel
	{
		/// <summary>
		/// Pressing Tab enters the panel once and then moves on, while the arrow keys cycle through
		/// its children.
		/// </summary>
		static TabPanelEx ()
		{
			KeyboardNavigation.TabNavigationProperty.OverrideMetadata(typeof(TabPanelEx), new FrameworkPropertyMetadata(KeyboardNavigationMode.Once));
			KeyboardNavigation.DirectionalNavigationProperty.OverrideMetadata(typeof(TabPanelEx), new FrameworkPropertyMetadata(KeyboardNavigationMode.Cycle));
		}

		/// <summary>
		/// Written by MeasureOverride and read by ArrangeOverride, so arrange depends on measure
		/// having run first.
		/// </summary>
		double _rowHeight;

		protected override Size MeasureOverride (Size availableSize)
		{
			var width = 0d;

			_rowHeight = 0;

			foreach (UIElement child in Children) {

				child.Measure (availableSize);

				var desiredSize = GetDesiredSizeLessMargin (child);

				_rowHeight = Math.Max (_rowHeight, desiredSize.Height);
				width += desiredSize.Width;

			}

			return new Size (width, _rowHeight);
		}


		protected override Size ArrangeOverride (Size arrangeSize)
		{

			// For example, 300 wide with 3 children gives each a share of 100, placed at 0, 100 and
			// 200. Arrange takes a child's margins out of its share, so left and right margins of 2
			// each give child widths of 96 at 2, 102 and 202.
			var width = arrangeSize.Width / Children.Count;
			var offset = new Point ();

			foreach (UIElement child in Children) {
				

                child.Arrange (new Rect (offset, new Size (width, _rowHeight)));
				
				offset.X += width;
                
			}

			return arrangeSize;

		}

		Size GetDesiredSizeLessMargin (UIElement element)
		{
			var margin = (Thickness)element.GetValue (MarginProperty);
			return new Size {
				Height = Math.Max (0, element.DesiredSize.Height - (margin.Top + margin.Bottom)),
				Width = Math.Max (0, element.DesiredSize.Width - (margin.Left + margin.Right))
			};
		}


	}
}
