// Android stand-in: AndroidX.Activity, AndroidX.Activity.Result(.Contract) and AndroidX.Fragment.App (fragments and their manager).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using AndroidX.Activity.Result;
using AndroidX.Activity.Result.Contract;

namespace AndroidX.Activity
{
    public class ComponentActivity : Android.App.Activity
    {
    }
}

namespace AndroidX.Activity.Result
{
    public class ActivityResult : Java.Lang.Object, IParcelable
    {
        public ActivityResult(int resultCode, Intent data)
        {
            ResultCode = resultCode;
            Data = data;
        }

        public int ResultCode { get; }

        public Intent Data { get; }
    }

    public interface IActivityResultCallback : Android.Runtime.IJavaObject, Java.Interop.IJavaPeerable
    {
        void OnActivityResult(Java.Lang.Object result);
    }

    public abstract class ActivityResultLauncher : Java.Lang.Object
    {
        public abstract void Launch(Java.Lang.Object input);
    }
}

namespace AndroidX.Activity.Result.Contract
{
    public abstract class ActivityResultContract : Java.Lang.Object
    {
    }

    public sealed class ActivityResultContracts : Java.Lang.Object
    {
        public sealed class StartActivityForResult : ActivityResultContract
        {
        }
    }
}

namespace AndroidX.Fragment.App
{
    public class FragmentActivity : AndroidX.Activity.ComponentActivity
    {
        FragmentManager fragments;

        public FragmentManager SupportFragmentManager => fragments = fragments ?? new FragmentManager(this, null);

        internal override void DispatchFragments(Stage stage) => fragments?.Dispatch(stage);

        internal override void CreateFragmentMenus(IMenu menu) => fragments?.CreateMenus(menu);

        internal override bool SelectFragmentOptionsItem(IMenuItem item) => fragments?.SelectItem(item) ?? false;
    }

    public class Fragment : Java.Lang.Object
    {
        FragmentManager child;
        bool hasOptionsMenu;
        internal FragmentManager Manager;
        internal int ContainerId;
        internal Stage State;
        ViewGroup container;

        public FragmentActivity Activity => Manager?.Host;

        public Context Context => Activity;

        public Resources Resources => (Activity ?? throw new InvalidOperationException("Fragment " + this + " not attached to a context.")).Resources;

        public LayoutInflater LayoutInflater => LayoutInflater.From(Activity);

        public FragmentManager FragmentManager => Manager;

        public FragmentManager ChildFragmentManager => child = child ?? new FragmentManager(Activity, this);

        internal FragmentManager ChildManager => child;

        public string Tag { get; internal set; }

        public Bundle Arguments { get; set; }

        public View View { get; private set; }

        public bool HasOptionsMenu
        {
            get => hasOptionsMenu;
            set
            {
                hasOptionsMenu = value;
                Activity?.InvalidateOptionsMenu();
            }
        }

        public void SetHasOptionsMenu(bool hasMenu) => HasOptionsMenu = hasMenu;

        public void StartActivityForResult(Intent intent, int requestCode) =>
            StandIn.Device.Launch(intent, Activity, requestCode, (r, d) => OnActivityResult(requestCode, (int)r, d));

        /// <summary>
        /// The contract is ignored: Launch casts its input to an Intent and always hands back an
        /// ActivityResult, which in AndroidX is the behavior of the StartActivityForResult contract
        /// only. AndroidX also throws when a fragment registers after it has been created, and this
        /// stub does not check for that.
        /// </summary>
        public ActivityResultLauncher RegisterForActivityResult(ActivityResultContract contract, IActivityResultCallback callback) => new Launcher(this, callback);

        public virtual void OnAttach(Context context)
        {
        }

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

        public virtual void OnStart()
        {
        }

        public virtual void OnResume()
        {
        }

        public virtual void OnPause()
        {
        }

        public virtual void OnStop()
        {
        }

        public virtual void OnDestroyView()
        {
        }

        public virtual void OnDestroy()
        {
        }

        public virtual void OnDetach()
        {
        }

        public virtual void OnLowMemory()
        {
        }

        public virtual void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
        }

