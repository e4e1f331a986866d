/*
 * Four editing tools with explicit values, from Pencil as 0 to Eraser as 3.
 */
namespace SingingTool.Model
{
    public enum ToolType
    {
        Pencil =0,
        Arrow=1,
        Line=2,
        Eraser=3,
    }
}
