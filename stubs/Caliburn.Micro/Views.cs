// Stand-in for Caliburn.Micro 1.x, written for ITraveller: view location, binding by name,
// View.Model, Message.Attach, WindowManager and Bootstrapper, as the project's views use them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Caliburn.Micro
{
    /// <summary>The view of ….ViewModels.FooViewModel is ….Views.FooView in the same assembly.</summary>
    public static class ViewLocator
    {
        /// <summary>
        /// Gives null when the model's type name does not end in ViewModel or when no matching view
        /// type exists, whereas Caliburn.Micro returns a TextBlock saying it cannot find the view.
        /// </summary>
        public static UIElement LocateForModel(object model)
        {
            var modelType = model.GetType();
            if (!modelType.FullName.EndsWith("ViewModel", StringComparison.Ordinal))
            {
                return null;
            }
            var viewName = modelType.FullName.Replace(".ViewModels.", ".Views.");
            var viewType = modelType.Assembly.GetType(viewName.Substring(0, viewName.Length - "Model".Length));
            return viewType == null ? null : (UIElement)Activator.CreateInstance(viewType);
        }
    }

    /// <summary>
    /// Sets the model as the view's DataContext and binds each named element to the model's member
    /// of that name.
    /// </summary>
    public static class ViewModelBinder
    {
        public static void Bind(object model, FrameworkElement view)
        {
            view.DataContext = model;
            foreach (var element in NamedElements(view).ToList())
            {
                BindElement(model, element);
            }
            var screen = model as Screen;
            if (screen != null)
            {
                RoutedEventHandler loaded = null;
                loaded = (sender, e) =>
                {
                    view.Loaded -= loaded;
                    screen.ViewLoaded(view);
                };
                view.Loaded += loaded;
            }
        }

        private static IEnumerable<FrameworkElement> NamedElements(DependencyObject parent)
        {
            foreach (var child in LogicalTreeHelper.GetChildren(parent).OfType<DependencyObject>())
            {
                var element = child as FrameworkElement;
                if (element != null && !string.IsNullOrEmpty(element.Name))
                {
                    yield return element;
                }
                foreach (var inner in NamedElements(child))
                {
                    yield return inner;
                }
            }
        }

        private static void BindElement(object model, FrameworkElement element)
        {
            var name = element.Name;
            var method = model.GetType().GetMethod(name, Type.EmptyTypes);
            var button = element as ButtonBase;
            if (button != null && method != null)
            {
                // The click calls the method directly with no guard: unlike Caliburn.Micro, a
                // Can-prefixed property or method on the model never disables the button.
                button.Click += (sender, e) => method.Invoke(model, BindingFlags.DoNotWrapExceptions, null, null, null);
                return;
            }
            var property = model.GetType().GetProperty(name);
            if (property == null)
            {
                return;
            }
            if (element is TabControl && name == "Items")
            {
                var tabs = (TabControl)element;
                tabs.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(name));
                tabs.SetBinding(Selector.SelectedItemProperty, new Binding("ActiveItem") { Mode = BindingMode.TwoWay });
                tabs.ItemTemplate = Template(typeof(TextBlock), TextBlock.TextProperty, new Binding("DisplayName"));
                tabs.ContentTemplate = Template(typeof(ContentControl), View.ModelProperty, new Binding());
            }
            else if (element is ItemsControl)
            {
                var items = (ItemsControl)element;
                items.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(name));
                if (items.ItemTemplate == null && string.IsNullOrEmpty(items.DisplayMemberPath))
                {
                    items.ItemTemplate = Template(typeof(ContentControl), View.ModelProperty, new Binding());
                }
            }
            else if (element is TextBox)
            {
                var twoWay = property.GetSetMethod() != null;
                element.SetBinding(TextBox.TextProperty, new Binding(name)
                {
                    Mode = twoWay ? BindingMode.TwoWay : BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });
            }
            else if (element is TextBlock)
            {
                element.SetBinding(TextBlock.TextProperty, new Binding(name));
            }
            else if (element is ToggleButton)
            {
                element.SetBinding(ToggleButton.IsCheckedProperty, new Binding(name) { Mode = BindingMode.TwoWay });
            }
            else if (element is Image)
            {
                element.SetBinding(Image.SourceProperty, new Binding(name));
            }
            else if (element is ContentControl)
            {
                element.SetBinding(View.ModelProperty, new Binding(name));
            }
        }

        private static DataTemplate Template(Type elementType, DependencyProperty property, Binding binding)
        {
            var factory = new FrameworkElementFactory(elementType);
            factory.SetBinding(property, binding);
            return new DataTemplate { VisualTree = factory };
        }
    }

    public static class View
    {
        /// <summary>A ContentControl given a model shows that model's located and bound view.</summary>
        public static readonly DependencyProperty ModelProperty =
            DependencyProperty.RegisterAttached("Model", typeof(object), typeof(View), new PropertyMetadata(null, OnModelChanged));

        public static object GetModel(DependencyObject d)
        {
            return d.GetValue(ModelProperty);
        }

        public static void SetModel(DependencyObject d, object value)
        {
            d.SetValue(ModelProperty, value);
        }

        private static void OnModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var host = d as ContentControl;
            if (host == null)
            {
                return;
            }
            var view = e.NewValue == null ? null : ViewLocator.LocateForModel(e.NewValue) as FrameworkElement;
            if (view != null)
            {
                ViewModelBinder.Bind(e.NewValue, view);
            }
            host.Content = view ?? e.NewValue;
        }
    }

    /// <summary>
    /// "[Event Name] = [Action Method(parameters)]", several joined by ';': the event calls the
    /// method on the element's DataContext. Parameters: $eventArgs, $dataContext, $this,
    /// $this.Property.
    /// </summary>
    public static class Message
    {
        private static readonly Regex Trigger = new Regex(@"\[Event\s+(\w+)\]\s*=\s*\[Action\s+(\w+)\((.*?)\)\]");

        public static readonly DependencyProperty AttachProperty =
            DependencyProperty.RegisterAttached("Attach", typeof(string), typeof(Message), new PropertyMetadata(null, OnAttachChanged));

        public static string GetAttach(DependencyObject d)
        {
            return (string)d.GetValue(AttachProperty);
        }

        public static void SetAttach(DependencyObject d, string value)
        {
            d.SetValue(AttachProperty, value);
        }

        private static void OnAttachChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            foreach (Match match in Trigger.Matches((string)e.NewValue ?? string.Empty))
            {
                var eventInfo = d.GetType().GetEvent(match.Groups[1].Value);
                var action = new ActionMessage((FrameworkElement)d, match.Groups[2].Value,
                    match.Groups[3].Value.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));
                eventInfo.AddEventHandler(d, Delegate.CreateDelegate(eventInfo.EventHandlerType, action, typeof(ActionMessage).GetMethod("Execute")));
            }
        }

        private class ActionMessage
        {
            private readonly FrameworkElement _element;
            private readonly string _methodName;
            private readonly string[] _parameters;

            public ActionMessage(FrameworkElement element, string methodName, string[] parameters)
            {
                _element = element;
                _methodName = methodName;
                _parameters = parameters;
            }

            public void Execute(object sender, EventArgs e)
            {
                var target = _element.DataContext;
                if (target == null)
                {
                    return;
                }
                var values = _parameters.Select(parameter => Resolve(parameter, e)).ToArray();
                // A method that is not found on the element's own DataContext is skipped without
                // error, whereas Caliburn.Micro searches up the element tree for a handler and
                // throws when none has it.
                var method = target.GetType().GetMethods().FirstOrDefault(m => m.Name == _methodName && m.GetParameters().Length == values.Length);
                if (method != null)
                {
                    method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, values, null);
                }
            }

            private object Resolve(string parameter, EventArgs e)
            {
                if (parameter == "$eventArgs") return e;
                if (parameter == "$dataContext") return _element.DataContext;
                if (parameter == "$this") return _element;
                if (parameter.StartsWith("$this.", StringComparison.Ordinal))
                {
                    return _element.GetType().GetProperty(parameter.Substring("$this.".Length)).GetValue(_element);
                }
                // Any other text, including Caliburn.Micro's $source, $view and $executionContext,
                // is passed as the literal string, with no conversion to the parameter's type.
                return parameter;
            }
        }
    }

    public class WindowManager
    {
        public void Show(object rootModel)
        {
            CreateWindow(rootModel).Show();
        }

        /// <summary>Modal, owned by the active window.</summary>
        public bool? ShowDialog(object rootModel)
        {
            var window = CreateWindow(rootModel);
            var owner = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive);
            if (owner != null && owner != window)
            {
                window.Owner = owner;
            }
            return window.ShowDialog();
        }

        /// <summary>
        /// No Closing handler asks the model's CanClose here, and the model is not activated or
        /// deactivated; Caliburn.Micro's window conductor does both.
        /// </summary>
        internal static Window CreateWindow(object model)
        {
            var view = ViewLocator.LocateForModel(model);
            var window = view as Window ?? new Window { Content = view ?? model, SizeToContent = SizeToContent.WidthAndHeight };
            ViewModelBinder.Bind(model, (FrameworkElement)view ?? window);
            var screen = model as IScreen;
            // The title is copied once, so later DisplayName changes never reach it, whereas
            // Caliburn.Micro binds the window title to DisplayName.
            if (screen != null && screen.DisplayName != null)
            {
                window.Title = screen.DisplayName;
            }
            return window;
        }
    }

    /// <summary>
    /// Declared as a resource of App.xaml: when the application starts it creates the root model
    /// and shows its view as the main window.
    /// </summary>
    public class Bootstrapper<TRootModel> where TRootModel : new()
    {
        public Bootstrapper()
        {
            if (Application.Current != null)
            {
                Application.Current.Startup += (sender, e) =>
                {
                    // The root model comes from its parameterless constructor, whereas
                    // Caliburn.Micro's bootstrapper gets it from its IoC container.
                    var window = WindowManager.CreateWindow(new TRootModel());
                    Application.Current.MainWindow = window;
                    window.Show();
                };
            }
        }
    }
}
