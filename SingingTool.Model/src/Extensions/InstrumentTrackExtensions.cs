/*
 * Loads an audio file into an InstrumentTrack. InstrumentFileReadUtil.Load supplies the raw sample
 * bytes, the wave format and the sample count. The bytes are then wrapped in an
 * OffsetWaveChannel32 as IEEE float audio with the file's rate and channel count. The track keeps
 * both the raw buffer and that wrapper. A missing buffer or format, or a wrapper that cannot be
 * built, gives null instead of a track, while exceptions thrown by Load itself are not caught
 * here.
 */
using NAudio.Wave;
using SingingTool.Library.Audio;
using System;

namespace SingingTool.Model.Extensions {
    public static class InstrumentTrackExtensions {
        /// <summary>
        /// 读取一个wav文件得到它的对象
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static InstrumentTrack BuildInstrumentTrack(string filePath) {
            string trackName = System.IO.Path.GetFileNameWithoutExtension(filePath);
            //使用NAudio加载wav文件,并使用IeeeFloat格式来读取,这样便于后续的编辑
            InstrumentTrack instrTrack = null;
            byte[] waveByteBuf = null;
            WaveFormat waveFormat = null;
            int sampleCount;
            //获取wav文件的三个关键参数：波形二进制数据，波形格式，样本数目
            InstrumentFileReadUtil.Load(filePath, out waveByteBuf, out waveFormat, out sampleCount);
            {
                if (waveFormat != null && waveByteBuf != null) {
                    var offsetWaveChannel32 = InstrumentTrackExtensions.BuildInstrumentTrackOffsetWaveChannel32(
                        waveByteBuf, waveFormat.Channels, waveFormat.SampleRate);
                    if (offsetWaveChannel32 != null) {
                        instrTrack = new InstrumentTrack();
                        instrTrack.InstrumentFilePath = filePath;
                        instrTrack.SampleRate = waveFormat.SampleRate;
                        instrTrack.ChannelCount = waveFormat.Channels;
                        instrTrack.SampleCount = sampleCount;
                        instrTrack.Name = trackName;
                        instrTrack.WaveByteBuf = waveByteBuf;
                        instrTrack.OffsetWaveChannel32 = offsetWaveChannel32;
                    }
                }
            }
            return instrTrack;
        }

        public static OffsetWaveChannel32 BuildInstrumentTrackOffsetWaveChannel32(
            byte[] dataBuf, int channelCount, int sampleRate) {
            OffsetWaveChannel32 useWaveProvider = null;
            try {
                // The bytes are read as 32-bit float samples whatever the source encoding was, so
                // the buffer must already hold float data; a null buffer or an invalid rate or
                // channel count throws inside the try and yields null.
                WaveFormat theWaveFormat = WaveFormat.CreateIeeeFloatWaveFormat(sampleRate, channelCount);
                useWaveProvider = new OffsetWaveChannel32(new RawSourceWaveStream(dataBuf, 0, dataBuf.Length, theWaveFormat));
            } catch (System.Exception) {
                useWaveProvider = null;
            }
            return useWaveProvider;
        }
    }
}
