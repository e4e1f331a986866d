/*
 * Manages the preview tags shown during a drag: InitIndicators creates hidden ones on the owner's
 * canvas, LayoutAndShowIndicators has the owner position them and then shows them, and
 * RemoveIndicators takes them off again. It also keeps the anchor and left-most data that the
 * owner reads for its offset calculation.
 */
using SingingTool.Controller;
using SingingTool.Library.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace SingingTool.Module.TempoAndBeat
{
    class MovingTagsIndicatorMgr
    {
        private IMovingTagsOwner _owner;
        private IList<TagView> _tagIndicatorBuf = new List<TagView>();
        /// <summary>
        /// Both become null after an empty InitIndicators and otherwise keep the last drag's values
        /// until the next InitIndicators.
        /// </summary>
        private object _leftMostData = null;
        private object _anchorData = null;

        public MovingTagsIndicatorMgr(IMovingTagsOwner owner)
        {
            _owner = owner;
        }

        public object LeftMostData { get { return _leftMostData; } }
        public object AnchorData { get { return _anchorData; } }

        #region public APIs
        /// <summary>
        /// Each data item gets a Moving-mode TagView added hidden, so nothing appears until the
        /// first layout; an empty list only clears the anchor and left-most data.
        /// </summary>
        public void InitIndicators(IList<Object> dataList, object anchorData, object mostLeftData)
        {
            _tagIndicatorBuf.Clear();
            var canvas = _owner.CanvasToPlaceTagIndicators();
            if(dataList.Count <= 0)
            {
                _leftMostData = null;
                _anchorData = null;
                return;
            }
            _anchorData = anchorData;
            _leftMostData = mostLeftData;
            foreach (var data in dataList)
            {
                TagView indicator = new TagView();
                indicator.BindData(data);
                indicator.ViewMode = TagView.TagViewMode.Moving;
                indicator.Visibility = System.Windows.Visibility.Hidden;
                canvas.Children.Add(indicator);
                _tagIndicatorBuf.Add(indicator);
            }
        }

        public void LayoutAndShowIndicators()
        {
            // The owner positions the indicators before they are made visible, so they first
            // appear already in place.
            _owner.LayoutMovingTagIndicators(_tagIndicatorBuf as IReadOnlyList<TagView>);
            foreach (var indicator in _tagIndicatorBuf)
            {
                indicator.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// Removes only the tags this manager created and empties its buffer; anchor and left-most
        /// data are kept.
        /// </summary>
        public void RemoveIndicators()
        {
            var canvas = _owner.CanvasToPlaceTagIndicators();
            foreach (TagView curtag in _tagIndicatorBuf)
            {
                canvas.Children.Remove(curtag);
            }
            _tagIndicatorBuf.Clear();
        }
        #endregion
    }
}
