/*
 * Female and Male carry the protobuf names FEMALE and MALE; the default is Female.
 */
using Google.Protobuf.Reflection;

namespace VeltaFen.Core.Music
{
    public enum Gender
    {
        [OriginalName("FEMALE")]
        Female,

        [OriginalName("MALE")]
        Male,
    }
}
