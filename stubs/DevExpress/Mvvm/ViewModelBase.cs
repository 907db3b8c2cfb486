// Stand-in for DevExpress (not served here): ViewModelBase with its service container,
// ISupportParameter and INavigationService of DevExpress.Mvvm.
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.Mvvm
{
    public abstract class ViewModelBase : BindableBase
    {
        /// <summary>Services that views register for this view model (FrameNavigationService).</summary>
        public ServiceContainer ServiceContainer { get; } = new ServiceContainer();

        protected T GetService<T>() where T : class => ServiceContainer.GetService<T>();
    }

    public class ServiceContainer
    {
        private readonly List<object> services = new List<object>();

        public void RegisterService(object service)
        {
            if (!services.Contains(service))
                services.Add(service);
        }

        /// <summary>The service registered last wins; null when none fits.</summary>
        public T GetService<T>() where T : class => services.OfType<T>().LastOrDefault();
    }

    public interface ISupportParameter
    {
        object Parameter { get; set; }
    }

    public interface INavigationService
    {
        bool CanGoBack { get; }
        void GoBack();
        void Navigate(string viewType, object parameter, object parentViewModel);
    }
}
