// Stand-in for DevExpress (not served here): NavigationFrame and FrameNavigationService.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Mvvm;
using DevExpress.Mvvm.UI.Interactivity;

namespace DevExpress.Xpf.WindowsUI
{
    /// <summary>
    /// Shows one view at a time. A view is named by its class name and created from the program's
    /// assembly; the views left behind are kept for GoBack.
    /// </summary>
    public class NavigationFrame : ContentControl
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(
            nameof(Source), typeof(string), typeof(NavigationFrame),
            new PropertyMetadata(null, (d, e) => ((NavigationFrame)d).Navigate((string)e.NewValue, null)));

        private readonly Stack<object> journal = new Stack<object>();

        /// <summary>The view shown first.</summary>
        public string Source
        {
            get => (string)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public bool CanGoBack => journal.Count > 0;

        /// <summary>The parameter goes to the view's DataContext when it supports one.</summary>
        public void Navigate(string viewName, object parameter)
        {
            var type = Application.Current.GetType().Assembly.GetTypes()
                .First(t => t.Name == viewName && typeof(FrameworkElement).IsAssignableFrom(t));
            var view = (FrameworkElement)Activator.CreateInstance(type);
            if (view.DataContext is ISupportParameter target)
                target.Parameter = parameter;

            if (Content != null)
                journal.Push(Content);
            Content = view;
        }

        public void GoBack()
        {
            if (CanGoBack)
                Content = journal.Pop();
        }
    }
}

namespace DevExpress.Xpf.WindowsUI.Navigation
{
    /// <summary>
    /// Navigation through the frame it is attached to. It registers itself with the view model of
    /// the frame's DataContext, where GetService&lt;INavigationService&gt; finds it.
    /// </summary>
    public class FrameNavigationService : Behavior, INavigationService
    {
        private NavigationFrame Frame => (NavigationFrame)AssociatedObject;

        protected override void OnAttached()
        {
            Register();
            Frame.DataContextChanged += (s, e) => Register();
        }

        private void Register() => (Frame.DataContext as ViewModelBase)?.ServiceContainer.RegisterService(this);

        public bool CanGoBack => Frame.CanGoBack;

        public void GoBack() => Frame.GoBack();

        public void Navigate(string viewType, object parameter, object parentViewModel) =>
            Frame.Navigate(viewType, parameter);
    }
}
