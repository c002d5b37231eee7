/*
 * Parses a ranking payload into two display lists held in lazily created statics. One list is
 * ordered by score and includes the local device once it has a total; the other is ordered by
 * popularity and leaves the device out. Bar widths are scaled so that the top entry of each list
 * fills a fixed width.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using MyPhone.ViewModel;
using MyPhone.Model;

namespace MyPhone.ViewModel
{
    public class ScoreTopVM
    {
        private static ScoreTops _scoreTop;
        public static ScoreTops ScoreTop
        {
            get
            {
                if (_scoreTop == null)
                {
                    _scoreTop = new ScoreTops();
                }
                return _scoreTop;
            }
        }

        private static ScoreTops _popularityTop;
        public static ScoreTops PopularityTop
        {
            get
            {
                if (_popularityTop == null)
                {
                    _popularityTop = new ScoreTops();
                }
                return _popularityTop;
            }
        }

        public static void Update(string json)
        {
            // Empty or whitespace input, or "null" or "0" in any letter case, leaves both lists
            // and the ranking unchanged.
            if (string.IsNullOrWhiteSpace(json) || json.ToLower() == "null" || json.ToLower() == "0")
            {
                return;
            }

            var jData = JObject.Parse(json);

            ScoreVM.Score.Ranking = (double)jData["Ranking"];

            var scores = new List<ScoreTop>();
            var list = jData["Scores"] as JArray;
            foreach (var item in list.Children())
            {
                var p = new ScoreTop();
                p.DeviceName = item["n"].ToString();
                p.Score = int.Parse(item["s"].ToString());
                // Popularity arrives scaled by 10000, so "25000" becomes 2.5.
                p.Popularity = int.Parse(item["p"].ToString()) / 10000f;
                p.IsSelf = false;
                scores.Add(p);
            }

            // The device's own entry is added only once a total exists, and it is placed among the
            // others by score.
            if (ScoreVM.Score.Total > 0)
            {
                var self = new ScoreTop();
                self.DeviceName = Resources.AppResources.YourPhone;
                self.Score = ScoreVM.Score.Total;
                self.IsSelf = true;
                scores.Add(self);
                scores = scores.OrderByDescending(p => p.Score).ToList();
            }
            //重新排序
            scores = scores.OrderByDescending(p => p.Score).ToList();

            var scoreMax = scores.First();
            var popularityMax = scores.OrderByDescending(p => p.Popularity).ToList().First();

            var wScore = 370d;
            var wPop = 355d;

            scoreMax.Width = wScore;
            popularityMax.WidthPopularity = wPop;

            for (int i = 0; i < scores.Count; i++)
            {
                // Widths are proportional to the leader: a score of 600 against a top score of
                // 1200 gives 600 / 1200 * 370 = 185.
                scores[i].Width = (double)scores[i].Score / scoreMax.Score * wScore;
                scores[i].WidthPopularity = scores[i].Popularity / popularityMax.Popularity * wPop;
            }

            ScoreTop.Items = scores;
            // The popularity list excludes the device's own entry, because the payload supplies no
            // popularity for it.
            PopularityTop.Items = scores.Where(p => !p.IsSelf).OrderByDescending(p => p.Popularity).ToList();
        }
    }
}
