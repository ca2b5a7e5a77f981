// Stand-in of Android.Views, Android.Widget, Android.Webkit and the Support v7 widgets: the views the
// project's layouts hold, built by the stand-in device from Resources/layout.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Views.InputMethods;
using Dispositivo;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    [Flags]
    public enum WindowManagerFlags
    {
        DrawsSystemBarBackgrounds = int.MinValue
    }

    public enum Keycode
    {
        Back = 4
    }

    public class Window : Java.Lang.Object
    {
        public void AddFlags(WindowManagerFlags flags)
        {
        }
    }

    public class KeyEvent : Java.Lang.Object
    {
    }

    public interface IMenuItem
    {
        int ItemId { get; }
    }

    public class View : Java.Lang.Object
    {
        internal readonly List<View> Filhos = new List<View>();

        public int Id { get; set; }
        public ViewStates Visibility { get; set; }
        public Context Context { get; internal set; }
        /// <summary>
        /// The view itself stands in for the window token, even before it is attached; Android
        /// returns null until the view is attached to a window.
        /// </summary>
        public object WindowToken => this;

        public event EventHandler Click;

        internal void Tocar() => Click?.Invoke(this, EventArgs.Empty);

        internal View Procurar(int id)
        {
            if (Id == id)
            {
                return this;
            }
            foreach (var filho in Filhos)
            {
                var achado = filho.Procurar(id);
                if (achado != null)
                {
                    return achado;
                }
            }
            return null;
        }

        /// <summary>Fails loudly when the id is not in this view's tree.</summary>
        public T FindViewById<T>(int id) where T : View =>
            (T)(Procurar(id) ?? throw new InvalidOperationException("id " + Aparelho.Atual.NomeId(id) + " não está no layout"));
    }

    public class ViewGroup : View
    {
    }

    public class LayoutInflater : Java.Lang.Object
    {
        private readonly Context context;

        private LayoutInflater(Context context)
        {
            this.context = context;
        }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        /// <summary>
        /// Root and attachToRoot are ignored, so the inflated view is never added to root. Android
        /// adds it and returns root when attachToRoot is true.
        /// </summary>
        public View Inflate(int resource, ViewGroup root, bool attachToRoot) => Aparelho.Atual.Inflar(context, resource);
    }
}

namespace Android.Views.InputMethods
{
    public enum ImeAction
    {
        Done = 6
    }

    public class InputMethodManager : Java.Lang.Object
    {
        public bool HideSoftInputFromWindow(object windowToken, int flags) => true;
    }
}

namespace Android.Widget
{
    public class TextView : View
    {
        public string Text { get; set; } = "";

        public event EventHandler<EditorActionEventArgs> EditorAction;

        internal void Concluir() => EditorAction?.Invoke(this, new EditorActionEventArgs(false, ImeAction.Done, null));

        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, ImeAction actionId, KeyEvent e)
            {
                Handled = handled;
                ActionId = actionId;
            }

            public bool Handled { get; set; }
            public ImeAction ActionId { get; }
        }
    }

    public class EditText : TextView
    {
    }

    public class Button : TextView
    {
    }

    public class ProgressBar : View
    {
    }
}

namespace Android.Webkit
{
    public enum ClientError
    {
        HostLookup = -2
    }

    /// <summary>Loads a page only while the device has a network; otherwise it reports the error to its client, later on the main thread, as Android does.</summary>
    public class WebView : ViewGroup
    {
        private WebViewClient client = new WebViewClient();

        public string Url { get; private set; }

        public void SetWebViewClient(WebViewClient client) => this.client = client;

        public void LoadUrl(string url)
        {
            if (Aparelho.Atual.Rede)
            {
                Url = url;
                return;
            }
            Aparelho.Atual.Postar(() => client.OnReceivedError(this, ClientError.HostLookup, "net::ERR_NAME_NOT_RESOLVED", url));
        }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual void OnReceivedError(WebView view, ClientError errorCode, string description, string failingUrl)
        {
        }
    }
}

namespace Android.Support.V7.Widget
{
    public class Toolbar : ViewGroup
    {
    }

    /// <summary>A list whose rows the device asks of the adapter, one by one, when it draws the screen.</summary>
    public class RecyclerView : ViewGroup
    {
        internal Adapter Adaptador { get; private set; }

        /// <summary>
        /// The layout manager is dropped here; Android's RecyclerView lays out no rows without one.
        /// </summary>
        public void SetLayoutManager(LayoutManager layout)
        {
        }

        public void SetAdapter(Adapter adapter) => Adaptador = adapter;

        public abstract class Adapter : Java.Lang.Object
        {
            public abstract int ItemCount { get; }

            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

            public abstract void OnBindViewHolder(ViewHolder holder, int position);
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView)
            {
                ItemView = itemView;
            }

            public View ItemView { get; }
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
        }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Vertical = 1;

        public LinearLayoutManager(Context context)
        {
        }

        public LinearLayoutManager(Context context, int orientation, bool reverseLayout)
        {
        }
    }
}

namespace Android.Support.V7.App
{
    public class AppCompatActivity : Android.App.Activity
    {
        public ActionBar SupportActionBar { get; private set; }

        /// <summary>
        /// The toolbar is not used; the action bar made here only records the up-button setting.
        /// </summary>
        public void SetSupportActionBar(Android.Support.V7.Widget.Toolbar toolbar) => SupportActionBar = new ActionBar();
    }

    public class ActionBar : Java.Lang.Object
    {
        /// <summary>Whether the toolbar shows the up button.</summary>
        internal bool Subir { get; private set; }

        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => Subir = showHomeAsUp;

        public void SetDisplayShowTitleEnabled(bool showTitle)
        {
        }

        public void SetDefaultDisplayHomeAsUpEnabled(bool enabled)
        {
        }
    }
}
