/*
 * The shared state CommonUtil loads and saves: the last recommend-check time and the recommended
 * apps.
 */
using System.Collections.Generic;

namespace CommonTool
{
    internal class SavedRecommendInfo
    {
        public long LastCheckAppUpdateTimeTicks;

        public long LastCheckRecommendAppUpdateTimeTicks;
        public List<RecommendAppInfo> RecommendAppInfoList;

    }
}
