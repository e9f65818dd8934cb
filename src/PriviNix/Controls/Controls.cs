/*
 * Declares Xamarin.Forms control subclasses. Several add nothing and exist only as distinct types.
 * MyWebView adds a bindable Uri that is copied into Source, and holds one string callback.
 * VideoPlayer adds a bindable Source whose changes set its Status.
 */
using System;
using Xamarin.Forms;

namespace PriviNix
{
    public class CustomEntry : Entry
    {
    }

    public class MyWebView : WebView
    {
        Action<string> action;

        /// <summary>
        /// Each new Uri value is assigned to Source, relying on the implicit
        /// string-to-WebViewSource conversion.
        /// </summary>
        public static readonly BindableProperty UriProperty = BindableProperty.Create(nameof(Uri), typeof(string), typeof(MyWebView), default(string),
            propertyChanged: (bindable, oldValue, newValue) => ((MyWebView)bindable).Source = (string)newValue);

        public string Uri
        {
            get => (string)GetValue(UriProperty);
            set => SetValue(UriProperty, value);
        }

        /// <summary>
        /// Only one callback is kept; registering again replaces the earlier one.
        /// </summary>
        public void RegisterAction(Action<string> callback) => action = callback;

        /// <summary>
        /// Does nothing when no callback has been registered.
        /// </summary>
        public void InvokeAction(string data) => action?.Invoke(data);
    }
}

namespace PriviNix.Controls
{
    public class NestedListView : ListView
    {
        public NestedListView()
        {
        }

        public NestedListView(ListViewCachingStrategy cachingStrategy) : base(cachingStrategy)
        {
        }
    }

    public class BorderlessEditor : Editor
    {
    }

    public class SelectableLabel : Label
    {
    }
}

namespace FormsVideoLibrary
{
    public class VideoPlayer : View, IVideoPlayerController
    {
        /// <summary>
        /// A null source sets NotReady; any non-null string, even an empty one, sets Playing.
        /// </summary>
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(string), typeof(VideoPlayer), default(string),
            propertyChanged: (bindable, oldValue, newValue) => ((VideoPlayer)bindable).Status = newValue == null ? VideoStatus.NotReady : VideoStatus.Playing);

        public string Source
        {
            get => (string)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        /// <summary>
        /// Status and Duration are plain properties, not bindable ones, so setting them raises no
        /// bindable-property change.
        /// </summary>
        public VideoStatus Status { get; set; }

        public TimeSpan Duration { get; set; }
    }
}
