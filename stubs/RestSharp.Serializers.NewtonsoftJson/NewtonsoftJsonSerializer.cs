// Stand-in for RestSharp.Serializers.NewtonsoftJson (the served 108.0.3 does not fit RestSharp 114):
// RestSharp's serializer contract, handing on to Newtonsoft.Json.
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using RestSharp.Serializers;

namespace RestSharp.Serializers.NewtonsoftJson;

public class JsonNetSerializer : IRestSerializer, ISerializer, IDeserializer
{
    private readonly JsonSerializer _serializer;

    /// <summary>
    /// This stub offers only this constructor, which takes settings and sets their ContractResolver
    /// when it is null; the package also has a constructor without arguments.
    /// </summary>
    public JsonNetSerializer(JsonSerializerSettings settings)
    {
        // Reading matches names case-insensitively, as Newtonsoft's default contract does.
        settings.ContractResolver ??= new DefaultContractResolver();
        _serializer = JsonSerializer.Create(settings);
    }

    public string Serialize(object obj)
    {
        if (obj == null) return null;
        using var writer = new StringWriter();
        _serializer.Serialize(writer, obj);
        return writer.ToString();
    }

    public string Serialize(Parameter bodyParameter) => Serialize(bodyParameter.Value);

    public T Deserialize<T>(RestResponse response)
    {
        if (string.IsNullOrEmpty(response.Content)) return default;
        using var reader = new JsonTextReader(new StringReader(response.Content));
        return _serializer.Deserialize<T>(reader);
    }

    public ContentType ContentType { get; set; } = ContentType.Json;
    public ISerializer Serializer => this;
    public IDeserializer Deserializer => this;
    public DataFormat DataFormat => DataFormat.Json;
    public string[] AcceptedContentTypes => ContentType.JsonAccept;
    public SupportsContentType SupportsContentType => contentType => contentType.Value.Contains("json", StringComparison.OrdinalIgnoreCase);
}

public static class RestClientExtensions
{
    public static SerializerConfig UseNewtonsoftJson(this SerializerConfig config, JsonSerializerSettings settings) =>
        config.UseSerializer(() => new JsonNetSerializer(settings));
}
