// Stand-in for Caliburn.Micro 1.x, written for ITraveller: the framework members its view models
// call. This part holds no WPF type, so the services that publish messages run without WPF.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;

namespace Caliburn.Micro
{
    public class PropertyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyOfPropertyChange(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public void NotifyOfPropertyChange<TProperty>(Expression<Func<TProperty>> property)
        {
            NotifyOfPropertyChange(((MemberExpression)property.Body).Member.Name);
        }
    }

    public interface IHandle<TMessage>
    {
        void Handle(TMessage message);
    }

    /// <summary>
    /// Hands each message to the subscribers that handle its type, on the thread that created the
    /// aggregator when that thread had a SynchronizationContext, else on the publishing thread.
    /// </summary>
    public class EventAggregator
    {
        private readonly SynchronizationContext _context = SynchronizationContext.Current;
        private readonly List<object> _subscribers = new List<object>();

        public void Subscribe(object subscriber)
        {
            lock (_subscribers)
            {
                if (!_subscribers.Any(s => ReferenceEquals(s, subscriber)))
                {
                    _subscribers.Add(subscriber);
                }
            }
        }

        public void Publish<TMessage>(TMessage message)
        {
            object[] subscribers;
            lock (_subscribers)
            {
                subscribers = _subscribers.ToArray();
            }
            SendOrPostCallback deliver = state =>
            {
                foreach (var handler in subscribers.OfType<IHandle<TMessage>>())
                {
                    handler.Handle(message);
                }
            };
            if (_context == null || _context == SynchronizationContext.Current)
            {
                deliver(null);
            }
            else
            {
                _context.Send(deliver, null);
            }
        }
    }

    public interface IScreen : INotifyPropertyChanged
    {
        string DisplayName { get; set; }
        void CanClose(Action<bool> callback);
    }

    public class Screen : PropertyChangedBase, IScreen
    {
        private string _displayName;

        public string DisplayName
        {
            get { return _displayName; }
            set
            {
                _displayName = value;
                NotifyOfPropertyChange(() => DisplayName);
            }
        }

        /// <summary>Called by the view binder once the bound view has loaded.</summary>
        protected virtual void OnViewLoaded(object view)
        {
        }

        internal void ViewLoaded(object view)
        {
            OnViewLoaded(view);
        }

        public virtual void CanClose(Action<bool> callback)
        {
            callback(true);
        }
    }

    public class Conductor<T> where T : class
    {
        public class Collection
        {
            /// <summary>Holds its items and keeps one of them active.</summary>
            public class OneActive : Screen
            {
                private T _activeItem;

                public ObservableCollection<T> Items { get; } = new ObservableCollection<T>();

                public T ActiveItem
                {
                    get { return _activeItem; }
                    set { ActivateItem(value); }
                }

                public void ActivateItem(T item)
                {
                    if (item != null && !Items.Contains(item))
                    {
                        Items.Add(item);
                    }
                    _activeItem = item;
                    NotifyOfPropertyChange(() => ActiveItem);
                }
            }
        }
    }
}
