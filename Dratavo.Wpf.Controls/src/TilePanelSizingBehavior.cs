/*
 * Holds one tiling rule for VirtualizingTilePanel. The rule gives the range starts, the tile
 * minimum and maximum dimensions, and the ClampMode that decides how the tile size is computed.
 * Range ends and maxima default to positive infinity, and starts and minima default to zero.
 */
using System;

namespace Dratavo.Wpf.Controls
{
    public class TilePanelSizingBehavior
    {
        
        private double _heightRangeEnd = Double.PositiveInfinity;

        public double HeightRangeStart { get; set; }

        public double HeightRangeEnd
        {
            get { return _heightRangeEnd; }
            set { _heightRangeEnd = value; }
        }

        private double _widthRangeEnd = Double.PositiveInfinity;
        public double WidthRangeStart { get; set; }

        public double WidthRangeEnd
        {
            get { return _widthRangeEnd; }
            set { _widthRangeEnd = value; }
        }

        private double _maxWidth = Double.PositiveInfinity;
        public double MaxWidth
        {
            get { return _maxWidth; }
            set { _maxWidth = value; }
        }

        private double _maxHeight = Double.PositiveInfinity;
        public double MaxHeight
        {
            get { return _maxHeight; }
            set { _maxHeight = value; }
        }

        public double MinWidth { get; set; }

        public double MinHeight { get; set; }

        /// <summary>
        /// The default value, ClampMode.None, makes the panel use fixed MinHeight tiles whose width
        /// stretches to fill the columns.
        /// </summary>
        private ClampMode _clampMode;

        public ClampMode ClampMode
        {
            get { return _clampMode; }
            set { _clampMode = value; }
        }
    }
}
