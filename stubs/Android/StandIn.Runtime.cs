// Android stand-in: the runtime under the platform classes (UI message loop, packaged resources and files).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace StandIn
{
    // The UI thread: one queue of messages, one thread, and the SynchronizationContext of that thread.
    internal sealed class UiLoop : SynchronizationContext
    {
        readonly Queue<Action> queue = new Queue<Action>();
        readonly object gate = new object();
        readonly Thread thread;
        bool running;
        int operations;
        internal readonly List<Exception> Errors = new List<Exception>();

        internal UiLoop()
        {
            thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        internal bool IsUiThread => Thread.CurrentThread == thread;

        internal bool Idle
        {
            get
            {
                lock (gate)
                {
                    return queue.Count == 0 && !running && Volatile.Read(ref operations) == 0;
                }
            }
        }

        internal void Enqueue(Action action)
        {
            lock (gate)
            {
                queue.Enqueue(action);
                Monitor.PulseAll(gate);
            }
        }

        public override void Post(SendOrPostCallback d, object state) => Enqueue(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));

        public override void OperationStarted() => Interlocked.Increment(ref operations);

        public override void OperationCompleted() => Interlocked.Decrement(ref operations);

        public override SynchronizationContext CreateCopy() => this;

        // Runs the action on the UI thread and waits for it; its exception is thrown to the caller.
        internal void Invoke(Action action)
        {
            if (IsUiThread)
            {
                action();
                return;
            }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Enqueue(() =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.Wait();
            }
            if (error != null)
            {
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        void Loop()
        {
            SetSynchronizationContext(this);
            while (true)
            {
                Action action;
                lock (gate)
                {
                    while (queue.Count == 0)
                    {
                        Monitor.Wait(gate);
                    }
                    action = queue.Dequeue();
                    running = true;
                }
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    // An uncaught exception is recorded and the loop goes on, whereas on Android
                    // an uncaught exception on the main thread ends the app.
                    lock (Errors)
                    {
                        Errors.Add(e);
                    }
                    Console.Error.WriteLine("Uncaught exception on the UI thread: " + e);
                }
                finally
                {
                    if (Current != this)
                    {
                        SetSynchronizationContext(this);
                    }
                    lock (gate)
                    {
                        running = false;
                    }
                }
            }
        }
    }

    // The packaged resources: ids of the app's generated Resource class and the framework's, values/*.xml,
    // layout files and assets copied next to the app.
    internal static class Res
    {
        static readonly Dictionary<string, string> Kinds = new Dictionary<string, string>
        {
            ["Animation"] = "anim", ["Array"] = "array", ["Attribute"] = "attr", ["Boolean"] = "bool", ["Color"] = "color",
            ["Dimension"] = "dimen", ["Drawable"] = "drawable", ["Id"] = "id", ["Integer"] = "integer", ["Layout"] = "layout",
            ["Menu"] = "menu", ["Mipmap"] = "mipmap", ["String"] = "string", ["Style"] = "style", ["Xml"] = "xml",
        };
        static readonly Dictionary<int, KeyValuePair<string, string>> names = new Dictionary<int, KeyValuePair<string, string>>();
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        internal static string AppDir;
        internal const int EditId = 16908291;

        internal static void Load(Assembly app)
        {
            AppDir = Path.GetDirectoryName(app.Location);
            var generated = app.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.GetNestedType("Id") != null);
            AddIds(generated, "", n => n);
            AddIds(typeof(Android.Resource), "android:", Snake);
            names[EditId] = new KeyValuePair<string, string>("id", "edit");
            ids["android:id/edit"] = EditId;
            var libDir = Path.Combine(Path.GetDirectoryName(typeof(Res).Assembly.Location), "AndroidLib", "values");
            // Only the unqualified values folders are read, so qualified ones such as values-fr or
            // values-night are never used, unlike Android, which picks by the device
            // configuration.
            foreach (var dir in new[] { libDir, Path.Combine(AppDir, "Resources", "values") }.Where(Directory.Exists))
            {
                foreach (var file in Directory.GetFiles(dir, "*.xml").OrderBy(f => f, StringComparer.Ordinal))
                {
                    LoadValues(XDocument.Load(file).Root);
                }
            }
        }

        static void AddIds(Type resource, string prefix, Func<string, string> name)
        {
            foreach (var nested in resource?.GetNestedTypes() ?? new Type[0])
            {
                if (!Kinds.TryGetValue(nested.Name, out var kind))
                {
                    continue;
                }
                foreach (var f in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                {
                    var id = (int)f.GetValue(null);
                    names[id] = new KeyValuePair<string, string>(kind, name(f.Name));
                    ids[prefix + kind + "/" + name(f.Name)] = id;
                }
            }
        }

        static string Snake(string pascal) => string.Concat(pascal.Select((c, i) => char.IsUpper(c) && i > 0 ? "_" + char.ToLowerInvariant(c) : char.ToLowerInvariant(c).ToString()));

        static void LoadValues(XElement root)
        {
            foreach (var e in root.Elements())
            {
                var kind = e.Name.LocalName == "item" ? (string)e.Attribute("type") : e.Name.LocalName;
                var name = (string)e.Attribute("name");
                if (kind == null || name == null)
                {
                    continue;
                }
                if (kind.EndsWith("array"))
                {
                    values["array/" + name] = e.Elements("item").Select(i => i.Value).ToArray();
                }
                else
                {
                    values[kind + "/" + name] = e.Value;
                }
            }
        }

        internal static string Name(int id) => names.TryGetValue(id, out var n) ? n.Value : null;

        internal static string Kind(int id) => names.TryGetValue(id, out var n) ? n.Key : null;

        // "@+id/x", "@string/x", "@android:id/x" → the id; 0 if unknown.
        internal static int Id(string reference)
        {
            var r = reference.TrimStart('@', '?').Replace("+", "");
            return ids.TryGetValue(r, out var id) ? id : 0;
        }

        static object Value(int id, string kind)
        {
            if (Kind(id) == kind && values.TryGetValue(kind + "/" + Name(id), out var v))
            {
                return v;
            }
            throw new Android.Content.Res.Resources.NotFoundException(kind + " resource ID #0x" + id.ToString("x"));
        }

        // An id read as a string is coerced as Android does: an id item of values/*.xml holds "", a layout's @+id false.
        internal static string String(int id) => Kind(id) != "id" ? Text((string)Value(id, "string"))
            : values.TryGetValue("id/" + Name(id), out var v) ? (string)v : "false";

        internal static string[] Array(int id) => ((string[])Value(id, "array")).Select(Text).ToArray();

        internal static int Color(int id) => ParseColor(Resolve((string)Value(id, "color")));

        internal static float Dimension(int id)
        {
            var v = Resolve((string)Value(id, "dimen"));
            // The unit is dropped and the number returned as is, so 16dp gives 16, whereas
            // Android's getDimension converts to pixels with the display metrics.
            var number = new string(v.TakeWhile(c => char.IsDigit(c) || c == '.' || c == '-').ToArray());
            return float.Parse(number, System.Globalization.CultureInfo.InvariantCulture);
        }

        internal static int ParseColor(string s)
        {
            var hex = s.TrimStart('#');
            if (hex.Length <= 4)
            {
                hex = string.Concat(hex.Select(c => new string(c, 2)));
            }
            if (hex.Length == 6)
            {
                hex = "ff" + hex;
            }
            return (int)Convert.ToUInt32(hex, 16);
        }

        // A value that refers to another resource ("@color/x", "@string/x") is followed.
        static string Resolve(string raw)
        {
            var v = raw.Trim();
            while (v.StartsWith("@") && Id(v) != 0 && values.TryGetValue(Kind(Id(v)) + "/" + Name(Id(v)), out var next) && next is string s)
            {
                v = s.Trim();
            }
            return v;
        }

        // A text of a layout or of values/*.xml as Android shows it: references followed, quotes and escapes undone.
        internal static string Text(string raw)
        {
            if (raw == null)
            {
                return null;
            }
            if (raw.StartsWith("@string/") || raw.StartsWith("@android:string/"))
            {
                return String(Id(raw));
            }
            var sb = new StringBuilder();
            var quoted = false;
            for (var i = 0; i < raw.Length; i++)
            {
                var c = raw[i];
                if (c == '"')
                {
                    quoted = !quoted;
                }
                else if (c == '\\' && i + 1 < raw.Length)
                {
                    var n = raw[++i];
                    sb.Append(n == 'n' ? '\n' : n == 't' ? '\t' : n);
                }
                else if (char.IsWhiteSpace(c) && !quoted)
                {
                    if (sb.Length > 0 && sb[sb.Length - 1] != ' ')
                    {
                        sb.Append(' ');
                    }
                }
                else
                {
                    sb.Append(c);
                }
            }
            return raw.Contains("\"") ? sb.ToString() : sb.ToString().Trim();
        }

        // The file of a file-based resource (layout, menu, xml) copied next to the app.
        internal static string File(int id)
        {
            // Only the unqualified folder of the kind is searched, so layout-land and the like are
            // ignored; Android would pick the best match for the configuration.
            var dir = Path.Combine(AppDir, "Resources", Kind(id) ?? "");
            var file = Directory.Exists(dir) ? Directory.GetFiles(dir).FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), Name(id), StringComparison.OrdinalIgnoreCase)) : null;
            return file ?? throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + id.ToString("x"));
        }
    }
}

