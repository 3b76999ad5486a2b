/*
 * Newtonsoft converter that lets a List<T> property accept either a JSON array or one bare value,
 * which it wraps in a one-element list. Writing is left to the default serializer.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace talrerio.im.Entity
{
    internal class SingleOrArrayConverter<T> : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return (objectType == typeof(List<T>));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Loads the whole token first so its shape can be checked; anything that is not an
            // array, a JSON null included, takes the single-value path.
            JToken token = JToken.Load(reader);
            if (token.Type == JTokenType.Array)
            {
                return token.ToObject<List<T>>();
            }
            return new List<T> { token.ToObject<T>() };
        }

        public override bool CanWrite
        {
            // Because CanWrite is false, Newtonsoft does not call WriteJson and serializes the
            // list normally.
            get { return false; }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
