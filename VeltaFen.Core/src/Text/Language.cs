/*
 * Lists languages with explicit, non-contiguous integer values and a protobuf OriginalName on each
 * member. The protobuf JSON formatter and parser use the OriginalName text instead of the C#
 * member name. Because the numbers are fixed, stored or transmitted integers depend on them, and
 * reordering members does not change any value.
 */
using Google.Protobuf.Reflection;

namespace VeltaFen.Core.Text
{
    public enum Language
    {
        /// <summary>
        /// Neutral is 0, so an unset Language field reads as Neutral.
        /// </summary>
        [OriginalName("Neutral")]
        Neutral = 0,
        [OriginalName("ArSA")]
        ArSa = 1025,
        [OriginalName("BgBG")]
        BgBg = 1026,
        [OriginalName("CaES")]
        CaEs = 1027,
        [OriginalName("ZhTW")]
        ZhTw = 1028,
        [OriginalName("CsCZ")]
        CsCz = 1029,
        [OriginalName("DaDK")]
        DaDk = 1030,
        [OriginalName("DeDE")]
        DeDe = 1031,
        [OriginalName("ElGR")]
        ElGr = 1032,
        /// <summary>
        /// OriginalName differs from the member name only in letter case: "EnUS" against EnUs.
        /// </summary>
        [OriginalName("EnUS")]
        EnUs = 1033,
        /// <summary>
        /// There are gaps between values: 1034 has no member, so casting it gives an undefined
        /// Language that Enum.IsDefined rejects.
        /// </summary>
        [OriginalName("FiFI")]
        FiFi = 1035,
        [OriginalName("FrFR")]
        FrFr = 1036,
        [OriginalName("HeIL")]
        HeIl = 1037,
        [OriginalName("HuHU")]
        HuHu = 1038,
        [OriginalName("ItIT")]
        ItIt = 1040,
        [OriginalName("JaJP")]
        JaJp = 1041,
        [OriginalName("KoKR")]
        KoKr = 1042,
        [OriginalName("NlNL")]
        NlNl = 1043,
        [OriginalName("NbNO")]
        NbNo = 1044,
        [OriginalName("PlPL")]
        PlPl = 1045,
        [OriginalName("PtBR")]
        PtBr = 1046,
        [OriginalName("RoRO")]
        RoRo = 1048,
        [OriginalName("RuRU")]
        RuRu = 1049,
        [OriginalName("HrHR")]
        HrHr = 1050,
        [OriginalName("SkSK")]
        SkSk = 1051,
        [OriginalName("SvSE")]
        SvSe = 1053,
        [OriginalName("ThTH")]
        ThTh = 1054,
        [OriginalName("TrTR")]
        TrTr = 1055,
        [OriginalName("UrPK")]
        UrPk = 1056,
        [OriginalName("IdID")]
        IdId = 1057,
        [OriginalName("UkUA")]
        UkUa = 1058,
        [OriginalName("SlSI")]
        SlSi = 1060,
        [OriginalName("FaIR")]
        FaIr = 1065,
        [OriginalName("ViVN")]
        ViVn = 1066,
        [OriginalName("HiIN")]
        HiIn = 1081,
        [OriginalName("MsMY")]
        MsMy = 1086,
        [OriginalName("TaIN")]
        TaIn = 1097,
        [OriginalName("TeIN")]
        TeIn = 1098,
        /// <summary>
        /// Values are unique, so (Language)2052 resolves only to ZhCn.
        /// </summary>
        [OriginalName("ZhCN")]
        ZhCn = 2052,
        [OriginalName("DeCH")]
        DeCh = 2055,
        [OriginalName("EnGB")]
        EnGb = 2057,
        [OriginalName("EsMX")]
        EsMx = 2058,
        [OriginalName("FrBE")]
        FrBe = 2060,
        [OriginalName("NlBE")]
        NlBe = 2067,
        [OriginalName("PtPT")]
        PtPt = 2070,
        [OriginalName("ArEG")]
        ArEg = 3073,
        [OriginalName("ZhHK")]
        ZhHk = 3076,
        [OriginalName("DeAT")]
        DeAt = 3079,
        [OriginalName("EnAU")]
        EnAu = 3081,
        [OriginalName("EsES")]
        EsEs = 3082,
        [OriginalName("FrCA")]
        FrCa = 3084,
        [OriginalName("EnCA")]
        EnCa = 4105,
        [OriginalName("FrCH")]
        FrCh = 4108,
        [OriginalName("EnIE")]
        EnIe = 6153,
        /// <summary>
        /// The largest value, 16393, fits easily in the default int underlying type.
        /// </summary>
        [OriginalName("EnIN")]
        EnIn = 16393,
    }
}
