/*
 * Delegate that builds a TModule from a single TParam value.
 */
namespace VeltaFen.Core.Utils
{
    public delegate TModule ModuleCreationDel<TParam, TModule>(TParam param);
}
