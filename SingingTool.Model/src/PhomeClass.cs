/*
 * Describes one phone as a linked item with its neighbours, holding its start time in seconds,
 * name, key, PhoneType and owning note index.
 */
using SingingTool.Library;
using SingingTool.Library.UI;
using System;

namespace SingingTool.Model
{
    public interface IPhoneItem: IReadOnlyDoubleLinkItem<IPhoneItem>, IUniqueHashDataProvider
    {
        float StartTimeInSec { get; }
        string PhoneName { get; }
        int KeyIndex { get; }
        PhoneType Type { get; }
        int BelongToNoteIndex { get; }
    }
    public enum PhoneType
    {
        Sil,
        Head,
        Mid,
        Tail
    }
}
