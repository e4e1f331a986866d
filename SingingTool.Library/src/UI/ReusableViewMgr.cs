using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace SingingTool.Library.UI
{
    /// <summary>
    /// Shows one view per data item in the provider's container, rebinding views already made
    /// instead of building new ones.
    /// </summary>
    public class ReusableViewMgr<T> where T : FrameworkElement, IBindDataView
    {
        private readonly IReusableViewProvider<T> _provider;
        private Dictionary<IUniqueHashDataProvider, T> _inUseViews = new Dictionary<IUniqueHashDataProvider, T>(ReferenceEqualityComparer.Instance);
        private readonly Stack<T> _freeViews = new Stack<T>();

        public ReusableViewMgr(IReusableViewProvider<T> provider)
        {
            _provider = provider;
        }

        /// <summary>
        /// A view keeps its item; it is updated only when the item's hash changed since it was
        /// bound. Views of items no longer shown are released. The views stand in the container
        /// in the order of their items.
        /// </summary>
        public void ShowViews(IEnumerable<IUniqueHashDataProvider> items)
        {
            Dictionary<IUniqueHashDataProvider, T> previous = _inUseViews;
            _inUseViews = new Dictionary<IUniqueHashDataProvider, T>(ReferenceEqualityComparer.Instance);
            var ordered = new List<T>();
            foreach (IUniqueHashDataProvider item in items)
            {
                MD5Data hash = item.BuildUniqueMD5Data();
                if (!previous.Remove(item, out T view))
                {
                    view = _freeViews.Count > 0 ? _freeViews.Pop() : _provider.BuildReusableView();
                    view.BindingData = item;
                    view.OnBindingData();
                }
                if (!_provider.ViewContainer().Children.Contains(view))
                {
                    _provider.ViewContainer().Children.Add(view);
                }
                if (view.DataUniqueHashValue != hash)
                {
                    view.DataUniqueHashValue = hash;
                    _provider.UpdateReusableView(view);
                }
                _provider.LayoutReusableView(view);
                _inUseViews[item] = view;
                ordered.Add(view);
            }
            foreach (T view in previous.Values)
            {
                Release(view);
            }
            KeepItemOrder(ordered);
        }

        /// <summary>
        /// A board may find a view's neighbours by their index in the container: the views are put
        /// in the order of their items, in the places that they already hold there.
        /// </summary>
        private void KeepItemOrder(List<T> ordered)
        {
            UIElementCollection children = _provider.ViewContainer().Children;
            List<int> slots = ordered.Select(view => children.IndexOf(view)).OrderBy(index => index).ToList();
            if (ordered.Where((view, i) => children[slots[i]] != view).Any())
            {
                ordered.ForEach(children.Remove);
                for (int i = 0; i < ordered.Count; i++)
                {
                    children.Insert(slots[i], ordered[i]);
                }
            }
        }

        public void UpdateInUseViews()
        {
            foreach (T view in _inUseViews.Values)
            {
                _provider.UpdateReusableView(view);
            }
        }

        public void LayoutInUseViews()
        {
            foreach (T view in _inUseViews.Values)
            {
                _provider.LayoutReusableView(view);
            }
        }

        public void ClearAllViews()
        {
            foreach (T view in _inUseViews.Values)
            {
                Release(view);
            }
            _inUseViews.Clear();
        }

        private void Release(T view)
        {
            view.OnUnbindingData();
            view.BindingData = null;
            view.DataUniqueHashValue = null;
            _provider.ViewContainer().Children.Remove(view);
            _freeViews.Push(view);
        }
    }
}
