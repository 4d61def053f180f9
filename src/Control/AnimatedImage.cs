/*
 * A WPF Image that plays an animated GIF by driving a System.Drawing bitmap with ImageAnimator. On
 * Loaded it reads a fixed GIF from the executing assembly's folder, sizes itself to 52% of the
 * GIF, shows the first frame and starts the animation; Unloaded stops it. Each frame change
 * arrives on the animator's thread and is passed to the UI thread through the Dispatcher. There
 * the frame advances and a fresh BitmapSource, converted through a GDI handle, replaces the old
 * one. _bitmap is set only in Loaded, so starting, stopping or converting needs Loaded to have run
 * first.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace QuaroLix.Control
{
	public class AnimatedImage : Image
	{
		private System.Drawing.Bitmap _bitmap;             // Local bitmap member to cache image resource
		private BitmapSource _bitmapSource = null;  // BitmapSource object to bind to the Image control

		/// <summary>
		/// Frees the GDI bitmap handle that GetHbitmap creates, because the managed Bitmap does not
		/// release that handle.
		/// </summary>
		[DllImport("gdi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern bool DeleteObject(IntPtr hObject);

		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);

			// Bind to the loaded and unloaded events of the UserControl
			Loaded += AnimatedGIFControl_Loaded;
			Unloaded += AnimatedGIFControl_Unloaded;
		}

		/// <summary>
		/// Delagate Declaration for the FrameChangedHandler
		/// </summary>
		public delegate void FrameUpdatedEventHandler();

		// This is the method that loads called by default when the UserControl is loaded
		// Good place to initialize our bitmap and star animation
		private void AnimatedGIFControl_Loaded(object sender, RoutedEventArgs e)
		{
			// Load the GIF from the application folder as
			// a System.Drawing.Bitmap type of object
			_bitmap = new System.Drawing.Bitmap(
				System.IO.Path.Combine(
					System.IO.Path.GetDirectoryName(
						Assembly.GetExecutingAssembly().Location), "presentationLiteTuto.gif")
				);

			// Scales the control to 52% of the GIF's pixel size; for example, 400×300 becomes
			// 208×156.
			Width = _bitmap.Width * 0.52;
			Height = _bitmap.Height * 0.52;

			// Get the BitmapSource representation of the  initial the bitmap
			_bitmapSource = GetBitmapSource();

			// Initially set the source of the image control to the BitmapSource
			Source = _bitmapSource;

			// Kick off the initial animation
			StartAnimate();
		}

		// This is the method called when the UserControl is unloaded;
		// it stops the animation.
		private void AnimatedGIFControl_Unloaded(object sender, RoutedEventArgs e)
		{
			StopAnimate();
		}

		/// <summary>
		/// Start the Image Animation
		/// </summary>
		public void StartAnimate()
		{
			// ImageAnimator calls OnFrameChanged each time the current frame's delay elapses.
			// StopAnimate must pass this same handler to unregister it.
			System.Drawing.ImageAnimator.Animate(_bitmap, OnFrameChanged);
		}

		/// <summary>
		/// Stop the Image Animation
		/// </summary>
		public void StopAnimate()
		{
			System.Drawing.ImageAnimator.StopAnimate(_bitmap, OnFrameChanged);
		}

		/// <summary>
		/// This is the EventHandler for FrameChanged in ImageAnimator.
		/// </summary>
		private void OnFrameChanged(object sender, EventArgs e)
		{
			// Invoke blocks the animator thread until the UI thread has handled the frame, because
			// Source and InvalidateVisual must be used on the UI thread.
			Dispatcher.Invoke(new FrameUpdatedEventHandler(FrameUpdatedCallback));
		}

		/// <summary>
		/// Updates the BitmapSource object associated with the image control
		/// </summary>
		private void FrameUpdatedCallback()
		{
			// UpdateFrames moves the bitmap to the frame that is due now; without it, GetHbitmap
			// would keep returning the same frame.
			System.Drawing.ImageAnimator.UpdateFrames();
			
			if (_bitmapSource != null)
			{
				_bitmapSource.Freeze();
			}

			// A new BitmapSource is created for every frame instead of changing the old one.
			_bitmapSource = GetBitmapSource();
			Source = _bitmapSource;
			InvalidateVisual();
		}

		/// <summary>
		/// Get the BitmapSource representation of the  initial the bitmap
		/// </summary>
		private BitmapSource GetBitmapSource()
		{
			IntPtr hBitmap = IntPtr.Zero;

			try
			{
				// GetHbitmap creates a new GDI bitmap from the current frame. The finally block
				// deletes it even if the conversion throws.
				hBitmap = _bitmap.GetHbitmap();
				// Create the new BitmapSource that the Image control can bind to
				_bitmapSource = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty,
					BitmapSizeOptions.FromEmptyOptions());
			}
			finally
			{
				if (hBitmap != IntPtr.Zero)
					DeleteObject(hBitmap);
			}
			// The new source is stored in _bitmapSource here as well as returned.
			return _bitmapSource;
		}
	}
}
