/*
 * Shows the stored feeds as a column of items and opens the contact's conversation when one is
 * clicked. RefreshFeed runs on load and rebuilds every item only when the sorted list differs from
 * the one last shown.
 */
using System;
using System.Windows.Forms;
using ChatAPI;

namespace welsalor
{
    public partial class TabFeed : UserControl
    {
        /// <summary>
        /// Points to the most recently constructed instance.
        /// </summary>
        public static TabFeed Instance;
        /// <summary>
        /// The list shown last; it starts empty so the first refresh with any feeds builds the
        /// items.
        /// </summary>
        Feed[] m_displayedFeeds = new Feed[0];

        public TabFeed()
        {
            Instance = this;
            InitializeComponent();
        }

        protected override void OnLoad(EventArgs e)
        {
            RefreshFeed();
            base.OnLoad(e);
        }

        internal void RefreshFeed()
        {
            var list = DataStorage.GetSortedFeed();
            if (UpdateFeedNeeded(list))
            {
                m_displayedFeeds = list;
                // Disposing an item also takes it out of the panel.
                while (pnlFeed.Controls.Count > 0)
                    pnlFeed.Controls[0].Dispose();

                foreach (var feed in list)
                {
                    var item = new ItemFeed();
                    item.Setup(ItemFeed_Click);
                    item.dataFeed = feed;
                    pnlFeed.Controls.Add(item);
                }
            }
        }

        /// <summary>
        /// Order counts: the same feeds in a new order rebuild the items.
        /// </summary>
        bool UpdateFeedNeeded(Feed[] list)
        {
            if (list.Length != m_displayedFeeds.Length)
                return true;

            for (var i = 0; i < list.Length; i++)
            {
                if (list[i] != m_displayedFeeds[i])
                    return true;
            }

            return false;
        }

        /// <summary>
        /// A click may come from a child control of an item, in which case its direct parent is
        /// taken as the item.
        /// </summary>
        void ItemFeed_Click(object sender, EventArgs e)
        {
            var item = sender as ItemFeed;
            if (item == null)
                item = (ItemFeed)((Control)sender).Parent;

            TabChat.Instance.ShowConversation(item.dataFeed.Contact);
        }
    }
}
