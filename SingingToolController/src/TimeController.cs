using SingingTool.Model;

namespace SingingTool.Controller
{
    /// <summary>
    /// Positions to seconds and back under the project's tempos.
    /// </summary>
    public class TimeController : BaseController
    {
        public static TimeController Instance { get; } = new TimeController();

        private readonly PosTimeConverter _converter = new PosTimeConverter();

        private TimeController()
        {
        }

        /// <summary>
        /// The converter, first brought up to the current tempo list.
        /// </summary>
        internal PosTimeConverter Converter
        {
            get
            {
                _converter.Reset(AppModel.ReadOnlyTempoList);
                return _converter;
            }
        }

        public float GetPos(float timeInSec)
        {
            return Converter.GetPos(timeInSec);
        }

        public float GetTime(float pos)
        {
            return Converter.GetTime(pos);
        }
    }
}
