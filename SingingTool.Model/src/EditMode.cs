/*
 * Two edit modes, notes or parameters, numbered 0 and 1.
 */
namespace SingingTool.Model {
    public enum EditMode {
        EditNote = 0,
        EditParam = 1,
    }
}
