/*
 * Serializable plain data: five public fields, four strings plus a uses count.
 */
using System;

namespace EasyFeedback.APIs
{
    [Serializable]
    public class CardLabel
    {
        public string id;
        public string idBoard;
        public string name;
        public string color;
        public int uses;
    }
}
