/*
 * Serializable holder of public fields with no behavior; each field keeps its default (0, false or
 * null) until assigned.
 */
using System;

namespace EasyFeedback.APIs
{
    [Serializable]
    public class Badges
    {
        public int votes;

        public bool viewingMemberVoted;

        public bool subscribed;

        public string fogbugz;

        public int checkItems;

        public int checkItemsChecked;

        public int comments;

        public int attachments;

        public bool description;

        /// <summary>
        /// Held as a raw string; no date parsing happens here.
        /// </summary>
        public string due;

        public bool dueComplete;
    }
}
