/*
 * Binds a DadosListFAQ of ModelFAQ entries to a RecyclerView. OnCreateViewHolder inflates the
 * itemfaq layout and wraps it in a FAQViewHolder, which looks up the Texto and Descricao views
 * once. OnBindViewHolder then copies the entry at the given position into those cached views.
 * ItemCount reads the list's current Count on every call.
 */
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Landevo.ClassActivity.Model;

namespace Landevo.ClassActivity.Adapter
{
    /// <summary>
    /// One itemfaq row per entry, with its Texto and Descricao.
    /// </summary>
    public class RecyclerAdapter : RecyclerView.Adapter
    {
        private DadosListFAQ<ModelFAQ> mListItems;

        public RecyclerAdapter(DadosListFAQ<ModelFAQ> listItems)
        {
            mListItems = listItems;
        }

        public override int ItemCount => mListItems.Count;

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Passing false for attachToRoot lets the RecyclerView add the row itself, while
            // parent still supplies the layout params.
            View linha = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.itemfaq, parent, false);
            return new FAQViewHolder(linha);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var faq = (FAQViewHolder)holder;
            faq.Texto.Text = mListItems[position].Texto;
            faq.Descricao.Text = mListItems[position].Descricao;
        }

        public class FAQViewHolder : RecyclerView.ViewHolder
        {
            public TextView Texto { get; }
            public TextView Descricao { get; }

            public FAQViewHolder(View itemView) : base(itemView)
            {
                Texto = itemView.FindViewById<TextView>(Resource.Id.Texto);
                Descricao = itemView.FindViewById<TextView>(Resource.Id.Descricao);
            }
        }
    }
}
