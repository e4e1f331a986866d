/*
 * Trims a WAV stream by cutting a given number of seconds from its start and its end, and returns
 * a new in-memory WAV stream rewound to position zero. SubStream reads through NAudio's
 * WaveFileReader and copies the kept byte range in 1024-byte chunks to a WaveFileWriter. It
 * returns null when the input is null, when either length is negative, or when nothing would
 * remain.
 */
using System;
using System.IO;
using NAudio.Utils;
using NAudio.Wave;

namespace VeltaFen.Core.Audio
{
    public static class StreamExtensions
    {
        public static Stream SubStream(this Stream stream, float startRemovedLengthInSec, float endRemovedLengthInSec)
        {
            if (stream == null || startRemovedLengthInSec < 0 || endRemovedLengthInSec < 0)
                return null;
            stream.Position = 0;

            var wavReader = new WaveFileReader(stream);
            Stream trimmedStream = new MemoryStream();
            // IgnoreDisposeStream lets disposing the writer finish the WAV output without closing
            // trimmedStream.
            var wavWriter = new WaveFileWriter(new IgnoreDisposeStream(trimmedStream), wavReader.WaveFormat);

            var sampleRate = wavReader.WaveFormat.SampleRate;
            var startPos = (int) (startRemovedLengthInSec * sampleRate) * wavReader.WaveFormat.BlockAlign;
            // Example: cuts of 0.5 s and 0.25 s at 16000 Hz with a block of 2 give startPos 16000
            // and endRemovedBytes 24000 - 16000 = 8000.
            var endRemovedBytes = (int) ((startRemovedLengthInSec + endRemovedLengthInSec) * sampleRate) * wavReader.WaveFormat.BlockAlign - startPos;
            var endPos = wavReader.Length - endRemovedBytes;

            if (endPos > startPos)
            {
                wavReader.Position = startPos;
                byte[] buffer = new byte[1024];
                while (wavReader.Position < endPos)
                {
                    var bytesRequired = (int) (endPos - wavReader.Position);
                    var bytesToRead = Math.Min(bytesRequired, buffer.Length);
                    var bytesRead = wavReader.Read(buffer, 0, bytesToRead);
                    // A short read ends the copy early, so the output may be shorter than
                    // requested.
                    if (bytesRead <= 0) break;
                    wavWriter.Write(buffer, 0, bytesRead);
                }
                wavWriter.Flush();
                wavWriter?.Dispose();
                trimmedStream.Position = 0;
                return trimmedStream;
            }
            return null;
        }
      
       
    }
}