namespace StandIn
{
    // The attributes of one layout element, by local name (android: first).
    internal sealed class AttributeSet : Java.Lang.Object, Android.Util.IAttributeSet
    {
        readonly Dictionary<string, string> values = new Dictionary<string, string>();

        internal AttributeSet(XElement e)
        {
            foreach (var a in e.Attributes().Where(a => !a.IsNamespaceDeclaration).OrderBy(a => a.Name.NamespaceName.EndsWith("android") ? 0 : 1))
            {
                if (!values.ContainsKey(a.Name.LocalName))
                {
                    values[a.Name.LocalName] = a.Value;
                }
            }
        }

        internal string this[string name] => values.TryGetValue(name, out var v) ? v : null;

        internal string Text(string name) => Res.Text(this[name]);

        internal int Id(string name) => this[name] == null ? 0 : Res.Id(this[name]);
    }

    // LayoutInflater's work: a view per element of the layout file, its class found from the tag.
    internal static class Inflater
    {
        static readonly Dictionary<string, Type> byName = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

        internal static Android.Views.View Inflate(Android.Content.Context context, int resource, Android.Views.ViewGroup root, bool attach)
        {
            var file = Res.File(resource);
            var e = XDocument.Load(file).Root;
            if (e.Name.LocalName == "merge")
            {
                if (root == null || !attach)
                {
                    // Android throws InflateException here and at a class it cannot inflate; this
                    // stub throws InvalidOperationException.
                    throw new InvalidOperationException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true (" + file + ")");
                }
                Children(context, e, root, file);
                return root;
            }
            var view = Create(context, e, file);
            if (root != null && attach)
            {
                root.AddView(view);
                return root;
            }
            // With a root but attach false, Android still gives the view layout params generated
            // from root; this stub leaves root unused.
            return view;
        }

