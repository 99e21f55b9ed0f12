using System.Collections;
using UnityEngine;

namespace Branevia.Pepe.Common.MVVM.Helpers
{
    /// <summary>
    /// A fixed row of item views (no pooling): item i of the data goes to view i. Without views set
    /// in _viewModels, the view models of its direct children are the row.
    /// </summary>
    public class StaticViewModelsHelper : MonoBehaviour
    {
        [SerializeField]
        private ViewModel[] _viewModels;

        public int Size
        {
            get { return ViewModels.Length; }
        }

        private ViewModel[] ViewModels
        {
            get
            {
                if (_viewModels == null || _viewModels.Length == 0)
                {
                    _viewModels = new ViewModel[transform.childCount];
                    for (int i = 0; i < _viewModels.Length; i++)
                    {
                        _viewModels[i] = transform.GetChild(i).GetComponent<ViewModel>();
                    }
                }

                return _viewModels;
            }
        }

        /// <summary>
        /// A list gives one item per view, any other value is a single item and null none. Views
        /// past the items are hidden when hideUnused is set, and keep what they show otherwise.
        /// </summary>
        public void SetData(object data, bool hideUnused = false)
        {
            IList items = data as IList ?? (data == null ? new object[0] : new[] { data });
            for (int i = 0; i < Size; i++)
            {
                if (i < items.Count)
                {
                    SetItemData(i, items[i]);
                }
                else if (hideUnused)
                {
                    CallOnHide(i);
                    SetActive(i, false);
                }
            }
        }

        /// <summary>
        /// Shows view index with the given item.
        /// </summary>
        public void SetItemData(int index, object data)
        {
            ViewModel viewModel = ViewModels[index];
            if (viewModel == null)
            {
                return;
            }

            viewModel.gameObject.SetActive(true);
            viewModel.SetData(data);
            viewModel.OnShow();
        }

        public void SetActive(int index, bool active)
        {
            if (ViewModels[index] != null)
            {
                ViewModels[index].gameObject.SetActive(active);
            }
        }

        public void CallOnHide(int index)
        {
            if (ViewModels[index] != null)
            {
                ViewModels[index].OnHide();
            }
        }

        public void OnHide()
        {
            for (int i = 0; i < Size; i++)
            {
                CallOnHide(i);
            }
        }
    }
}
