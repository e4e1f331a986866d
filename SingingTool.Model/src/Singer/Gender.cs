/*
 * Three gender choices in the Singer namespace: male, female and other.
 */
namespace SingingTool.Model.Singer
{
    public enum Gender
    {
        Male,
        Female,
        Other
    }
}