        static Android.Views.View Create(Android.Content.Context context, XElement e, string file)
        {
            var tag = e.Name.LocalName == "view" ? (string)e.Attribute("class") : e.Name.LocalName;
            var type = Find(context, tag) ?? throw new InvalidOperationException("Binary XML file " + file + ": Error inflating class " + tag);
            Android.Views.View view;
            try
            {
                view = (Android.Views.View)Activator.CreateInstance(type, context, new AttributeSet(e));
            }
            catch (TargetInvocationException ex)
            {
                throw new InvalidOperationException("Binary XML file " + file + ": Error inflating class " + tag, ex.InnerException);
            }
            if (view is Android.Views.ViewGroup group)
            {
                Children(context, e, group, file);
            }
            return view;
        }

        static void Children(Android.Content.Context context, XElement parent, Android.Views.ViewGroup group, string file)
        {
            foreach (var e in parent.Elements())
            {
                if (e.Name.LocalName == "include")
                {
                    // Only the include's id is applied; Android also lets the include's layout_*
                    // attributes override those of the included root.
                    var included = Inflate(context, Res.Id((string)e.Attribute("layout")), group, false);
                    var id = new AttributeSet(e).Id("id");
                    if (id != 0)
                    {
                        included.Id = id;
                    }
                    if (included != group)
                    {
                        group.AddView(included);
                    }
                }
                else if (e.Name.LocalName != "requestFocus" && e.Name.LocalName != "tag")
                {
                    group.AddView(Create(context, e, file));
                }
            }
        }

