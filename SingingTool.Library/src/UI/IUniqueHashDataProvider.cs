namespace SingingTool.Library.UI
{
    /// <summary>
    /// Interface for UI to state a md5 hash source string (refer to RFC 1321). 
    /// </summary>
    public interface IUniqueHashDataProvider
    {
        /// <summary>
        /// This method will be called anywhere we need to get a unique string of this data provider. 
        /// </summary>
        MD5Data BuildUniqueMD5Data();
    }
}
