// Stand-in for the host SDK: a plain in-memory host that lets the library run without the
// programming environment. It is not the host; see README.md.
using System;
using System.Collections.Generic;
using System.Linq;
using _3S.CoDeSys.Core.Views;
using _3S.CoDeSys.NavigatorControl;

namespace _3S.CoDeSys.Core.Views
{
    #region Contracts

    public interface IView
    {
    }

    public interface IFrame
    {
        IView[] GetViews(Guid typeGuid);
        IView[] GetViews();
    }

    public interface IFrame9 : IFrame
    {
        ViewVisibility GetVisibility(IView view);
    }

    public enum ViewVisibility
    {
        Visible,
        Hidden
    }

    #endregion Contracts

    #region Stand-in classes

    /// <summary>
    /// The main window's frame with the views the host opened in it.
    /// </summary>
    internal class Frame : IFrame9
    {
        internal readonly List<NavigatorView> Views = new List<NavigatorView>();

        public IView[] GetViews(Guid typeGuid) => Views.Where(view => view.TypeGuid == typeGuid).ToArray<IView>();
        public IView[] GetViews() => Views.ToArray<IView>();
        public ViewVisibility GetVisibility(IView view) => ((NavigatorView)view).Visibility;
    }

    #endregion Stand-in classes
}

namespace _3S.CoDeSys.NavigatorControl
{
    /// <summary>
    /// A view that lists nodes, each standing for one object.
    /// </summary>
    public interface INavigatorControl : IView
    {
        ISVNode[] AllSVNodes { get; }
    }

    public interface ISVNode
    {
    }

    internal class SVNode : ISVNode
    {
        internal Guid ObjectGuid { get; set; }
    }

    /// <summary>
    /// Every view the stand-in opens is a navigator; it holds the nodes the host gave it.
    /// </summary>
    internal class NavigatorView : INavigatorControl
    {
        internal Guid TypeGuid { get; set; }
        internal ViewVisibility Visibility { get; set; }
        public ISVNode[] AllSVNodes { get; set; }
    }
}
