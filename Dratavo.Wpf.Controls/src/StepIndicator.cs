/*
 * Draws a row of round dots, one per step, and colors the dot at SelectedIndex differently.
 * Changing Count throws away the old row and builds a new horizontal StackPanel of Border dots,
 * which becomes the control's Content. Changing SelectedIndex walks that panel and recolors every
 * dot. Both paths read StepBackground and SelectedStepBackground at the moment they run, so the
 * brushes must be set before Count or SelectedIndex for the dots to get them.
 */
using Dratavo.Common;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Dratavo.Wpf.Controls
{
    public class StepIndicator : BaseUserControl
    {

        #region SelectedIndex

        /// <summary>
        /// Defaults to 0, so the first dot is highlighted as soon as dots exist; an index that is
        /// negative or not less than Count highlights no dot.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty =
            DependencyProperty.Register(
                "SelectedIndex",
                typeof(int),
                typeof(StepIndicator),
                 new FrameworkPropertyMetadata(0, new PropertyChangedCallback(SelectedIndexChangedCallback)));

        public int SelectedIndex
        {
            get { return (int)this.GetValue(SelectedIndexProperty); }
            set { this.SetValue(SelectedIndexProperty, value); }
        }

        /// <summary>
        /// Only recolors existing dots and never creates them. It returns early when Count is 0 or
        /// Content is empty, and otherwise casts Content to StackPanel and each child to Border,
        /// relying on Content being the panel built by CountChangedCallback.
        /// </summary>
        static void SelectedIndexChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            int value = (int)e.NewValue;
            StepIndicator control = (StepIndicator)sender;
            if (control == null)
                return;
            if (control.Count == 0 || control.Content == null)
                return;
            var panel = (StackPanel)control.Content;

            for (int i = 0; i < panel.Children.Count; i++)
            {
                var b = (Border)panel.Children[i];
                // For example, with Count 4 and a new value of 2, dots 0, 1 and 3 get
                // StepBackground and dot 2 gets SelectedStepBackground.
                if (i == value)
                {
                    b.Background = control.SelectedStepBackground;
                }
                else
                {
                    b.Background = control.StepBackground;
                }
            }
        }

        #endregion

        #region Count

        public static readonly DependencyProperty CountProperty =
            DependencyProperty.Register(
                "Count",
                typeof(int),
                typeof(StepIndicator),
                new FrameworkPropertyMetadata(0, new PropertyChangedCallback(CountChangedCallback)));

        public int Count
        {
            get { return (int)this.GetValue(CountProperty); }
            set { this.SetValue(CountProperty, value); }
        }

        /// <summary>
        /// Rebuilds the whole row on every change rather than adding or removing dots. A count of 0
        /// clears Content. A negative count is not 0, so it passes the check, the loop runs zero
        /// times, and an empty panel is set.
        /// </summary>
        static void CountChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            int value = (int)e.NewValue;
            StepIndicator control = (StepIndicator)sender;
            if (control == null)
                return;
            if (control.Count == 0)
            {
                control.Content = null;
                return;
            }

            var panel = new StackPanel()
            {
                Orientation = Orientation.Horizontal
            };

            for (int i = 0; i < value; i++)
            {
                // A 7 by 7 square with corner radius 7 is drawn as a circle; with a margin of 3 on
                // every side, each dot takes 13 pixels, so 5 steps are 65 wide.
                Border b = new Border()
                {
                    Width = 7,
                    Height = 7,
                    Background = control.StepBackground,
                    Margin = new Thickness(3),
                    CornerRadius = new CornerRadius(7)
                };

                // Applies the current selection while building, so a SelectedIndex set before
                // Count still shows.
                if (i == control.SelectedIndex)
                {
                    b.Background = control.SelectedStepBackground;
                }

                panel.Children.Add(b);
            }

            control.Content = panel;
        }

        #endregion

        #region StepBackground

        /// <summary>
        /// Read only when dots are built or recolored, so changing either brush later leaves
        /// existing dots as they are until Count or SelectedIndex changes.
        /// </summary>
        public static readonly DependencyProperty StepBackgroundProperty =
            DependencyProperty.Register(
                "StepBackground",
                typeof(Brush),
                typeof(StepIndicator),
                new FrameworkPropertyMetadata(null, new PropertyChangedCallback(BackgroundChangedCallback)));


        public Brush StepBackground
        {
            get { return (Brush)this.GetValue(StepBackgroundProperty); }
            set { this.SetValue(StepBackgroundProperty, value); }
        }

        private static void BackgroundChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
           
        }

        #endregion

        #region SelectedStepBackground

        public static readonly DependencyProperty SelectedStepBackgroundProperty =
            DependencyProperty.Register(
                "SelectedStepBackground",
                typeof(Brush),
                typeof(StepIndicator),
                new FrameworkPropertyMetadata(null, new PropertyChangedCallback(BackgroundChangedCallback)));

        public Brush SelectedStepBackground
        {
            get { return (Brush)this.GetValue(SelectedStepBackgroundProperty); }
            set { this.SetValue(SelectedStepBackgroundProperty, value); }
        }

        #endregion

  
    }
}