        // A plain tag is an Android.Widget or Android.Views class (the AppCompat one in an AppCompat activity);
        // a dotted tag is the class whose full name ends with it, leading segments dropped as needed.
        static Type Find(Android.Content.Context context, string tag)
        {
            var lib = typeof(Android.Views.View).Assembly;
            if (!tag.Contains("."))
            {
                var appCompat = context is AndroidX.AppCompat.App.AppCompatActivity ? lib.GetType("AndroidX.AppCompat.Widget.AppCompat" + tag) : null;
                return appCompat ?? lib.GetType("Android.Widget." + tag) ?? lib.GetType("Android.Views." + tag);
            }
            lock (byName)
            {
                for (var pass = 0; pass < 2; pass++)
                {
                    if (pass == 1 || byName.Count == 0)
                    {
                        foreach (var t in AppDomain.CurrentDomain.GetAssemblies().SelectMany(Types).Where(t => t.IsPublic && typeof(Android.Views.View).IsAssignableFrom(t)))
                        {
                            byName[t.FullName] = t;
                        }
                    }
                    var name = tag;
                    while (name != null)
                    {
                        if (byName.TryGetValue(name, out var type))
                        {
                            return type;
                        }
                        var dot = name.IndexOf('.');
                        name = dot < 0 ? null : name.Substring(dot + 1);
                    }
                }
            }
            return null;
        }

