// Stand-in for Sirenix.Serialization.SerializationUtility: writes a value to UTF-8 JSON bytes and
// reads it back, through Newtonsoft.Json. As the engine's serializer does, it keeps public fields
// and private fields marked [SerializeField] (not properties, readonly or [NonSerialized] fields),
// and writes a "$type" name wherever a field's value is of a type other than the one declared, so
// polymorphic save data round-trips. Engine object references (UnityEngine.Object) are written as
// null.
using System;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace Sirenix.Serialization
{
    public static class SerializationUtility
    {
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            ContractResolver = new SerializedFieldsResolver(),
            Converters = { new EngineObjectConverter() },
            Formatting = Formatting.Indented
        };

        public static byte[] SerializeValue<T>(T value, DataFormat format)
        {
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value, settings));
        }

        // Data that doesn't parse is logged and gives back the type's default.
        public static T DeserializeValue<T>(byte[] bytes, DataFormat format)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(bytes), settings);
            }
            catch (JsonException exception)
            {
                Debug.LogError(exception.Message);
                return default(T);
            }
        }

        // The engine's field rules (Resources.FieldResolver).
        private sealed class SerializedFieldsResolver : Resources.FieldResolver
        {
            // Types without a parameterless constructor are made uninitialised, as the engine's
            // serializer does, then filled from the data.
            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                if (contract.DefaultCreator == null && !objectType.IsAbstract && !objectType.IsInterface)
                {
                    contract.DefaultCreator = () => System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(objectType);
                    contract.DefaultCreatorNonPublic = false;
                }
                return contract;
            }
        }

        private sealed class EngineObjectConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                return typeof(UnityEngine.Object).IsAssignableFrom(objectType);
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                writer.WriteNull();
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                reader.Skip();
                return null;
            }
        }
    }
}
