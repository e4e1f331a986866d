/*
 * Converts raw PCM sample bytes at 8, 16 or 24 bits into a byte array of 32-bit floats scaled to
 * about -1.0..1.0, one float per sample. Each converter reads its samples in turn, scales them,
 * then copies the float's four bytes out through a Float2ByteTransfer overlay. The overlay writes
 * the bytes in the machine's native order. The 32-bit IEEE path does no work. An input whose
 * length is not a whole number of samples has its trailing bytes dropped.
 */
using System.Runtime.InteropServices;

namespace SingingTool.Library.Audio
{
    public class NAudioBitDepthConversionUtils
    {
        /// <summary>
        /// 2^23 is the divisor for 24-bit samples, so the lowest value -8388608 maps to exactly
        /// -1.0. Bit8MaxValue is the count of 8-bit levels, and half of it (128) is the unsigned
        /// midpoint.
        /// </summary>
        public static readonly int Int24MaxValue = 0x800000;
        public static readonly int Bit8MaxValue = 0x100;

        /// <summary>
        /// floatValue and the four byte fields share the same memory, so writing the float exposes
        /// its raw bytes without allocating.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        class Float2ByteTransfer
        {
            [FieldOffset(0)]
            public float floatValue;
            [FieldOffset(0)]
            public byte byteValue_0;
            [FieldOffset(1)]
            public byte byteValue_1;
            [FieldOffset(2)]
            public byte byteValue_2;
            [FieldOffset(3)]
            public byte byteValue_3;
        }

        /// <summary>
        /// Returns the same array instance, not a copy.
        /// </summary>
        public static byte[] Convert32BitIeeeToFloat(byte[] input)
        {
            return input;
        }

        public static byte[] Conver16BitToFloat(byte[] input)
        {
            Float2ByteTransfer t32 = new Float2ByteTransfer();

            // Integer division drops an odd trailing byte: 5 input bytes give 2 samples and 8
            // output bytes.
            var sampleCount = input.Length / 2;
            var output = new byte[sampleCount * 4];

            int outIndex = 0;
            for (int i = 0; i < sampleCount; i++)
            {
                var sanpleValue = System.BitConverter.ToInt16(input, i * 2);

                // Dividing by 32767 makes 32767 map to 1.0, while -32768 lands slightly below -1.0
                // (about -1.00003).
                t32.floatValue = sanpleValue / 32767.0f;

                output[outIndex++] = t32.byteValue_0;
                output[outIndex++] = t32.byteValue_1;
                output[outIndex++] = t32.byteValue_2;
                output[outIndex++] = t32.byteValue_3;
            }

            return output;
        }

        public static byte[] Convert24BitToFloat(byte[] input)
        {
            Float2ByteTransfer t32 = new Float2ByteTransfer();

            var sampleCount = input.Length / 3;
            var output = new byte[sampleCount * 4];

            int outIndex = 0;
            for (int i = 0; i < sampleCount; i++)
            {
                var startIndex = i * 3;
                // The top byte is cast to sbyte so the shift sign-extends it: bytes 00 00 80 give
                // -128 << 16 = -8388608, which maps to -1.0, and bytes FF FF 7F give 8388607,
                // about 0.99999988.
                var sanpleValue = (((((sbyte)input[startIndex + 2]) << 16)) | (((int)(input[startIndex + 1]) << 8)) | input[startIndex]);

                t32.floatValue = (float)sanpleValue / Int24MaxValue;

                output[outIndex++] = t32.byteValue_0;
                output[outIndex++] = t32.byteValue_1;
                output[outIndex++] = t32.byteValue_2;
                output[outIndex++] = t32.byteValue_3;
            }

            return output;
        }

        public static byte[] Convert8BitToFloat(byte[] input)
        {
            Float2ByteTransfer t32 = new Float2ByteTransfer();

            var inputSize = input.Length;
            // Each input byte is one sample, so the output is four times the input length.
            var output = new byte[inputSize * 4];

            int outIndex = 0;
            for (int i = 0; i < inputSize; i++)
            {
                // 8-bit samples are unsigned around 128: 0 gives -1.0 and 255 about 0.992.
                t32.floatValue = (input[i] - Bit8MaxValue / 2) / (float)(Bit8MaxValue / 2);

                output[outIndex++] = t32.byteValue_0;
                output[outIndex++] = t32.byteValue_1;
                output[outIndex++] = t32.byteValue_2;
                output[outIndex++] = t32.byteValue_3;
            }

            return output;
        }
    }
}
