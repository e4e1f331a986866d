/*
 * Defines the parameter kinds, with None as zero, the line-parameter input modes and the singing
 * or piano play mode. Every member has an explicit integer value.
 */
namespace SingingTool.Model
{
    public enum ParamType
    {
        None = 0,
        Pitch = 1,
        Phone = 2,
        Volume = 3,
        Breath = 4,
        Gender = 5,
        Power = 6,
    }

    
    public enum LineParamInputMode
    {
        Default=0,
        ControlPoint =1,
        VibratoEditSelect=2 ,
        VibratoEditPreview=3 
    }
    public enum PlayMode
    {
        Singing =0,
        Piano =1
    }
}
