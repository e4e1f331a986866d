// Stand-in for SharpDX.Direct3D9 (not served), which wraps the Direct3D 9 device that WPF's
// D3DImage shows. Only the members that FastRenderView calls; no device is created, and the
// surface has no native pointer, so the image stays blank.
using System;

namespace SharpDX.Direct3D9
{
    public enum Format { Unknown, A8R8G8B8, A2B10G10R10, A16B16G16R16F }

    public enum Usage { RenderTarget }

    public enum Pool { Default }

    public enum DeviceType { Hardware }

    public enum SwapEffect { Discard }

    public enum PresentInterval { Default }

    [Flags]
    public enum CreateFlags { HardwareVertexProcessing = 0x40, FpuPreserve = 0x2 }

    public class PresentParameters
    {
        public bool Windowed { get; set; }
        public SwapEffect SwapEffect { get; set; }
        public IntPtr DeviceWindowHandle { get; set; }
        public PresentInterval PresentationInterval { get; set; }
    }

    public class Direct3DEx : IDisposable
    {
        public void Dispose() { }
    }

    public class DeviceEx : IDisposable
    {
        public DeviceEx(Direct3DEx direct3D, int adapter, DeviceType deviceType, IntPtr controlHandle, CreateFlags createFlags, params PresentParameters[] presentParameters) { }

        public void Dispose() { }
    }

    public class Surface : IDisposable
    {
        public IntPtr NativePointer => IntPtr.Zero;

        public void Dispose() { }
    }

    public class Texture : IDisposable
    {
        public Texture(DeviceEx device, int width, int height, int levelCount, Usage usage, Format format, Pool pool, ref IntPtr sharedHandle) { }

        public Surface GetSurfaceLevel(int level) => new Surface();

        public void Dispose() { }
    }
}
