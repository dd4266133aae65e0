using System.Collections.Generic;

namespace Fenvevo.Core.Workbench
{
    /// <summary>
    /// The help topic of each window, in the new help files (English and Japanese) and in the old ones.
    /// </summary>
    public static class HelpTopicTitles
    {
        private static readonly Dictionary<string, string> newTopicTitles = new Dictionary<string, string>
        {
            { "CounterSummary", "/accounting/counter_summary.htm" },
        };

        private static readonly Dictionary<string, string> oldTopicTitles = new Dictionary<string, string>
        {
            { "CounterSummary", "/html/Accounting_CounterSummary.htm" },
        };

        public static string GetNewTopicTitle(string windowName)
        {
            return newTopicTitles[windowName];
        }

        public static string GetOldTopicTitle(string windowName)
        {
            return oldTopicTitles[windowName];
        }
    }
}