        public virtual void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo)
        {
        }

        public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
        }

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        // Moves the fragment up or down its lifecycle, one Android step at a time, its children following.
        internal void MoveTo(Stage target)
        {
            while (State != target)
            {
                var up = target > State && target != Stage.Destroyed || State == Stage.None;
                if (up && target == Stage.Destroyed)
                {
                    return;
                }
                Step(up);
            }
        }

        void Step(bool up)
        {
            if (up)
            {
                switch (State)
                {
                    case Stage.None:
                        OnAttach(Activity);
                        State = Stage.Created;
                        // The saved state is always null in this stub, so nothing is restored,
                        // whereas AndroidX passes the saved bundle when it recreates a fragment.
                        OnCreate(null);
                        container = ContainerId == 0 ? null : Manager.Container(ContainerId);
                        View = OnCreateView(LayoutInflater, container, null);
                        if (View != null && container != null)
                        {
                            container.AddView(View);
                        }
                        break;
                    case Stage.Created:
                        OnStart();
                        State = Stage.Started;
                        break;
                    default:
                        OnResume();
                        State = Stage.Resumed;
                        break;
                }
                child?.Dispatch(State);
                return;
            }
            switch (State)
            {
                case Stage.Resumed:
                    child?.Dispatch(Stage.Started);
                    OnPause();
                    State = Stage.Started;
                    break;
                case Stage.Started:
                    child?.Dispatch(Stage.Created);
                    OnStop();
                    State = Stage.Created;
                    break;
                default:
                    child?.Dispatch(Stage.Destroyed);
                    OnDestroyView();
                    if (View != null)
                    {
                        (View.Parent as ViewGroup)?.RemoveView(View);
                    }
                    View = null;
                    OnDestroy();
                    OnDetach();
                    State = Stage.Destroyed;
                    break;
            }
        }

        sealed class Launcher : ActivityResultLauncher
        {
            readonly Fragment fragment;
            readonly IActivityResultCallback callback;

            internal Launcher(Fragment fragment, IActivityResultCallback callback)
            {
                this.fragment = fragment;
                this.callback = callback;
            }

            public override void Launch(Java.Lang.Object input) =>
                StandIn.Device.Launch((Intent)input, fragment.Activity, 0, (r, d) => callback.OnActivityResult(new ActivityResult((int)r, d)));
        }
    }

    /// <summary>
    /// No dialog behavior is shown for this stub: AndroidX's DialogFragment creates, shows and
    /// dismisses a Dialog, and this subclass adds nothing to Fragment.
    /// </summary>
    public class DialogFragment : Fragment
    {
    }

    // Pages are fragments of the given manager, put into the pager when it shows them.
    public abstract class FragmentPagerAdapter : AndroidX.ViewPager.Widget.PagerAdapter
    {
        readonly FragmentManager manager;
        readonly Dictionary<int, Fragment> pages = new Dictionary<int, Fragment>();

        protected FragmentPagerAdapter(FragmentManager fm)
        {
            manager = fm;
        }

        public abstract Fragment GetItem(int position);

        internal override void ShowPages(AndroidX.ViewPager.Widget.ViewPager pager, int current)
        {
            for (var i = Math.Max(0, current - 1); i <= Math.Min(Count - 1, current + 1); i++)
            {
                if (!pages.ContainsKey(i))
                {
                    pages[i] = (Fragment)InstantiateItem(pager, i);
                }
            }
        }

        // The page of that position: here always a new one from GetItem, as the stand-in restores no fragments.
        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            var page = GetItem(position);
            // The page is added at once through the manager, while AndroidX adds it in a
            // transaction that is committed only when the pager finishes its update.
            manager.Add(container.Id, page, "android:switcher:" + container.Id + ":" + position);
            return page;
        }

        internal override View PageView(int position) => pages.TryGetValue(position, out var f) ? f.View : null;

        internal override void DropPages()
        {
            foreach (var f in pages.Values)
            {
                manager.Remove(f);
            }
            pages.Clear();
        }
    }

    public class FragmentManager : Java.Lang.Object
    {
        internal readonly FragmentActivity Host;
        readonly Fragment parent;
        readonly List<Fragment> added = new List<Fragment>();
        readonly List<Action> pending = new List<Action>();

        internal FragmentManager(FragmentActivity host, Fragment parent)
        {
            Host = host;
            this.parent = parent;
        }

        public IList<Fragment> Fragments => added.ToList();

        public Fragment FindFragmentByTag(string tag) => added.LastOrDefault(f => f.Tag == tag);

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        // The stage the fragments of this manager follow: their host's, resumed at most.
        Stage HostStage => parent?.State ?? (Host.Stage == Stage.Destroyed ? Stage.Destroyed : Host.Stage);

        internal ViewGroup Container(int id) => (parent == null ? Host.FindViewById(id) : parent.View?.FindViewById(id)) as ViewGroup
            ?? throw new ArgumentException("No view found for id 0x" + id.ToString("x") + " (" + StandIn.Res.Name(id) + ") for fragment");

        internal void Enqueue(Action operations)
        {
            pending.Add(operations);
            StandIn.Device.Post(ExecutePending);
        }

        internal void ExecutePending()
        {
            if (pending.Count == 0)
            {
                return;
            }
            while (pending.Count > 0)
            {
                var ops = pending[0];
                pending.RemoveAt(0);
                ops();
            }
            Host.InvalidateOptionsMenu();
        }

        internal void Add(int containerId, Fragment fragment, string tag)
        {
            if (fragment.Manager != null && fragment.State != Stage.Destroyed)
            {
                throw new InvalidOperationException("Fragment already added: " + fragment);
            }
            fragment.Manager = this;
            fragment.ContainerId = containerId;
            fragment.Tag = tag ?? fragment.Tag;
            fragment.State = Stage.None;
            added.Add(fragment);
            var stage = HostStage;
            if (stage != Stage.None && stage != Stage.Destroyed)
            {
                fragment.MoveTo(stage);
            }
        }

        internal void Remove(Fragment fragment)
        {
            if (added.Remove(fragment))
            {
                fragment.MoveTo(Stage.Destroyed);
                fragment.Manager = null;
            }
        }

        internal void Replace(int containerId, Fragment fragment, string tag)
        {
            foreach (var f in added.Where(f => f.ContainerId == containerId).ToList())
            {
                Remove(f);
            }
            Add(containerId, fragment, tag);
        }

        internal void Dispatch(Stage stage)
        {
            if (stage != Stage.Created && stage != Stage.Destroyed)
            {
                ExecutePending();
            }
            var down = stage == Stage.Destroyed || added.Any(f => f.State > stage && f.State != Stage.Destroyed);
            foreach (var f in (down ? added.AsEnumerable().Reverse() : added).ToList())
            {
                f.MoveTo(stage);
            }
        }

        internal void CreateMenus(IMenu menu)
        {
            foreach (var f in added.Where(f => f.State >= Stage.Created && f.State != Stage.Destroyed))
            {
                if (f.HasOptionsMenu)
                {
                    f.OnCreateOptionsMenu(menu, new MenuInflater());
                }
                f.ChildManager?.CreateMenus(menu);
            }
        }

        internal bool SelectItem(IMenuItem item) =>
            added.ToList().Any(f => f.HasOptionsMenu && f.OnOptionsItemSelected(item) || (f.ChildManager?.SelectItem(item) ?? false));
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        readonly FragmentManager manager;
        readonly List<Action> operations = new List<Action>();
        bool committed;

        internal FragmentTransaction(FragmentManager manager)
        {
            this.manager = manager;
        }

        /// <summary>
        /// All four animations are ignored and changes appear at once, while AndroidX plays them
        /// when the transaction runs.
        /// </summary>
        public FragmentTransaction SetCustomAnimations(int enter, int exit, int popEnter, int popExit) => this;

        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag)
        {
            operations.Add(() => manager.Replace(containerViewId, fragment, tag));
            return this;
        }

        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag)
        {
            operations.Add(() => manager.Add(containerViewId, fragment, tag));
            return this;
        }

        public FragmentTransaction Remove(Fragment fragment)
        {
            operations.Add(() => manager.Remove(fragment));
            return this;
        }

        // The transaction runs on a later turn of the UI queue, as on Android.
        public int Commit()
        {
            // AndroidX also throws when commit is called after the host has saved its state, but
            // this stub tracks no saved state and so never throws for that.
            if (committed)
            {
                throw new InvalidOperationException("commit already called");
            }
            committed = true;
            manager.Enqueue(() => operations.ForEach(o => o()));
            return -1;
        }
    }
}
