using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Dratavo.Logging;

namespace Dratavo.Wpf.Controls
{
    /// <summary>
    /// Replays png/jpg images in a sequence.
    /// Built on top of the WPF image control.
    /// </summary>
    public class ImageSequencer : Image, IDisposable
    {
        /// <summary>
        /// Assignable Properties
        /// </summary>
        public static readonly DependencyProperty FramerateProperty = DependencyProperty.Register(
            "Framerate"
            , typeof (int)
            , typeof (ImageSequencer)
            , new FrameworkPropertyMetadata(30
                , OnFramerateChanged)
        );

        public int Framerate
        {
            get { return (int) GetValue(FramerateProperty); }
            set { SetValue(FramerateProperty, value); }
        }

        private static void OnFramerateChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var sequencer = (ImageSequencer) sender;
            if (sequencer == null) return;

            sequencer.Stop();
            sequencer.Play();
        }

        /// <summary>
        /// Default Constructor.
        /// </summary>
        public ImageSequencer()
        {
            Stretch = System.Windows.Media.Stretch.Fill;
        }
        private int _currentIndex;
        private List<BitmapSource> _images;
        private DispatcherTimer _updateImageTimer;
        private void _updateImageTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (_images == null)
                {
                    return;
                }

                if (_currentIndex == _images.Count)
                {
                    _currentIndex = 0;
                }

                // LoadCurrentIndex protects us against _images being null but
                // it will also ensure that every frame (tick) is the from the
                // same collection
                if (_images != null)
                {
                    LoadCurrentIndex();
                }

                _currentIndex++;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }
        /// <summary>
        /// Loads a sequence of images and plays it to the control.
        /// </summary>
        /// <param name="images"></param>
        public void Load(List<BitmapSource> images)
        {
            Stop();

            _images = images;
            _currentIndex = 0;
            LoadCurrentIndex();
        }


        private void LoadCurrentIndex()
        {
            if (_images != null && _currentIndex < _images.Count && _currentIndex >= 0)
            {
                Source = _images[_currentIndex];
            }
        }
        /// <summary>
        /// Plays the currently loaded sequence of images.
        /// </summary>
        public void Play()
        {
            if (_updateImageTimer != null)
            {
                Stop(); //make sure we are not playing twice
            }

            _updateImageTimer = new DispatcherTimer(DispatcherPriority.Render)
                {
                    Interval = TimeSpan.FromMilliseconds(1000/Framerate)
                };
            _updateImageTimer.Tick += _updateImageTimer_Tick;
            _currentIndex = 0; //make sure we are not playing half way through
            _updateImageTimer.Start();
        }

        /// <summary>
        /// Stops playing any animation
        /// </summary>
        public void Stop()
        {
            if (_updateImageTimer == null)
                return;

            _updateImageTimer.Stop();
            _updateImageTimer = null;
        }


        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            if (_updateImageTimer != null)
            {
                if (_updateImageTimer.IsEnabled)
                {
                    _updateImageTimer.Stop();
                }
                _updateImageTimer = null;
            }

            if (_images != null)
            {
                _images.Clear();
            }
        }
    }
}
