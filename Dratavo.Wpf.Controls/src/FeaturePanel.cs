/*
 * Forwards the panel's dependency properties into named parts of its control template:
 * ContentPresenters named FeatureContentArea and BlurContentArea, an ImageBrush named
 * BackgroundImageBrush, and RowDefinitions named FeatureAreaRowDefinition and
 * BlurAreaRowDefinition. Each property has a change callback that finds its part with
 * Template.FindName and sets it. Callbacks return early while Template is null. OnApplyTemplate,
 * which the panel requests again on Loaded, then pushes every current value, so values set before
 * the template existed still arrive. The height properties use -1 and positive infinity as "not
 * set" values, which SetAreaHeight leaves alone. SetAreaHeight has no catch of its own, so an
 * exception there during OnApplyTemplate leaves that method, while the callbacks log theirs
 * through Logger.Error.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Dratavo.Wpf.Controls {
    public class FeaturePanel : BaseUserControl {
        #region Properties and dependency properties
        #region FeatureTemplate
        /// <summary>
        /// This property and BlurTemplate share OnChildTemplateChanged, which picks the presenter
        /// from the property name, so renaming either registration must be matched there.
        /// </summary>
        public static readonly DependencyProperty FeatureTemplateProperty = DependencyProperty.Register("FeatureTemplate", typeof(DataTemplate), typeof(FeaturePanel), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, OnChildTemplateChanged));
        public DataTemplate FeatureTemplate {
            get { return (DataTemplate)GetValue(FeatureTemplateProperty); }
            set { SetValue(FeatureTemplateProperty, value); }
        }
        #endregion
        #region BlurTemplate
        public static readonly DependencyProperty BlurTemplateProperty = DependencyProperty.Register("BlurTemplate", typeof(DataTemplate), typeof(FeaturePanel), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, OnChildTemplateChanged));
        public DataTemplate BlurTemplate {
            get { return (DataTemplate)GetValue(BlurTemplateProperty); }
            set { SetValue(BlurTemplateProperty, value); }
        }
        #endregion
        #region BackgroundImageSource
        /// <summary>
        /// Besides updating the brush through OnBackgroundImageSourceChanged, a new image marks
        /// this panel and its parent for a fresh measure, arrange and render.
        /// </summary>
        public static readonly DependencyProperty BackgroundImageSourceProperty = DependencyProperty.Register("BackgroundImageSource", typeof(ImageSource), typeof(FeaturePanel), new FrameworkPropertyMetadata(null, 
            FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsParentMeasure | FrameworkPropertyMetadataOptions.AffectsParentArrange | FrameworkPropertyMetadataOptions.AffectsRender, 
            OnBackgroundImageSourceChanged));
        public ImageSource BackgroundImageSource {
            get { return (ImageSource)GetValue(BackgroundImageSourceProperty); }
            set { SetValue(BackgroundImageSourceProperty, value); }
        }
        #endregion
        #region BackgroundImageAlign
        /// <summary>
        /// The default None reaches the switch default in SetBackgroundAlign, which centres the
        /// image on both axes.
        /// </summary>
        public static readonly DependencyProperty BackgroundImageAlignProperty = DependencyProperty.Register("BackgroundImageAlign", typeof(ImageAlign), typeof(FeaturePanel), new FrameworkPropertyMetadata(ImageAlign.None, FrameworkPropertyMetadataOptions.AffectsRender, OnBackgroundImageAlignChanged));
        public ImageAlign BackgroundImageAlign {
            get { return (ImageAlign)GetValue(BackgroundImageAlignProperty); }
            set { SetValue(BackgroundImageAlignProperty, value); }
        }
        #endregion
        #region FeatureHeight
        /// <summary>
        /// The default -1 means "not set": SetAreaHeight skips it, so the row keeps the height the
        /// template declares until a real value is given.
        /// </summary>
        public static readonly DependencyProperty FeatureHeightProperty = DependencyProperty.Register("FeatureHeight", typeof(double), typeof(FeaturePanel), new FrameworkPropertyMetadata(-1d, FrameworkPropertyMetadataOptions.AffectsMeasure, OnFeatureHeightChanged));
        public double FeatureHeight {
            get { return (double)GetValue(FeatureHeightProperty); }
            set { SetValue(FeatureHeightProperty, value); }
        }
        #endregion
        #region FeatureMinHeight
        /// <summary>
        /// Shares OnFeatureHeightChanged with FeatureHeight and FeatureMaxHeight; the callback
        /// tells them apart by e.Property.Name.
        /// </summary>
        public static readonly DependencyProperty FeatureMinHeightProperty = DependencyProperty.Register("FeatureMinHeight", typeof(double), typeof(FeaturePanel), new FrameworkPropertyMetadata(-1d, FrameworkPropertyMetadataOptions.AffectsMeasure, OnFeatureHeightChanged));
        public double FeatureMinHeight {
            get { return (double)GetValue(FeatureMinHeightProperty); }
            set { SetValue(FeatureMinHeightProperty, value); }
        }
        #endregion
        #region FeatureMaxHeight
        /// <summary>
        /// Positive infinity is the "not set" value here, the same as RowDefinition.MaxHeight's own
        /// default, and SetAreaHeight skips it.
        /// </summary>
        public static readonly DependencyProperty FeatureMaxHeightProperty = DependencyProperty.Register("FeatureMaxHeight", typeof(double), typeof(FeaturePanel), new FrameworkPropertyMetadata(double.PositiveInfinity, FrameworkPropertyMetadataOptions.AffectsMeasure, OnFeatureHeightChanged));
        public double FeatureMaxHeight {
            get { return (double)GetValue(FeatureMaxHeightProperty); }
            set { SetValue(FeatureMaxHeightProperty, value); }
        }
        #endregion
        #region BlurHeight
        /// <summary>
        /// Like the feature heights, -1 is the "not set" default, but OnBlurHeightChanged does not
        /// go through SetAreaHeight, so only OnApplyTemplate skips it.
        /// </summary>
        public static readonly DependencyProperty BlurHeightProperty = DependencyProperty.Register("BlurHeight", typeof(double), typeof(FeaturePanel), new FrameworkPropertyMetadata(-1d, FrameworkPropertyMetadataOptions.AffectsMeasure, OnBlurHeightChanged));
        public double BlurHeight {
            get { return (double)GetValue(BlurHeightProperty); }
            set { SetValue(BlurHeightProperty, value); }
        }
        #endregion
        #region BlurMinHeight
        public static readonly DependencyProperty BlurMinHeightProperty = DependencyProperty.Register("BlurMinHeight", typeof(double), typeof(FeaturePanel), new FrameworkPropertyMetadata(-1d, FrameworkPropertyMetadataOptions.AffectsMeasure, OnBlurHeightChanged));
        public double BlurMinHeight {
            get { return (double)GetValue(BlurMinHeightProperty); }
            set { SetValue(BlurMinHeightProperty, value); }
        }
        #endregion
        #region BlurMaxHeight
        /// <summary>
        /// Shares OnBlurHeightChanged with BlurHeight and BlurMinHeight, selected by property name.
        /// </summary>
        public static readonly DependencyProperty BlurMaxHeightProperty = DependencyProperty.Register("BlurMaxHeight", typeof(double), typeof(FeaturePanel), new FrameworkPropertyMetadata(double.PositiveInfinity, FrameworkPropertyMetadataOptions.AffectsMeasure, OnBlurHeightChanged));
        public double BlurMaxHeight {
            get { return (double)GetValue(BlurMaxHeightProperty); }
            set { SetValue(BlurMaxHeightProperty, value); }
        }
        #endregion
        #endregion

        #region Constructors
        public FeaturePanel() {
            // Requests template application once loaded, so OnApplyTemplate can copy values set
            // while the template was absent into the named parts.
            base.Loaded += (d, e) => ApplyTemplate();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Replays every property into the template parts in one pass; SetAreaHeight drops the "not
        /// set" defaults, so only heights that were actually given reach the rows.
        /// </summary>
        public override void OnApplyTemplate() {
            SetChildTemplate(this, "FeatureContentArea", FeatureTemplate);
            SetChildTemplate(this, "BlurContentArea", BlurTemplate);
            SetBackgroundImage(this, BackgroundImageSource);
            SetBackgroundAlign(this, BackgroundImageAlign);
            SetAreaHeight(this, "FeatureHeight", FeatureHeight);
            SetAreaHeight(this, "FeatureMinHeight", FeatureMinHeight);
            SetAreaHeight(this, "FeatureMaxHeight", FeatureMaxHeight);
            SetAreaHeight(this, "BlurHeight", BlurHeight);
            SetAreaHeight(this, "BlurMinHeight", BlurMinHeight);
            SetAreaHeight(this, "BlurMaxHeight", BlurMaxHeight);
        }

        private static void OnChildTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            try {
                var panel = (FeaturePanel)d;
                if (panel == null)
                    return;
                // Only FeatureTemplate and BlurTemplate register this callback, so any name other
                // than FeatureTemplate means the blur presenter.
                var targetName = e.Property.Name == "FeatureTemplate" ? "FeatureContentArea" : "BlurContentArea";
                SetChildTemplate(panel, targetName, e.NewValue as DataTemplate);
            }
            catch (Exception ex) {
                Dratavo.Logging.Logger.Error(ex);
            }
        }
        private static void SetChildTemplate(FeaturePanel panel, string targetName, DataTemplate value) {
            try {
                if (panel == null || panel.Template == null)
                    return;
                // FindName searches this panel's applied template; a missing part, or one that is
                // not a ContentPresenter, leaves things unchanged without error.
                var presenter = panel.Template.FindName(targetName, panel) as ContentPresenter;
                if (presenter != null) {
                    presenter.ContentTemplate = value;
                }
            }
            catch (Exception ex) {
                Dratavo.Logging.Logger.Error(ex);
            }
        }

        private static void OnBackgroundImageSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            try {
                var panel = (FeaturePanel)d;
                // Returning while Template is null loses nothing, because OnApplyTemplate reads
                // BackgroundImageSource again later.
                if (panel == null || panel.Template == null)
                    return;
                SetBackgroundImage(panel, e.NewValue as ImageSource);
            }
            catch (Exception ex) {
                Dratavo.Logging.Logger.Error(ex, "Cannot set feature panel background");
            }
        }
        private static void SetBackgroundImage(FeaturePanel panel, ImageSource source) {
            try {
                if (panel == null || panel.Template == null)
                    return;
                // Both background helpers work on the same brush, so the image and its alignment
                // need the template to name an ImageBrush BackgroundImageBrush.
                var brush = panel.Template.FindName("BackgroundImageBrush", panel) as ImageBrush;
                if (brush != null) {
                    brush.ImageSource = source;
                }
            }
            catch (Exception ex) {
                Dratavo.Logging.Logger.Error(ex);
            }
        }

        private static void OnBackgroundImageAlignChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            try {
                var panel = (FeaturePanel)d;
                if (panel == null || panel.Template == null)
                    return;
                SetBackgroundAlign(panel, (ImageAlign)e.NewValue);
            }
            catch (Exception ex) {
                Dratavo.Logging.Logger.Error(ex);
            }
        }
        private static void SetBackgroundAlign(FeaturePanel panel, ImageAlign align) {
            try {
                if (panel == null || panel.Template == null)
                    return;
                var brush = panel.Template.FindName("BackgroundImageBrush", panel) as ImageBrush;
                if (brush == null)
                    return;
                // Each corner value pins the image to that corner, e.g. BottomRight sets
                // AlignmentX.Right and AlignmentY.Bottom; None and any value without a case fall
                // to Center on both axes.
                switch (align) {
                    case ImageAlign.TopLeft:
                    brush.AlignmentX = AlignmentX.Left;
                    brush.AlignmentY = AlignmentY.Top;
                    break;
                    case ImageAlign.TopRight:
                    brush.AlignmentX = AlignmentX.Right;
                    brush.AlignmentY = AlignmentY.Top;
                    break;
                    case ImageAlign.BottomLeft:
                    brush.AlignmentX = AlignmentX.Left;
                    brush.AlignmentY = AlignmentY.Bottom;
                    break;
                    case ImageAlign.BottomRight:
                    brush.AlignmentX = AlignmentX.Right;
                    brush.AlignmentY = AlignmentY.Bottom;
                    break;
                    default:
                    brush.AlignmentX = AlignmentX.Center;
                    brush.AlignmentY = AlignmentY.Center;
                    break;
                }
            }
            catch (Exception ex) {
                Dratavo.Logging.Logger.Error(ex);
            }
        }

        private static void OnFeatureHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            try {
                var panel = (FeaturePanel)d;
                if (panel == null || panel.Template == null)
                    return;
                // SetAreaHeight applies the value unless it is a "not set" value; the switch below
                // then writes the same row property again without that check.
                SetAreaHeight(panel, e.Property.Name, (double)e.NewValue);
                var row = panel.Template.FindName("FeatureAreaRowDefinition", panel) as RowDefinition;
                if (row == null)
                    return;
                var height = (double)e.NewValue;
                switch (e.Property.Name) {
                    case "FeatureHeight":
                        // A pixel GridLength replaces any star or auto height the template gave
                        // the row.
                        row.Height = new GridLength(height, GridUnitType.Pixel);
                        break;
                    case "FeatureMinHeight":
                        row.MinHeight = height;
                        break;
                    case "FeatureMaxHeight":
                        row.MaxHeight = height;
                        break;
                }
            }
            catch (Exception ex) {
                Dratavo.Logging.Logger.Error(ex);
            }
        }
        private static void SetAreaHeight(FeaturePanel panel, string field, double value) {
            if (panel == null || panel.Template == null)
                return;
            // -1 and positive infinity are the height properties' defaults and mean "not set", so
            // the row keeps whatever the template declares.
            if (value.Equals(-1d) || double.IsPositiveInfinity(value))
                return;

            // determin row name and property to set
            var rowName = string.Empty;
            var rowProp = string.Empty;
            // Field names map by prefix: "FeatureMinHeight" gives FeatureAreaRowDefinition and
            // "MinHeight", and "BlurMaxHeight" gives BlurAreaRowDefinition and "MaxHeight"; any
            // name not starting with "Feature" is treated as a blur field.
            if (field.StartsWith("Feature")) {
                rowName = "FeatureAreaRowDefinition";
                rowProp = field.Replace("Feature", "");
            }
            else {
                rowName = "BlurAreaRowDefinition";
                rowProp = field.Replace("Blur", "");
            }

            // set row height propery
            var row = panel.Template.FindName(rowName, panel) as RowDefinition;
            if (row == null)
                return;
            // A remaining name outside these three cases matches nothing and changes no row.
            switch (rowProp) {
                case "Height":
                    row.Height = new GridLength(value, GridUnitType.Pixel);
                    break;
                case "MinHeight":
                    row.MinHeight = value;
                    break;
                case "MaxHeight":
                    row.MaxHeight = value;
                    break;
            }
        }

        /// <summary>
        /// Unlike OnFeatureHeightChanged, this callback writes the row directly without
        /// SetAreaHeight, so the "not set" check does not apply here; the catch logs any value
        /// RowDefinition rejects.
        /// </summary>
        private static void OnBlurHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            try {
                var panel = (FeaturePanel)d;
                if (panel == null || panel.Template == null)
                    return;
                var row = panel.Template.FindName("BlurAreaRowDefinition", panel) as RowDefinition;
                if (row == null)
                    return;
                var height = (double)e.NewValue;
                switch (e.Property.Name) {
                    case "BlurHeight":
                        row.Height = new GridLength(height, GridUnitType.Pixel);
                        break;
                    case "BlurMinHeight":
                        row.MinHeight = height;
                        break;
                    case "BlurMaxHeight":
                        row.MaxHeight = height;
                        break;
                }
            }
            catch (Exception ex) {
                Dratavo.Logging.Logger.Error(ex);
            }
        }
        #endregion
    }
}
