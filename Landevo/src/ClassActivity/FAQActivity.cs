/*
 * FAQ screen that lists entries in a RecyclerView through RecyclerAdapter, under a toolbar with an
 * up arrow. The entries are built in code, copied in order into a DadosListFAQ and handed to the
 * adapter. The toolbar's up arrow and the hardware back key both finish the activity. Because of
 * NoHistory, the screen is also dropped from the back stack once the user leaves it.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V7.App;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Support.V7.Widget;
using Landevo.ClassActivity.Adapter;
using Landevo.ClassActivity.Model;
using Landevo;

namespace Landevo.ClassActivity
{
    [Activity(Theme = "@style/Theme.NoTitle", NoHistory = true)]
    public class FAQActivity : AppCompatActivity
    {
        Android.Support.V7.Widget.Toolbar mToolbar;
        Android.Widget.ProgressBar mProgressBar;
        Android.Support.V7.Widget.RecyclerView mRecyclerView;
        RecyclerView.LayoutManager mLayoutManager;
        RecyclerView.Adapter mAdapter;
        /// <summary>
        /// The collection the adapter reads its rows from.
        /// </summary>
        DadosListFAQ<ModelFAQ> mListItems;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.faq);

            mToolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            mProgressBar = FindViewById<Android.Widget.ProgressBar>(Resource.Id.progressBar);
            mRecyclerView = FindViewById<Android.Support.V7.Widget.RecyclerView>(Resource.Id.recyclerView);

            // This manager is replaced below by an explicit vertical, non-reversed one before the
            // adapter is attached.
            mLayoutManager = new LinearLayoutManager(this);
            mRecyclerView.SetLayoutManager(mLayoutManager);

            // Entries are fixed in code; nothing is loaded from storage or the network.
            List<ModelFAQ> data = new List<ModelFAQ>();
            data.Add(new ModelFAQ
            {
                Texto = "Carla",
                Descricao = "5550000001"
            });
            
            data.Add(new ModelFAQ
            {
                Texto = "Paulo",
                Descricao = "5550000002"
            });

            mListItems = new DadosListFAQ<ModelFAQ>();

            // Copies each entry into the adapter's collection, keeping their order.
            foreach (ModelFAQ item in data) {
                mListItems.Add(item);
            }

            mLayoutManager = new Android.Support.V7.Widget.LinearLayoutManager(this, Android.Support.V7.Widget.LinearLayoutManager.Vertical, false);
            mRecyclerView.SetLayoutManager(mLayoutManager);
            
            mAdapter = new RecyclerAdapter(mListItems);
            mRecyclerView.SetAdapter(mAdapter);

            // SetSupportActionBar must run before SupportActionBar is read, because until then
            // that property has no toolbar behind it.
            SetSupportActionBar(mToolbar);
            // Shows the up arrow that OnOptionsItemSelected handles as the Home item.
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetDisplayShowTitleEnabled(false);
            SupportActionBar.SetDefaultDisplayHomeAsUpEnabled(false);
        }

        /// <summary>
        /// The Home item finishes the screen, yet the call still goes to base and returns base's
        /// result.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                Finish();
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Back is consumed: the activity finishes and true is returned, so base does not also
        /// handle the key.
        /// </summary>
        public override bool OnKeyDown(Android.Views.Keycode keyCode, KeyEvent e)
        {
            if (keyCode == Keycode.Back)
            {
                Finish();
                return true;
            }
            return base.OnKeyDown(keyCode, e);
        }
    }
}
