namespace SingingTool.Controller
{
    /// <summary>
    /// Fetches what the tracks need from the singing service when the program starts: the singer
    /// list. A failure throws XStudioCheckNetWorkWhenInitException out of App's start-up.
    /// </summary>
    public class TrackMetadataFetchHelper
    {
        public static TrackMetadataFetchHelper Instance { get; } = new TrackMetadataFetchHelper();

        private TrackMetadataFetchHelper()
        {
            AISingerController.Instance.FetchAllSingers();
        }
    }
}
