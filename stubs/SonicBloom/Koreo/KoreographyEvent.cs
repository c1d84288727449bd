// Stand-in for SonicBloom.Koreo.KoreographyEvent: a music event placed on a track, here carrying an
// optional text payload. The host or a test makes one and fires it through Koreographer.
namespace SonicBloom.Koreo
{
    public class KoreographyEvent
    {
        private readonly string textValue;

        /// <summary>
        /// An event with the given text payload, or with no payload when it is null.
        /// </summary>
        public KoreographyEvent(string textValue = null)
        {
            this.textValue = textValue;
        }

        public bool HasTextPayload()
        {
            return textValue != null;
        }

        public string GetTextValue()
        {
            return textValue;
        }
    }
}
