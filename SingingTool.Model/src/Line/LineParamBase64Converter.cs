/*
 * Wraps LineParamBinaryPackager bytes in a Base64 string and back, so a line can be kept as text;
 * FromBase64 always returns a new LineParam.
 */
using System;

namespace SingingTool.Model.Line {
    public static class LineParamBase64Converter {
        public static string ToBase64(LineParam line) {
            var bytes = LineParamBinaryPackager.Pack(line);
            return Convert.ToBase64String(bytes);
        }

        public static LineParam FromBase64(string base64String) {
            var bytes = Convert.FromBase64String(base64String);
            return LineParamBinaryPackager.Unpack(bytes);
        }
    }
}
