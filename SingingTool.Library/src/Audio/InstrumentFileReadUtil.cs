using System;
using System.IO;
using NAudio.Wave;

namespace SingingTool.Library.Audio
{
    /// <summary>
    /// Loads an accompaniment file (wav, aiff, or mp3 where Windows can decode it) as 32-bit float
    /// samples.
    /// </summary>
    public static class InstrumentFileReadUtil
    {
        /// <summary>
        /// Gives the float bytes, a float format with the file's rate and channels, and the frame
        /// count. When the file cannot be read, or its sample format is not 8, 16 or 24 bit PCM or
        /// 32 bit float, the buffer and the format are null.
        /// </summary>
        public static void Load(string filePath, out byte[] waveByteBuf, out WaveFormat waveFormat, out int sampleCount)
        {
            waveByteBuf = null;
            waveFormat = null;
            sampleCount = 0;
            try
            {
                using (WaveStream reader = OpenReader(filePath))
                using (var raw = new MemoryStream())
                {
                    var format = reader.WaveFormat;
                    // Readers take whole blocks only.
                    var block = new byte[format.BlockAlign * 4096];
                    int read;
                    while ((read = reader.Read(block, 0, block.Length)) > 0)
                    {
                        raw.Write(block, 0, read);
                    }
                    byte[] floatBytes = null;
                    if (format.Encoding == WaveFormatEncoding.IeeeFloat && format.BitsPerSample == 32)
                    {
                        floatBytes = NAudioBitDepthConversionUtils.Convert32BitIeeeToFloat(raw.ToArray());
                    }
                    else if (format.Encoding == WaveFormatEncoding.Pcm)
                    {
                        switch (format.BitsPerSample)
                        {
                            case 8: floatBytes = NAudioBitDepthConversionUtils.Convert8BitToFloat(raw.ToArray()); break;
                            case 16: floatBytes = NAudioBitDepthConversionUtils.Conver16BitToFloat(raw.ToArray()); break;
                            case 24: floatBytes = NAudioBitDepthConversionUtils.Convert24BitToFloat(raw.ToArray()); break;
                        }
                    }
                    if (floatBytes != null)
                    {
                        waveByteBuf = floatBytes;
                        waveFormat = WaveFormat.CreateIeeeFloatWaveFormat(format.SampleRate, format.Channels);
                        sampleCount = floatBytes.Length / 4 / format.Channels;
                    }
                }
            }
            catch (Exception)
            {
                waveByteBuf = null;
                waveFormat = null;
            }
        }

        private static WaveStream OpenReader(string filePath)
        {
            string extension = Path.GetExtension(filePath).ToLowerInvariant();
            if (extension == ".mp3")
            {
                return new Mp3FileReaderBase(filePath, format => new AcmMp3FrameDecompressor(format));
            }
            if (extension == ".aiff" || extension == ".aif")
            {
                return new AiffFileReader(filePath);
            }
            return new WaveFileReader(filePath);
        }
    }
}
