/*
 * Abstract base for the view models. It provides INotifyPropertyChanged through
 * RaisePropertyChanged, and a virtual Dispose that does nothing unless a subclass overrides it.
 */
using TunesCare.Helper;
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows;
using Peldabex.UI.Presentation;
namespace TunesCare.ViewModels
{
    public abstract class ViewModelBase : INotifyPropertyChanged,IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 用于子类重写
        /// </summary>
        public virtual void Dispose()
        {

        }

        /// <summary>
        /// 通知属性已更改
        /// </summary>
        /// <param name="propertyName"></param>
        protected virtual void RaisePropertyChanged(string propertyName)
        {
            // The handler is copied to a local first, so a subscriber removed after the null check
            // cannot lead to calling null. Subscribers run on the caller's thread.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                handler(this, e);
            }
        }
    }
}
