/*
 * Converts a LineParam to bytes and back: a 32-bit node count, then each node's Pos and Value.
 * Unpack reads every field back as a 32-bit integer and pushes the nodes in their stored order,
 * without sorting them.
 */
using System.IO;
using System.Text;

namespace SingingTool.Model.Line {
    public static class LineParamBinaryPackager {
        public static byte[] Pack(LineParam line) {
            byte[] buf;
            using (MemoryStream stream = new MemoryStream()) {
                using (BinaryWriter writer = new BinaryWriter(stream, System.Text.Encoding.Unicode)) {
                    writer.Write(line.Length());
                    for (var itNode = line.Begin; itNode != line.End; itNode = itNode.Next) {
                        writer.Write(itNode.Value.Pos);
                        writer.Write(itNode.Value.Value);
                    }
                }
                stream.Flush();
                // GetBuffer returns the stream's whole internal array, which can be longer than
                // what was written; Unpack stops after the stored count, so the extra bytes are
                // never read.
                buf = stream.GetBuffer();
            }
            return buf;
        }

        /// <summary>
        /// 会先清空lineParam再读取
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="lineParam"></param>
        public static void Unpack(byte[] bytes, LineParam lineParam) {
            // Clearing first leaves the target with only its sentinel. An array shorter than its
            // stored count makes BinaryReader throw partway through.
            lineParam.Clear();
            using (MemoryStream stream = new MemoryStream(bytes)) {
                using (BinaryReader reader = new BinaryReader(stream, System.Text.Encoding.Unicode)) {
                    int length = reader.ReadInt32();
                    for (int i = 0; i < length; i++) {
                        int pos = reader.ReadInt32();
                        int value = reader.ReadInt32();
                        lineParam.PushBack(new LineParamNode(pos, value));
                    }
                }
            }
        }

        public static LineParam Unpack(byte[] bytes) {
            var line = new LineParam();
            Unpack(bytes, line);
            return line;
        }
    }
}