        static IEnumerable<Type> Types(Assembly a)
        {
            try
            {
                return a.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
    }

    // An options, drawer or sub menu; drawer menus are read from the app's menu resource.
    internal class Menu : Java.Lang.Object, Android.Views.ISubMenu, Android.Views.IContextMenu
    {
        readonly List<MenuItem> items = new List<MenuItem>();

        /// <summary>
        /// A titleRes of 0 gives an empty title here, where Android's Menu.add would throw
        /// Resources.NotFoundException.
        /// </summary>
        public Android.Views.IMenuItem Add(int groupId, int itemId, int order, int titleRes) => Add(itemId, order, titleRes == 0 ? "" : Res.String(titleRes));

        MenuItem Add(int itemId, int order, string title)
        {
            var item = new MenuItem(itemId, order, title);
            var at = items.FindLastIndex(i => i.Order <= order) + 1;
            items.Insert(at, item);
            return item;
        }

        public Android.Views.IMenuItem GetItem(int index) => items[index];

        public int Size() => items.Count;

        internal void Clear() => items.Clear();

        internal MenuItem Find(int id) => items.Select(i => i.ItemId == id ? i : ((Menu)i.SubMenu)?.Find(id)).FirstOrDefault(i => i != null);

        internal void Check(int id)
        {
            foreach (var i in items)
            {
                i.SetChecked(i.ItemId == id);
                ((Menu)i.SubMenu)?.Check(id);
            }
        }

        internal void Inflate(int menuRes) => Load(XDocument.Load(Res.File(menuRes)).Root);

        void Load(XElement menu)
        {
            foreach (var e in menu.Elements())
            {
                if (e.Name.LocalName == "group")
                {
                    // Attributes of the group element, such as checkableBehavior, visible and
                    // enabled, are not applied to its items, unlike Android.
                    Load(e);
                    continue;
                }
                var a = new AttributeSet(e);
                var item = Add(a.Id("id"), int.TryParse(a["orderInCategory"], out var order) ? order : 0, a.Text("title"));
                item.SetEnabled(a["enabled"] != "false").SetChecked(a["checked"] == "true");
                item.Visible = a["visible"] != "false";
                item.Icon = a["icon"] == null ? null : new Android.Graphics.Drawables.ResourceDrawable(Res.Id(a["icon"]));
                var sub = e.Element("menu");
                if (sub != null)
                {
                    item.Sub = new Menu();
                    item.Sub.Load(sub);
                }
            }
        }

        public override string ToString() => string.Join(", ", items);
    }

    internal sealed class MenuItem : Java.Lang.Object, Android.Views.IMenuItem
    {
        internal readonly int Order;
        internal string Title;
        internal Menu Sub;
        public Android.Graphics.Drawables.Drawable Icon { get; internal set; }
        internal bool Visible = true;
        internal Android.Views.ShowAsAction ShowAs;

        internal MenuItem(int id, int order, string title)
        {
            ItemId = id;
            Order = order;
            Title = title;
        }

        public int ItemId { get; }

        public bool IsChecked { get; private set; }

        internal bool IsEnabled { get; private set; } = true;

        public Android.Views.ISubMenu SubMenu => Sub;

        /// <summary>
        /// Checkability is not recorded here, unlike Android's MenuItem, which keeps it for
        /// isCheckable.
        /// </summary>
        public Android.Views.IMenuItem SetCheckable(bool c) => this;

        public Android.Views.IMenuItem SetChecked(bool c)
        {
            IsChecked = c;
            return this;
        }

        public Android.Views.IMenuItem SetEnabled(bool enabled)
        {
            IsEnabled = enabled;
            return this;
        }

        public Android.Views.IMenuItem SetIcon(int iconRes) => SetIcon(new Android.Graphics.Drawables.ResourceDrawable(iconRes));

        public Android.Views.IMenuItem SetIcon(Android.Graphics.Drawables.Drawable icon)
        {
            Icon = icon;
            return this;
        }

        public Android.Views.IMenuItem SetTitle(int titleRes)
        {
            Title = Res.String(titleRes);
            return this;
        }

        public void SetShowAsAction(Android.Views.ShowAsAction actionEnum) => ShowAs = actionEnum;

        public override string ToString() => Title + (IsChecked ? " [x]" : "") + (IsEnabled ? "" : " (disabled)") + (Visible ? "" : " (hidden)") + (Sub != null ? " {" + Sub + "}" : "");
    }

    // The content of an alert dialog (title, message, choice list, buttons), made into views when it shows.
    internal sealed class Alert
    {
        internal string Title, Message;
        internal Android.Views.View View;
        readonly SortedDictionary<int, KeyValuePair<string, EventHandler<Android.Content.DialogClickEventArgs>>> buttons =
            new SortedDictionary<int, KeyValuePair<string, EventHandler<Android.Content.DialogClickEventArgs>>>();
        readonly Dictionary<int, Android.Widget.Button> buttonViews = new Dictionary<int, Android.Widget.Button>();
        string[] items;
        int choiceMode;
        Func<int, bool> initiallyChecked;
        Action<object, int, bool> onItem;
        Android.App.Dialog dialog;
        Android.Widget.TextView messageView;
        Android.Widget.LinearLayout body;

        internal Android.Widget.ListView List { get; private set; }

        internal void SetButton(Android.Content.DialogButtonType which, string text, EventHandler<Android.Content.DialogClickEventArgs> handler) =>
            buttons[(int)which] = new KeyValuePair<string, EventHandler<Android.Content.DialogClickEventArgs>>(text, handler);

        internal void SetItems(string[] items, int choiceMode, Func<int, bool> initiallyChecked, Action<object, int, bool> onItem)
        {
            this.items = items;
            this.choiceMode = choiceMode;
            this.initiallyChecked = initiallyChecked;
            this.onItem = onItem;
        }

        internal void Attach(Android.App.Dialog dialog)
        {
            this.dialog = dialog;
            dialog.SetTitle(Title);
            if (items == null)
            {
                return;
            }
            List = new Android.Widget.ListView(dialog.Context) { ChoiceMode = choiceMode };
            List.Adapter = new Android.Widget.ArrayAdapter<string>(dialog.Context, 0, items);
            for (var i = 0; i < items.Length; i++)
            {
                if (initiallyChecked(i))
                {
                    List.SetItemChecked(i, true);
                }
            }
            List.ItemClick += (s, e) => onItem(dialog, e.Position, List.CheckedItemPositions.Get(e.Position));
        }

        internal void SetMessage(string message)
        {
            Message = message;
            if (messageView != null)
            {
                messageView.Text = message;
            }
            else if (body != null)
            {
                body.AddView(messageView = new Android.Widget.TextView(dialog.Context) { Text = message });
            }
        }

        internal Android.Widget.Button Button(int which) => buttonViews.TryGetValue(which, out var b) ? b : null;

        // Title, message, list and the buttons (negative before positive), once.
        internal void Build()
        {
            if (body != null)
            {
                return;
            }
            var context = dialog.Context;
            body = new Android.Widget.LinearLayout(context) { Orientation = Android.Widget.Orientation.Vertical };
            if (dialog.Title != null)
            {
                body.AddView(new Android.Widget.TextView(context) { Text = dialog.Title });
            }
            if (Message != null)
            {
                body.AddView(messageView = new Android.Widget.TextView(context) { Text = Message });
            }
            if (View != null)
            {
                body.AddView(View);
            }
            if (List != null)
            {
                body.AddView(List);
            }
            foreach (var b in buttons)
            {
                var which = b.Key;
                var handler = b.Value.Value;
                var button = new Android.Widget.Button(context) { Text = b.Value.Key };
                button.Click += (s, e) =>
                {
                    handler?.Invoke(dialog, new Android.Content.DialogClickEventArgs(which));
                    dialog.Dismiss();
                };
                buttonViews[which] = button;
                body.AddView(button);
            }
            dialog.SetContentView(body);
        }
    }

    // The body of both dialog builders (Android.App's and AppCompat's): each setter returns TBuilder, Create makes TDialog.
    public abstract class AlertBuilder<TBuilder, TDialog> : Java.Lang.Object where TBuilder : AlertBuilder<TBuilder, TDialog> where TDialog : Android.App.Dialog
    {
        internal readonly Android.Content.Context context;
        internal readonly Alert alert = new Alert();

        protected AlertBuilder(Android.Content.Context context)
        {
            this.context = context;
        }

        public TBuilder SetTitle(string title)
        {
            alert.Title = title;
            return (TBuilder)this;
        }

        public TBuilder SetMessage(string message)
        {
            alert.Message = message;
            return (TBuilder)this;
        }

        public TBuilder SetPositiveButton(string text, EventHandler<Android.Content.DialogClickEventArgs> handler)
        {
            alert.SetButton(Android.Content.DialogButtonType.Positive, text, handler);
            return (TBuilder)this;
        }

        public TBuilder SetNegativeButton(string text, EventHandler<Android.Content.DialogClickEventArgs> handler)
        {
            alert.SetButton(Android.Content.DialogButtonType.Negative, text, handler);
            return (TBuilder)this;
        }

        public TBuilder SetSingleChoiceItems(string[] items, int checkedItem, EventHandler<Android.Content.DialogClickEventArgs> handler)
        {
            alert.SetItems(items, Android.Widget.AbsListView.ChoiceSingle, i => i == checkedItem, (d, i, c) => handler?.Invoke(d, new Android.Content.DialogClickEventArgs(i)));
            return (TBuilder)this;
        }

        public TBuilder SetMultiChoiceItems(string[] items, bool[] checkedItems, EventHandler<Android.Content.DialogMultiChoiceClickEventArgs> handler)
        {
            alert.SetItems(items, Android.Widget.AbsListView.ChoiceMultiple, i => checkedItems != null && checkedItems[i], (d, i, c) =>
            {
                if (checkedItems != null)
                {
                    checkedItems[i] = c;
                }
                handler?.Invoke(d, new Android.Content.DialogMultiChoiceClickEventArgs(i, c));
            });
            return (TBuilder)this;
        }

        public abstract TDialog Create();

        public TDialog Show()
        {
            var d = Create();
            d.Show();
            return d;
        }
    }
}
