/*
 * Newtonsoft.Json contract resolver. When built with isBundle false, it removes any property whose
 * JSON name is "Components" from every type it builds a contract for. When built with true, it
 * keeps the property list as is.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;


namespace QuasaLio.BusinessLayer.Utility
{
    class JsonEnvelopeResolver : DefaultContractResolver
    {
        private readonly bool _isBundle;

        public JsonEnvelopeResolver(bool isBundle)
        {
            _isBundle = isBundle;
        }

        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            // Filtering uses PropertyName, the JSON name, so a property renamed with JsonProperty
            // matches by that name, not by its CLR name.
            var properties = base.CreateProperties(type, memberSerialization);
            if (!_isBundle)
                properties = properties.Where(p => p.PropertyName != "Components").ToList();
            return properties;
        }
    }
}
