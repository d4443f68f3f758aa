/*
 * Defines an attached boolean property. When it is set true on an element, Hyperlink navigation
 * requests reaching that element open the URI through the shell instead of navigating inside WPF.
 * The change callback adds or removes one shared static handler through ElementUtility, which
 * picks the AddHandler overload matching the element's base class. The handler starts the URI as a
 * process while showing the busy cursor, then marks the event handled.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Navigation;

namespace Cyriza.WinApp.GrowthCurve
{
    public static class HyperlinkUtility
    {
        /// <summary>
        /// Defaults to false, so the callback adds the handler only when the value becomes true and
        /// removes it when the value turns false again.
        /// </summary>
        public static readonly DependencyProperty LaunchDefaultBrowserProperty =
                DependencyProperty.RegisterAttached("LaunchDefaultBrowser", typeof(bool), typeof(HyperlinkUtility),
                new PropertyMetadata(false, HyperlinkUtility_LaunchDefaultBrowserChanged));

        public static bool GetLaunchDefaultBrowser(DependencyObject d)
        {
            return (bool)d.GetValue(LaunchDefaultBrowserProperty);
        }

        public static void SetLaunchDefaultBrowser(DependencyObject d, bool value)
        {
            d.SetValue(LaunchDefaultBrowserProperty, value);
        }

        private static void HyperlinkUtility_LaunchDefaultBrowserChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            DependencyObject target = (DependencyObject)sender;

            if ((bool)e.NewValue)
            {
                // RequestNavigate bubbles, so a handler on a container also catches links nested
                // inside it.
                ElementUtility.AddHandler(target, Hyperlink.RequestNavigateEvent, new RequestNavigateEventHandler(Hyperlink_RequestNavigateEvent));
            }
            else
            {
                // Removal works with a fresh delegate because delegates to the same static method
                // compare equal.
                ElementUtility.RemoveHandler(target, Hyperlink.RequestNavigateEvent, new RequestNavigateEventHandler(Hyperlink_RequestNavigateEvent));
            }
        }

        private static void Hyperlink_RequestNavigateEvent(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                Mouse.OverrideCursor = Cursors.AppStarting;
                // Passing the URI string to Process.Start asks the shell to open it with the
                // program registered for that scheme.
                Process.Start(e.Uri.ToString());
            }
            catch (Exception)
            {
            }
            finally
            {
                // Clearing the override restores normal cursors whether the launch succeeded or
                // threw; errors from the launch are not reported.
                Mouse.OverrideCursor = null;
            }
            // Handled stops the Hyperlink from also navigating and stops the event from bubbling
            // further.
            e.Handled = true;
        }

        private static class ElementUtility
        {
            /// <summary>
            /// Routed-event handlers live on three unrelated base classes, so each is tried in
            /// turn; any other DependencyObject is ignored.
            /// </summary>
            public static void AddHandler(DependencyObject d, RoutedEvent routedEvent, Delegate handler)
            {
                if (d is UIElement)
                {
                    ((UIElement)d).AddHandler(routedEvent, handler);
                    return;
                }
                if (d is System.Windows.ContentElement)
                {
                    ((System.Windows.ContentElement)d).AddHandler(routedEvent, handler);
                    return;
                }
                if (d is System.Windows.UIElement3D)
                {
                    ((System.Windows.UIElement3D)d).AddHandler(routedEvent, handler);
                    return;
                }
            }

            /// <summary>
            /// Mirrors AddHandler with the same type checks in the same order.
            /// </summary>
            public static void RemoveHandler(DependencyObject d, RoutedEvent routedEvent, Delegate handler)
            {
                if (d is UIElement)
                {
                    ((UIElement)d).RemoveHandler(routedEvent, handler);
                    return;
                }
                if (d is System.Windows.ContentElement)
                {
                    ((System.Windows.ContentElement)d).RemoveHandler(routedEvent, handler);
                    return;
                }
                if (d is System.Windows.UIElement3D)
                {
                    ((System.Windows.UIElement3D)d).RemoveHandler(routedEvent, handler);
                    return;
                }
            }
        }
    }
}
