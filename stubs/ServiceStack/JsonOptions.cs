// Stand-in for ServiceStack.Text: the JSON conventions of the wire, shared by the client and the service replacement.
// Property names as declared, enums as strings, non-public setters filled.
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace ServiceStack.Text
{
    public static class JsonOptions
    {
        public static readonly JsonSerializerOptions Default = Create();

        static JsonSerializerOptions Create()
        {
            // Dates go out as ISO 8601; ServiceStack.Text writes them as /Date(ms)/ by default.
            var options = new JsonSerializerOptions
            {
                PropertyNamingPolicy = null,
                PropertyNameCaseInsensitive = true,
                TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { FillNonPublicSetters } }
            };
            options.Converters.Add(new JsonStringEnumConverter());
            return options;
        }

        static void FillNonPublicSetters(JsonTypeInfo typeInfo)
        {
            if (typeInfo.Kind != JsonTypeInfoKind.Object)
                return;
            foreach (var property in typeInfo.Properties)
            {
                if (property.Set == null && property.AttributeProvider is PropertyInfo info && info.GetSetMethod(true) is MethodInfo setter)
                    property.Set = (target, value) => setter.Invoke(target, new[] { value });
            }
        }
    }
}
