/*
 * Contract for building, updating and laying out reusable views of type T, placed inside a
 * container panel.
 */
using System.Windows.Controls;

namespace SingingTool.Library.UI
{
    public interface IReusableViewProvider<T> where T: IBindDataView
    {
        T BuildReusableView();

        void UpdateReusableView(T view);

        void LayoutReusableView(T view);

        Panel ViewContainer();
    }
}
