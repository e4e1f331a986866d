/*
 * Draws with Direct2D into a shareable Direct3D 11 texture and shows that texture in WPF through a
 * D3DImage, whose back buffer is a Direct3D 9Ex surface opened on the same shared handle. Loading,
 * resizing and a session switch call EnsureDeviceContext, which rebuilds every DirectX object when
 * the readiness check fails, and then ask for a repaint. OnRender either draws on the UI thread
 * or, in async mode, runs the subclass's DoRender on a worker task and marks the image dirty
 * afterwards. In async mode the _isDrawing and _needRender flags decide whether a pass starts a
 * draw or only presents the last frame.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using Microsoft.Win32;
using SharpDX;
using SharpDX.Direct2D1;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.Direct3D9;
using SharpDX.DXGI;
using Format = SharpDX.DXGI.Format;
using Device = SharpDX.Direct3D11.Device;
using Surface = SharpDX.DXGI.Surface;
using Factory = SharpDX.Direct2D1.Factory;
using PixelFormat = SharpDX.Direct2D1.PixelFormat;
using AlphaMode = SharpDX.Direct2D1.AlphaMode;
using Usage = SharpDX.Direct3D9.Usage;
using SwapEffect = SharpDX.Direct3D9.SwapEffect;
using PresentParameters = SharpDX.Direct3D9.PresentParameters;

namespace SingingTool.Library.UI
{
    /// <summary>
    /// Subclasses supply the drawing and the error handler. Calling Dispose releases the DirectX
    /// objects and removes the static session event handler.
    /// </summary>
    public abstract class FastRenderView : FrameworkElement, IDisposable
    {
        /// <summary>
        /// Pixel size of the current render target. It is reset to zero after a failed build, so
        /// the readiness check then fails.
        /// </summary>
        private int _contextWidth;

        private int _contextHeight;

        private Texture _3d9Texture;

        private Texture2D _texture2D;

        private Surface _surface;

        private Direct3DEx _d3dEx;

        private DeviceEx _deviceEx;

        /// <summary>
        /// Level-0 surface of _3d9Texture. Its native pointer is set as the D3DImage back buffer
        /// and is compared with it in IsRenderStuffReadyToWork.
        /// </summary>
        private SharpDX.Direct3D9.Surface _3d9Surface;

        /// <summary>
        /// Direct2D target wrapping the DXGI surface of _texture2D; DoRender draws into it.
        /// </summary>
        private RenderTarget _deviceContext;

        private Device _device;

        /// <summary>
        /// Set while an async draw is running, so AsyncRendering does not start a second one.
        /// </summary>
        private bool _isDrawing;

        /// <summary>
        /// Set only after CreateAndBindTargets has produced a render target.
        /// </summary>
        private bool _isDeviceContextReadyToWork;

        private bool _disposed;

        /// <summary>
        /// Picks AsyncRender or Render in OnRender, and makes InvalidateVisual also start a
        /// background draw.
        /// </summary>
        private bool _asyncRenderMode;

        protected abstract void DoRender(RenderTarget renderTarget);

        protected abstract void HandleRenderException(Exception e);
        
        ~FastRenderView()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The _disposed flag makes repeated calls do nothing. Both the finalizer and Dispose()
        /// unhook the event and release the DirectX objects.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            // SystemEvents is static, so its handler keeps this view reachable until it is
            // removed.
            SystemEvents.SessionSwitch -= SystemEvents_SessionSwitch;
            DisposeDxRenderStuff();
            _disposed = true;
        }

        public bool IsAsyncRenderMode
        {
            get
            {
                return _asyncRenderMode;
            }
            set
            {
                _asyncRenderMode = value;
            }
        }

        private D3DImage _d3DImg = new D3DImage();

        /// <summary>
        /// In async mode, false means a finished background frame is waiting to be shown, so the
        /// next OnRender only presents it. It starts true so that the first pass draws.
        /// </summary>
        private bool _needRender = true;
        /// <summary>
        /// Created once per view and reused by every rebuilt render target; DisposeDxRenderStuff
        /// does not release it.
        /// </summary>
        private Factory _d2DFactory = new Factory();

        protected FastRenderView()
        {
            Loaded += FastRenderView_Loaded;
            SizeChanged += FastRenderView_SizeChanged;
            SystemEvents.SessionSwitch += SystemEvents_SessionSwitch;
            // Unloaded removes the handler and Loaded adds it again, so a view that is reloaded
            // comes back subscribed.
            Unloaded += (s, e) => SystemEvents.SessionSwitch -= SystemEvents_SessionSwitch;
        }

        /// <summary>
        /// After a user session switch, waits 600 ms on the UI thread, then rebuilds the context if
        /// needed and repaints. Invoke returns at the first await of the async lambda, so the
        /// helper thread ends while the delay continues on the dispatcher.
        /// </summary>
        private void SystemEvents_SessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            new Thread(() =>
            {
                Dispatcher.Invoke(async () =>
                {
                    await Task.Delay(600);
                    EnsureDeviceContext();
                    InvalidateVisual();
                });
            }).Start();
        }

        protected Factory D2DFactory
        {
            get
            {
                return _d2DFactory;
            }
        }

        private void FastRenderView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            EnsureDeviceContext();
            InvalidateVisual();
        }

        private void FastRenderView_Loaded(object sender, RoutedEventArgs e)
        {
            // Removing before adding leaves a single subscription, even though the constructor
            // already subscribed.
            SystemEvents.SessionSwitch -= SystemEvents_SessionSwitch;
            SystemEvents.SessionSwitch += SystemEvents_SessionSwitch;
            EnsureDeviceContext();
            InvalidateVisual();
        }

        private static class NativeMethods
        {
            [System.Runtime.InteropServices.DllImport("user32.dll")]
            public static extern IntPtr GetDesktopWindow();
        }

        /// <summary>
        /// The fields are not cleared here; EnsureDeviceContext calls CreateAndBindTargets right
        /// afterwards, which assigns all of them again.
        /// </summary>
        private void DisposeDxRenderStuff()
        {
            _deviceContext?.Dispose();
            _3d9Texture?.Dispose();
            _texture2D?.Dispose();
            _device?.Dispose();
            _surface?.Dispose();
            _d3dEx?.Dispose();
            _deviceEx?.Dispose();
            _3d9Surface?.Dispose();
        }

        private bool IsRenderStuffReadyToWork()
        {
            // True only after a successful build, with the key objects present and the target at
            // least as large as the element. For example, a 401x301 context gives false once the
            // element grows to 450 wide, which forces a rebuild.
            bool result = _isDeviceContextReadyToWork
                   && (_deviceContext != null)
                   && (_3d9Texture != null)
                   && _device != null
                   && (_contextWidth >= ActualWidth)
                   && (_contextHeight >= ActualHeight);

            // Reads a non-public pointer field of the D3DImage by reflection. Single throws if the
            // field is missing, and every caller runs this inside a try block.
            var pSurfaceUnsafeFieldInfo = _d3DImg.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Single(pi => pi.Name == "_pUserSurfaceUnsafe");

            var userSurfacePointer = pSurfaceUnsafeFieldInfo.GetValue(_d3DImg);

            // A zero pointer means the image has no back buffer bound, so the context must be
            // rebuilt.
            if (long.Parse(userSurfacePointer.ToString()) == 0)
            {
                result = false;
            }
            else if (_3d9Surface != null)
            {
                // The pointers are compared as strings. A mismatch means the image holds a surface
                // other than the one this view renders into.
                if (userSurfacePointer.ToString() != _3d9Surface.NativePointer.ToString())
                {
                    result = false;
                }
            }

            return result;
        }

        private void EnsureDeviceContext()
        {
            try
            {
                if (!IsRenderStuffReadyToWork())
                {
                    // Nothing is built at zero size; the next size change tries again.
                    if (ActualWidth <= 0 || ActualHeight <= 0)
                    {
                        return;
                    }
                    DisposeDxRenderStuff();
                    _deviceContext = null;
                    // The extra pixel covers the fraction the cast drops, and 100 is the minimum.
                    // ActualWidth 250.6 gives 251, and 40 gives 100.
                    var newWidth = Math.Max((int)ActualWidth + 1, 100);
                    var newHeigth = Math.Max((int)ActualHeight + 1, 100);
                    CreateAndBindTargets(newWidth, newHeigth);
                    // A missing render target is turned into an exception so it takes the same
                    // recovery path as a failed build.
                    if (_deviceContext == null)
                    {
                        throw new Exception();
                    }
                    _contextWidth = newWidth;
                    _contextHeight = newHeigth;
                    _isDeviceContextReadyToWork = true;
                }
            }
            catch (Exception e)
            {
                // Zero sizes make the next readiness check fail, so the next pass tries a full
                // rebuild. Only a context that was working gets a posted repaint, so a build that
                // keeps failing is retried on the next repaint instead of in an endless loop. The
                // repaint is posted from a new thread, so only that thread waits on
                // Dispatcher.Invoke.
                bool wasReadyToWork = _isDeviceContextReadyToWork;
                _contextWidth = 0;
                _contextHeight = 0;
                _isDeviceContextReadyToWork = false;
                _deviceContext = null;
                HandleRenderException(e);
                if (wasReadyToWork)
                {
                    new Thread(() =>
                    {
                        Dispatcher.Invoke(() =>
                        {
                            InvalidateVisual();
                        });
                    }).Start();
                }
            }
        }
        /// <summary>
        /// Each rebuild creates a new Direct3D 11 device and a shareable BGRA texture, wraps its
        /// DXGI surface in a Direct2D target, then opens the same texture on Direct3D 9Ex for the
        /// D3DImage.
        /// </summary>
        private void CreateAndBindTargets(int width, int height)
        {
            // The Shared option gives the texture a handle that Direct3D 9 can open. B8G8R8A8 maps
            // to A8R8G8B8 in TranslateFormat, and the BgraSupport flag below lets Direct2D draw on
            // the device.
            var texDesc = new Texture2DDescription()
            {
                BindFlags = BindFlags.RenderTarget | BindFlags.ShaderResource,
                Format = Format.B8G8R8A8_UNorm,
                Width = width,
                Height = height,
                MipLevels = 1,
                SampleDescription = new SampleDescription(1, 0),
                Usage = ResourceUsage.Default,
                OptionFlags = ResourceOptionFlags.Shared,
                CpuAccessFlags = CpuAccessFlags.None,
                ArraySize = 1
            };

            var device = new Device(DriverType.Hardware, DeviceCreationFlags.BgraSupport);
            _device = device;

            _texture2D = new Texture2D(device, texDesc);
            _surface = _texture2D.QueryInterface<Surface>();

            // Unknown takes the format from the surface itself; alpha is premultiplied.
            var rtp = new RenderTargetProperties(new PixelFormat(SharpDX.DXGI.Format.Unknown, AlphaMode.Premultiplied));
            _deviceContext = new RenderTarget(D2DFactory, _surface, rtp);

            SetTexture2D(_texture2D);

            device.ImmediateContext.Rasterizer.SetViewport(0, 0, width, height);
        }
        
        /// <summary>
        /// The handlers in this class call this method. In async mode it also starts a background
        /// draw and schedules another WPF repaint 100 ms later; in both modes it asks WPF for a
        /// repaint at once.
        /// </summary>
        public void InvalidateVisual()
        {
            if (IsAsyncRenderMode)
            {
                AsyncRendering();
                new Thread(() =>
                {
                    Dispatcher.Invoke(async () =>
                    {
                        // Invoke returns at this await, so the helper thread ends while the delay
                        // runs on the dispatcher.
                        await Task.Delay(100);
                        base.InvalidateVisual();
                    });
                }).Start();
            }
            base.InvalidateVisual();
        }

        /// <summary>
        /// The render pipeline
        /// </summary>                
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            if (IsAsyncRenderMode)
            {
                AsyncRender(drawingContext);
            }
            else
            {
                Render(drawingContext);
            }


        }

        /// <summary>
        /// Draws synchronously on the UI thread, then marks the whole image dirty and places it in
        /// the drawing context.
        /// </summary>
        private void Render(DrawingContext drawingContext)
        {
            EnsureDeviceContext();
            try
            {
                if (IsRenderStuffReadyToWork())
                {
                    _deviceContext.BeginDraw();
                    // The user defined drawing stage
                    DoRender(_deviceContext);
                    _deviceContext.EndDraw();

                    // Submits the queued Direct3D 11 commands so the Direct3D 9 surface sharing
                    // the texture holds the finished frame.
                    _device.ImmediateContext.Flush();

                    _d3DImg.Lock();

                    // Invalidate the updated region
                    _d3DImg.AddDirtyRect(new Int32Rect(0, 0, _d3DImg.PixelWidth, _d3DImg.PixelHeight));

                    _d3DImg.Unlock();

                    // Drawn at the texture's pixel size, which is at least one unit larger than
                    // the element because of the padding in EnsureDeviceContext.
                    drawingContext.DrawImage(_d3DImg, new Rect(new Size(_d3DImg.PixelWidth, _d3DImg.PixelHeight)));
                }

            }
            catch (Exception e)
            {
                HandleRenderException(e);
            }

        }

        /// <summary>
        /// Presents the current back buffer on every pass. When a background frame has just
        /// finished (_needRender false), it only shows that frame and sets the flag again;
        /// otherwise it shows the older frame and starts a new draw.
        /// </summary>
        private void AsyncRender(DrawingContext drawingContext)
        {
            if (!_needRender)
            {
                _d3DImg.Lock();
                drawingContext.DrawImage(_d3DImg,
                    new Rect(new Size(_d3DImg.PixelWidth, _d3DImg.PixelHeight)));
                _d3DImg.Unlock();
                _needRender = true;
                return;
            }
            _d3DImg.Lock();
            drawingContext.DrawImage(_d3DImg,
                new Rect(new Size(_d3DImg.PixelWidth, _d3DImg.PixelHeight)));
            _d3DImg.Unlock();
            AsyncRendering();

        }
        
        /// <summary>
        /// Runs on the UI thread up to the await. DoRender runs on a thread-pool task, and the
        /// continuation resumes on the dispatcher to mark the image dirty.
        /// </summary>
        private async void AsyncRendering()
        {
            EnsureDeviceContext();
            try
            {
                // Skips the draw while one is running or while a finished frame has not been shown
                // yet.
                if (IsRenderStuffReadyToWork() && !_isDrawing && _needRender)
                {
                    _isDrawing = true;
                    await Task.Run(() =>
                    {
                        _deviceContext.BeginDraw();
                        // The user defined drawing stage
                        DoRender(_deviceContext);
                        _deviceContext.EndDraw();

                        _device.ImmediateContext.Flush();
                    });

                    _d3DImg.Lock();

                    // Invalidate the updated region
                    _d3DImg.AddDirtyRect(new Int32Rect(0, 0, _d3DImg.PixelWidth, _d3DImg.PixelHeight));

                    _d3DImg.Unlock();
                    _isDrawing = false;
                    _needRender = false;
                    // Calls the base method directly, so this repaint only presents the new frame
                    // and does not start another draw.
                    base.InvalidateVisual();
                }
            }
            catch (Exception e)
            {
                // Resets both flags so a later pass can draw again. Exceptions from DoRender reach
                // this block because await rethrows them.
                _needRender = true;
                _isDrawing = false;
                HandleRenderException(e);
                base.InvalidateVisual();
            }
        }


        /// <summary>
        /// Set the target to render
        /// </summary>        
        private void SetTexture2D(Texture2D texture2D)
        {
            // Opens the Direct3D 11 texture on a Direct3D 9Ex device through its shared handle,
            // and binds the resulting surface as the D3DImage back buffer.
            var format = TranslateFormat(texture2D);
            var handle = GetSharedHandle(texture2D);
            var parameters = GetPresentParameters();

            // FpuPreserve stops Direct3D 9 from changing the floating-point precision of the
            // calling thread.
            var flags = CreateFlags.HardwareVertexProcessing | CreateFlags.FpuPreserve;
            _d3dEx = new Direct3DEx();
            // Uses adapter 0 and no focus window; the present parameters name the desktop window.
            _deviceEx = new DeviceEx(_d3dEx, 0, DeviceType.Hardware, IntPtr.Zero, flags, parameters);

            // Open the surface texture
            _3d9Texture = new Texture(_deviceEx, texture2D.Description.Width, texture2D.Description.Height, 1, Usage.RenderTarget, format, Pool.Default, ref handle);
            _3d9Surface = _3d9Texture.GetSurfaceLevel(0);
            // SetBackBuffer is called between Lock and Unlock, as D3DImage requires.
            _d3DImg.Lock();
            _d3DImg.SetBackBuffer(D3DResourceType.IDirect3DSurface9, _3d9Surface.NativePointer);
            _d3DImg.Unlock();
        }

        private static PresentParameters GetPresentParameters()
        {
            return new PresentParameters
            {
                Windowed = true,
                SwapEffect = SwapEffect.Discard,
                DeviceWindowHandle = NativeMethods.GetDesktopWindow(),
                PresentationInterval = PresentInterval.Default
            };
        }

        private IntPtr GetSharedHandle(Texture2D texture)
        {
            // The temporary DXGI interface is released after the handle is read; the handle
            // belongs to the texture.
            using (var resource = texture.QueryInterface<SharpDX.DXGI.Resource>())
            {
                return resource.SharedHandle;
            }
        }

        private static SharpDX.Direct3D9.Format TranslateFormat(Texture2D texture)
        {
            // Maps DXGI formats to the Direct3D 9 formats that name the channels in reverse order;
            // any other format gives Unknown. CreateAndBindTargets only uses B8G8R8A8.
            switch (texture.Description.Format)
            {
                case Format.R10G10B10A2_UNorm:
                    return SharpDX.Direct3D9.Format.A2B10G10R10;

                case Format.R16G16B16A16_Float:
                    return SharpDX.Direct3D9.Format.A16B16G16R16F;

                case Format.B8G8R8A8_UNorm:
                    return SharpDX.Direct3D9.Format.A8R8G8B8;
            }
            return SharpDX.Direct3D9.Format.Unknown;
        }



    }
}
