// Stand-in for Sirenix.Serialization.DataFormat: the format SerializationUtility writes. Only JSON
// is used.
namespace Sirenix.Serialization
{
    public enum DataFormat
    {
        JSON
    }
}
