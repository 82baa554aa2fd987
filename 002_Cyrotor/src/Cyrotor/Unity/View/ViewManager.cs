namespace Cyrotor.Unity.View
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    using Cyrotor.Unity.Framework;

    /// <summary>
    /// Holds the views found on its object and below it, and makes a posted view that is not there.
    /// A posted change is made on the next frame: the new view is loaded if it has not been, the
    /// current one loses the focus and the new one gets it.
    /// </summary>
    [Diagnostics.TagAttribute("View")]
    public class ViewManager : Manager, IService, IViewService
    {
        private readonly List<View> views = new List<View>();

        private readonly List<View> loadedViews = new List<View>();

        private Type postedViewType;

        public View CurrentView { get; private set; }

        public override IEnumerator BindServices()
        {
            yield return base.BindServices();

            this.views.AddRange(this.GetComponentsInChildren<View>(true));
            Services.AddService<IViewService>(this);
        }

        public void PostViewChange(Type viewType)
        {
            this.postedViewType = viewType;
        }

        protected virtual IEnumerator ChangeView(Type viewType)
        {
            View view = this.views.Find(candidate => candidate != null && candidate.GetType() == viewType);
            if (view == null)
            {
                view = (View)this.gameObject.AddComponent(viewType);
                this.views.Add(view);
            }

            if (!this.loadedViews.Contains(view))
            {
                this.loadedViews.Add(view);
                yield return view.Load();
            }

            View lastView = this.CurrentView;
            if (lastView != null && lastView != view)
            {
                lastView.Focus(false);
                if (!lastView.Static)
                {
                    this.views.Remove(lastView);
                    this.loadedViews.Remove(lastView);
                    UnityEngine.Object.Destroy(lastView);
                }
            }

            this.CurrentView = view;
            Diagnostics.Log("Focusing the view '{0}'.", viewType.Name);
            view.Focus(true);
        }

        protected virtual void Update()
        {
            if (this.postedViewType != null)
            {
                Type viewType = this.postedViewType;
                this.postedViewType = null;
                this.StartCoroutine(this.ChangeView(viewType));
            }
        }
    }
}
