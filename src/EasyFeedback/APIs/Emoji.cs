/*
 * Serializable class with no fields, so an instance carries no data.
 */
using System;

namespace EasyFeedback.APIs
{
    [Serializable]
    public class Emoji
    {
    }
}
