/*
 * Wraps a native vocoder handle from the WLWV library and forwards synthesis calls to it. The
 * constructor creates the handle, each instance method passes it to the matching native function,
 * and Dispose or the finalizer deletes it. A caller starts synthesis with a DoSynth overload,
 * which differ only in whether buffers arrive as managed arrays or raw pointers with byte sizes.
 * The caller can then poll IsSynthComplete, read GetValidEndSampleIndex, or call StopSynth.
 * CalcSampleSize turns a frame count into a sample count from the fixed rate and frame length.
 */
using System;
using System.Runtime.InteropServices;

namespace WLWV.Core
{
  public class WorldVocoder : IDisposable
  {
    /// <summary>
    /// Handle returned by NewVocoder, passed as the first argument to every native call and
    /// released in Dispose.
    /// </summary>
    private nint _vocoder = nint.Zero;
    /// <summary>
    /// Set after the handle is deleted so that later Dispose calls skip DeleteVocoder.
    /// </summary>
    private bool _disposed = false;

    // Import C language functions.
    [DllImport("WLWV", CharSet = CharSet.Unicode)]
    internal extern static nint NewVocoder();

    [DllImport("WLWV", CharSet = CharSet.Unicode)]
    internal extern static void DeleteVocoder(nint vocoder);

    [DllImport("WLWV", CharSet = CharSet.Unicode)]
    internal extern static void DoSynthProcess(nint vocoder, nint serializedParamBuf, int serializedParamBufSize, nint waveBuf, int waveBufByteSize, int allFrameCount, int startFromFrameIndex);

    [DllImport("WLWV", CharSet = CharSet.Unicode)]
    internal extern static void StopSynth(nint vocoder);

    [DllImport("WLWV", CharSet = CharSet.Unicode)]
    internal extern static bool IsSynthComplete(nint vocoder);

    [DllImport("WLWV", CharSet = CharSet.Unicode)]
    internal extern static int GetValidEndSampleIndex(nint vocoder);

    public WorldVocoder()
    {
      try
      {
        _vocoder = NewVocoder();
      }
      catch (Exception err)
      {
        throw err;
      }
    }

    ~WorldVocoder()
    {
      this.Dispose(false);
    }

    /// <summary>
    /// Both the public Dispose and the finalizer arrive here, and the disposing flag is not
    /// consulted, so either path deletes the handle.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (!this._disposed)
      {
        // Dispose unmanaged resources.
        DeleteVocoder(this._vocoder);
        _disposed = true;
      }
    }

    public void Dispose()
    {
      this.Dispose(true);
      // The handle is already deleted, so the finalizer has nothing left to do.
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// The array lengths are passed as the byte sizes of the two buffers.
    /// </summary>
    public void DoSynth(byte[] serializedParamBuf, byte[] waveBuf, int allFrameCount, int startFromFrameIndex)
    {
      // Get ptrs from the addresses of the target objects.
      IntPtr paramBufPtr = Marshal.UnsafeAddrOfPinnedArrayElement(serializedParamBuf, 0);
      IntPtr waveBufPtr = Marshal.UnsafeAddrOfPinnedArrayElement(waveBuf, 0);

      DoSynthProcess(_vocoder, paramBufPtr, serializedParamBuf.Length, waveBufPtr, waveBuf.Length, allFrameCount, startFromFrameIndex);
    }

    public void DoSynth(byte[] serializedParamBuf, nint waveBufPtr, int waveBufByteSize, int allFrameCount, int startFromFrameIndex)
    {
      // Get a ptr from the address of the target object.
      IntPtr paramBufPtr = Marshal.UnsafeAddrOfPinnedArrayElement(serializedParamBuf, 0);

      DoSynthProcess(_vocoder, paramBufPtr, serializedParamBuf.Length, waveBufPtr, waveBufByteSize, allFrameCount, startFromFrameIndex);
    }

    /// <summary>
    /// Both pointers and their sizes go to the native call unchecked.
    /// </summary>
    public void DoSynth(nint paramBufPtr, int paramBufLength, nint waveBufPtr, int waveBufByteSize, int allFrameCount, int startFromFrameIndex)
    {
      DoSynthProcess(_vocoder, paramBufPtr, paramBufLength, waveBufPtr, waveBufByteSize, allFrameCount, startFromFrameIndex);
    }

    public void StopSynth()
    {
      StopSynth(_vocoder);
    }

    public bool IsSynthComplete()
    {
      return IsSynthComplete(_vocoder);
    }

    public int GetValidEndSampleIndex()
    {
      return GetValidEndSampleIndex(_vocoder);
    }

    public int SampleRate { get; } = 48000;
    public int FrameTimeInMs { get; } = 5;

    /// <summary>
    /// For 200 frames, 200 * 48000 * 5 / 1000.0 is 48000.0, and adding 0.5 before truncation rounds
    /// non-negative results to the nearest sample, giving 240 samples per 5 ms frame.
    /// </summary>
    public long CalcSampleSize(long allFrameCount)
    {
      return (long)(allFrameCount * this.SampleRate * this.FrameTimeInMs / 1000.0 + 0.5);
    }
  }
}
