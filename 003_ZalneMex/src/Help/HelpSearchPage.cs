/*
 * Builds the item list for a search results page from ranked hits. Video hits are pooled into one
 * video grid, while other hits are merged per page and sorted by weight. A title item is put on
 * top. Clicks on a kept result are forwarded through OnClickPage.
 */
using System;
using System.Collections.Generic;
using ZalneMex.Utilities;
using ZalneMex.Languages;

namespace ZalneMex.Help
{
    class HelpSearchPage : IHelpPage
    {
        public event VObject OnClickPage;

        private List<IHelpPageItem> MyItems = new List<IHelpPageItem>();

        private LangText MyText = new LangText("~Search");

        public HelpSearchPage(List<HelpSearchResult> SearchResults, List<string> Words)
        {
            HelpPageData LastPage = null;
            HelpSearchResult LastResult = null;
            HelpVideoListData VideoList = new HelpVideoListData();
            bool HasVideo = false;

            // With no hits the page holds only this text item. The weight sort below then has a
            // single item and never casts it.
            if (SearchResults.Count == 0)
            {
                MyItems.Add(new HelpTextData(new LangText("~SearchNotFound")));
            }
            
            for (int I = 0; I < SearchResults.Count; I++)
            {
                if (SearchResults[I].IsVideo)
                {
                    HasVideo = true;

                    // A single video hit is gathered as it is; a video list adds its matching videos.
                    HelpVideoData SingleVideo = SearchResults[I].Page[SearchResults[I].Index] as HelpVideoData;
                    if (SingleVideo != null)
                    {
                        VideoList.Add(SingleVideo);
                        continue;
                    }

                    HelpVideoListData SourceVideos = (HelpVideoListData)SearchResults[I].Page[SearchResults[I].Index];

                    // From a video list hit, videos that are not playlist entries and match all
                    // words are gathered first. The any-word pass below runs only while the pooled
                    // list is still empty, and that count includes videos gathered from earlier
                    // hits.
                    for (int J = 0; J < SourceVideos.Count; J++)
                    {
                        if (string.IsNullOrEmpty(SourceVideos[J].Playlist) &&
                            SourceVideos[J].ContainsAll(Words))
                        {
                            VideoList.Add(SourceVideos[J]);
                        }
                    }

                    if (VideoList.Count == 0)
                    {
                        for (int J = 0; J < SourceVideos.Count; J++)
                        {
                            if (string.IsNullOrEmpty(SourceVideos[J].Playlist) && SourceVideos[J].Contains(Words))
                            {
                                VideoList.Add(SourceVideos[J]);
                            }
                        }
                    }
                
                }
                else if (LastPage != SearchResults[I].Page || SearchResults[I].Page == null)
                {
                    // A hit starts a new entry when its page differs from the previous kept hit's
                    // page or has no page. Consecutive hits on one page merge into the first, so
                    // the else branch runs only after LastResult has been set.
                    MyItems.Add(SearchResults[I]);
                    LastPage = SearchResults[I].Page;
                    LastResult = SearchResults[I];
                    LastResult.OnClick += new VObject(LastResult_OnClick);
                }
                else
                {
                    // Merged hits add their weight. Only hits whose Index is above 1 also pass
                    // their item to the kept result.
                    LastResult.Weight += SearchResults[I].Weight;

                    if (SearchResults[I].Index > 1)
                        LastResult.AddItems(SearchResults[I].Page[SearchResults[I].Index]);
                }
            }

            IHelpPageItem TestItem = null;
            bool Again = false;

            do
            {
                Again = false;

                // Bubble sort by descending weight, repeated until a pass makes no swap. Because
                // the sort is stable, equal weights keep their original order.
                for (int I = 0; I < MyItems.Count - 1; I++)
                {
                    if (((HelpSearchResult)MyItems[I]).Weight < ((HelpSearchResult)MyItems[I + 1]).Weight)
                    {
                        TestItem = MyItems[I];
                        MyItems[I] = MyItems[I + 1];
                        MyItems[I + 1] = TestItem;
                        Again = true;
                    }
                }
            }
            while (Again);

            if (HasVideo)
            {
                // The video grid goes second when the top result has an Alternative and first
                // otherwise. The title inserted last pushes both down one place.
                if (MyItems.Count > 0 && ((HelpSearchResult)MyItems[0]).Alternative != null)
                {
                    MyItems.Insert(1, VideoList);
                }
                else
                {
                    MyItems.Insert(0, VideoList);
                }
            }

            MyItems.Insert(0, new HelpTitleData("Search", new LangText("Search")));
        }

        private void LastResult_OnClick(object Value)
        {
            if (OnClickPage != null)
            {
                OnClickPage(Value);
            }
        }

        public LangText Text
        {
            get
            {
                return MyText;
            }
            set
            {
                MyText = value;
            }
        }

        public int Count
        {
            get
            {
                return MyItems.Count;
            }
        }

        public IHelpPageItem this[int Index]
        {
            get
            {
                return MyItems[Index];
            }
        }
    }
}
