/*
 * Serializable wrapper holding one Emoji reference, null until assigned.
 */
using System;

namespace EasyFeedback.APIs
{
    [Serializable]
    public class Descdata
    {
        public Emoji emoji;
    }
}
